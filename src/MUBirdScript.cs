using System.Collections;
using UnityEngine;

/// <summary>
/// Another player's bird in a multi-player room. It is made from that player's first WHERE
/// message and follows the later ones (pos, rot, anim) smoothly. Live birds are kept in the static
/// gMUBirds list, so Reset must create it before any NewMUBird or Find.
/// </summary>
public class MUBirdScript : TilerScript
{
	public float           pCollisionRadius;
	
	public int             pID;
	
	public string          pName;
	
	private AudioSource    pAudio;
	
	private Animation      pAnim;
	
	private string         pAnimName;
	
	private float          pPecking;
	
	private Vector3        pPos;
	
	private Vector3        pTarPos;
	
	private Quaternion     pTarRot;
	
	public static ArrayList gMUBirds;
	
	void Update()
	{
		float tFrame = Time.deltaTime;
		// The sent place is taken across the world's wrap from where the bird is now, so it never
		// flies the long way round. About two thirds of the gap closes in one sending interval
		// (1/gMUSSteps seconds).
		pPos = RepeatPos(pPos);
		pTarPos = GetOffsetPos(pTarPos, pPos);
		float tBit = Mathf.Min(1.0f, tFrame * MUSScript.gMUSSteps);
		pPos += (pTarPos - pPos) * tBit;
		transform.position = pPos;
		transform.rotation = Quaternion.Lerp(transform.rotation, pTarRot, tBit);
		
		// A peck started here (food, twig, nest, chick) plays over the sent animation while it lasts.
		if(pPecking > 0)
		{
			pPecking -= tFrame;
			pAnim.CrossFade("peck");
		}
		else
		{
			pAnim.CrossFade(pAnimName);
		}
		
		AmIHit();
	}
	
	/// <summary>
	/// Only the local player's poos are tested (PooScript.gGoodPoos), so each client scores its own
	/// hits and tells the others, who see the bird hurt through GOTCHA.
	/// </summary>
	void AmIHit()
	{
		if(PooScript.TestGoodPoo(pPos, pCollisionRadius))
		{
			GameScript.UpdateScore(20);
			GoodyScript.Feedback("You pooed on "+pName+"!");
			MUSScript.SubmitGotcha(pID, "pooed");
			Hurt();
		}
	}
	
	public void Setup(Hashtable nData)
	{
		Init();
		int tNum = GameScript.GetSpeciesNum((string)nData["species"]);
		GameObject tMod = transform.FindChild("Model").gameObject;
		pAudio = (AudioSource)GetComponent("AudioSource");
		pAnim = (Animation)tMod.GetComponent("Animation");
		pAnim["flaphard"].speed = GameScript.gFlapHards[tNum];
		pAnim["flapsoft"].speed = GameScript.gFlapSofts[tNum];
		pAnim["walk"].speed = GameScript.gWalkAnims[tNum];
		transform.localScale = new Vector3(1, 1, 1) * GameScript.gBirdSizes[tNum];
		
		// The id is the sender's actor number, which MUSScript adds as "birdid".
		pID = (int)nData["birdid"];
		pName = (string)nData["name"];
		pAnimName = (string)nData["anim"];
		pPos = transform.position;
		pTarPos = pPos;
		pTarRot = transform.rotation;
		gMUBirds.Add(this);
	}
	
	/// <summary>
	/// The species picks the prefab; the bird starts at the sent place and rotation.
	/// </summary>
	public static MUBirdScript NewMUBird(Hashtable nData)
	{
		string tSpecies = (string)nData["species"];
		Vector3 tPos = MUSScript.FloatToVec((float[])nData["pos"]);
		Vector3 tRot = MUSScript.FloatToVec((float[])nData["rot"]);
		GameObject tPref = (GameObject)GameScript.gMUBirdPrefabs[GameScript.GetSpeciesNum(tSpecies)];
		GameObject tGo = Instantiate(tPref, tPos, Quaternion.Euler(tRot)) as GameObject;
		MUBirdScript tMUB = tGo.GetComponent("MUBirdScript") as MUBirdScript;
		tMUB.Setup(nData);
		return tMUB;
	}
	
	/// <summary>
	/// A WHERE update: where to go, which way to face, and the animation playing there.
	/// </summary>
	public void NewStuff(Hashtable nData)
	{
		pTarPos = MUSScript.FloatToVec((float[])nData["pos"]);
		pTarRot = Quaternion.Euler(MUSScript.FloatToVec((float[])nData["rot"]));
		pAnimName = (string)nData["anim"];
		pName = (string)nData["name"];
	}
	
	/// <summary>
	/// Returns the first bird with this id, skipping null entries, or null if none matches.
	/// </summary>
	public static MUBirdScript Find(int nID)
	{
		for(int i = 0; i < gMUBirds.Count; i++)
		{
			MUBirdScript tMUB = (MUBirdScript)gMUBirds[i];
			if(tMUB != null)
			{
				if(tMUB.pID == nID)
				{
					return tMUB;
				}
			}
		}
		return null;
	}
	
	public void StartPecking(float nTime)
	{
		pPecking = nTime;
	}
	
	public void Talk()
	{
		pAudio.Play();
	}
	
	public void Hurt()
	{
		GameScript.SpitFeathers(pPos);
	}
	
	public void Die()
	{
		GameScript.SpitFeathers(pPos);
		Hide();
	}
	
	void Hide()
	{
		// Out of the list before Destroy, so Find no longer returns it.
		int tI = gMUBirds.IndexOf(this);
		if(tI != -1)
		{
			gMUBirds.RemoveAt(tI);
		}
		Destroy(gameObject);
	}
	
	public static void Reset()
	{
		gMUBirds = new ArrayList();
	}
}
