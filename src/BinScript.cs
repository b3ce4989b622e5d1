/*
 * Bins placed in the wrapping world give the player a random outcome when approached: food, a
 * twig, or an injury. Each bin adds itself to the static gBins array in Start, and its index there
 * becomes pID, so TriggerBin(pID) reaches the same bin. Update keeps the bin wrapped with
 * RepeatPos, and uses pWasIn with a timer so that one visit rakes the bin only once.
 */
using UnityEngine;
using System.Collections.Generic;

public class BinScript : TilerScript 
{
	private string[] pPrizes ={"found something edible", "found a twig", "got caught on some string", "got caught on some plastic"};
    public static BinScript[] gBins;
    public int pID;
    public float pTimer;
    public float pCloseEnough;
    public AudioSource pAudio;
    private bool pWasIn;
    private Vector3 pPos;
    private Vector3 pOldPos;
    public static GameObject gTrashPrefab;
	void Start () 
	{
		gTrashPrefab = Resources.Load("Prefabs/TrashPrefab") as GameObject;
		
		pPos= transform.position;		
		pWasIn=false;
		
		if(gBins==null)
		{
			gBins = new BinScript[0];
		}
		
		// Appending copies the array into one a slot larger, so pID is the number of bins
		// registered before this one; the first bin gets 0.
		pID=gBins.Length;
		BinScript[] b = new BinScript[gBins.Length+1];
		gBins.CopyTo(b, 0);
		b[gBins.Length]=this;
		gBins=b;
	}
	
	void Update () 
	{
		pPos = RepeatPos(pPos);
		if(pOldPos!=pPos)
		{
			pOldPos=pPos;
			transform.position=pPos;
		}
		
		// While the player is within pCloseEnough the timer is held at 5. It counts down only
		// after they leave, and pWasIn clears when it runs out, so leaving and coming back before
		// then does not rake the bin again.
		if(GoodyScript.IsCloser(pPos, pCloseEnough))
		{
			pTimer=5f;
			if(!pWasIn)
			{
				LuckyDip();
			}
			pWasIn=true;
		}
		else
		{
			if(pTimer>0)
			{
				float frame=GoodyScript.gFrame;
				pTimer-=frame;
			}
			else
			{
				pWasIn=false;
			}
		}
		
	}
	
	/*this method is used to trigger bin*/
	void LuckyDip()
	{
		// Random.Range with int arguments excludes the upper bound, which gives an index from 0 to
		// 3 over the four prizes.
		int num = Random.Range(0, pPrizes.Length);
		string effect = pPrizes[num];

		// The case labels must match the pPrizes strings exactly. An edited string matches no
		// case, and then only the peck, the network send and the trash burst happen.
		switch (effect)
		{
		case "found something edible":
			{
				GoodyScript.UpdatePoo(20);
				GameScript.UpdateScore(20);
				GoodyScript.Feedback("you found something edible from a bin.");
				break;
			}
			
		case "found a twig":
			{
				GoodyScript.gHaveTwig=true;
				GameScript.UpdateScore(20);
				GoodyScript.Feedback("you found some twigs in a bin.");
				break;
			}
			
		case "got caught on some string":
			{
				GoodyScript.Hurt("got caught on some string from a bin.");
				break;
			}
			
		case "got caught on some plastic":
			{
				GoodyScript.Hurt("got caught on some plastic from a bin.");
				break;
			}
			
		}
		
		GoodyScript.gPeck=1f;
		if(GameScript.gMultiPlayer)
		{
			MUSScript.SubmitBinRake(effect, pID);
		}
		
		Trigger();
	}
	
	public void Trigger()
	{
		pAudio.Play();
		// Spawns five copies of the trash prefab at the bin. gTrashPrefab is loaded in a bin's
		// Start.
		for(int i=0; i<5; i++)
		{
			Instantiate(gTrashPrefab, transform.position, Quaternion.identity);
		}
	}

	public static void TriggerBin(int nID)
	{
		gBins[nID].Trigger();
	}
}
