/*
 * A fledgling chick waits where it spawned, turning toward its parent bird, then spirals upward
 * and is destroyed. Setup reads the species and chick id and adds the instance to the static
 * gFledglings list. Each frame, Update looks up the parent: the local player's GoodyScript object
 * when the chick id equals GameScript.gID, otherwise the MUBirdScript with that id. If no parent
 * is found, the chick is hidden. Waiting ends locally when GoodyScript.IsCloser(pPos, 1.0f) holds,
 * and a "bye" message is then sent in multiplayer; peers' "bye" messages arrive through NewData.
 * GlideAway then climbs until the radius reaches 5, hides the chick and, for the local chick,
 * calls UpLives.
 */
using System.Collections;
using UnityEngine;

public class FledglingScript : TilerScript
{
	public int             pID;
	
	private GameObject     pMod;
	
	private GameObject     pMum;
	
	private AudioSource    pAudio;
	
	private Animation      pAnim;
	
	private bool           pIsMine;
	
	private bool           pWaiting;
	
	private string         pSpecies;
	
	
	private float      pRadius;
	
	private Vector3    pStartPos;
	
	private Vector3    pPos;
	
	private Vector3    pRot;
	
	private Vector3    pFaceAng;
	
	/// <summary>
	/// Shared registry of live chicks. Reset must create it before Setup, Find or Hide run, because
	/// they use it without a null check.
	/// </summary>
	public static ArrayList gFledglings;
	
	void Update()
	{
		float nFrame = Time.deltaTime;
		if(GetMum())
		{
			if(pWaiting)
			{
				Wait(nFrame);
			}
			else
			{
				GlideAway(nFrame);
			}
			// pRot and pPos are the working state; copying them to the transform here is what
			// makes Wait and GlideAway visible.
			transform.rotation = Quaternion.Euler(pRot);
			transform.position = pPos;
		}
		else
		{
			Hide();
		}
	}
	
	void Wait(float nFrame)
	{
		FaceMum(nFrame);
		if(pIsMine && GoodyScript.IsCloser(pPos, 1.0f))
		{
			ByeBye();
			GoodyScript.Feedback("One "+pSpecies+" succesfully reared by you!");
			PrepareSubmit("bye");
		}
	}
	
	bool GetMum()
	{
		if(pIsMine)
		{
			pMum = GoodyScript.gThis.gameObject;
			return true;
		}
		else
		{
			MUBirdScript mvMUB = MUBirdScript.Find(pID);
			if(mvMUB != null)
			{
				GameObject mvGo = mvMUB.gameObject;
				pMum = mvGo;
				return true;
			}
		}
		return false;
	}
	
	void GlideAway(float nFrame)
	{
		// The radius grows 0.5 per second and the height equals the radius, so the chick reaches 5
		// after about 10 seconds while yawing 90 degrees per second.
		pRadius += nFrame * 0.5f;
		pRot += new Vector3(0,90*nFrame,0);
		// transform.right comes from the previous frame's rotation, so as the yaw turns, the
		// offset sweeps around pStartPos in a widening circle.
		pPos = pStartPos - transform.right * pRadius;
		pPos += new Vector3(0, pRadius, 0);
		pAnim.CrossFade("flaphard");
		
		if(pRadius >= 5.0f)
		{
			Hide();
			if(pID == GameScript.gID)
			{
				GoodyScript.UpLives();
			}
		}
	}
	
	void FaceMum(float nFrame)
	{
		pPos = RepeatPos(pPos);
	
		Vector3 mvCheckPos = pMum.transform.position - pPos;
		// Atan2(x, z) gives the yaw with 0 along +z, and 57.29578 converts it to degrees; a parent
		// straight along +x gives 90.
		Vector3 mvAng = new Vector3(0.0f, Mathf.Atan2(mvCheckPos.x, mvCheckPos.z) * 57.29578f, 0.0f);
		// Each frame closes the fraction nFrame of the remaining gap; at 60 fps that is 1/60. The
		// walk animation plays while the chick is more than 2 degrees off.
		pRot += (mvAng - pRot) * nFrame;
		if((pRot - mvAng).magnitude > 2.0f)
		{
			pAnim.CrossFade("walk");
		}
		else
		{
			pAnim.CrossFade("idle");
		}
	}
	
	public static FledglingScript Find(int nID)
	{
		for(int i = 0; i < gFledglings.Count; i++)
		{
			FledglingScript mvF = (FledglingScript)gFledglings[i];
			if(mvF != null)
			{
				if(mvF.pID == nID)
				{
					return mvF;
				}
			}
		}
		return null;
	}
	
	void ByeBye()
	{
		pWaiting = false;
		if(pAudio != null)
		{
			pAudio.Play();
		}
	}
	
	public void NewData(Hashtable nData)
	{
		int mvID = (int)nData["birdid"];
		string mvAction = (string)nData["action"];
		MUBirdScript mvMUB = MUBirdScript.Find(mvID);
		switch(mvAction)
		{
		case "bye":
			if(mvMUB != null)
			{
				GoodyScript.Feedback("One "+pSpecies+" succesfully reared by "+mvMUB.pName+"!");
			}
			ByeBye();
		break;
		}
	}
	
	/// <summary>
	/// The chick counts as the local player's when "chickid" equals GameScript.gID. The species
	/// index selects the animation speeds from GameScript's arrays.
	/// </summary>
	public void Setup(Hashtable nData)
	{
		pSpecies = (string)nData["species"];
		int mvNum = GameScript.GetSpeciesNum(pSpecies);
		pWaiting = true;
		pMod = transform.Find("Model").gameObject;
		pAudio = (AudioSource)GetComponent("AudioSource");
		pAnim = (Animation)pMod.GetComponent("Animation");
		pAnim["flaphard"].speed = GameScript.gWalkAnims[mvNum];
		pAnim["flapsoft"].speed = GameScript.gFlapSofts[mvNum];
		
		pID = (int)nData["chickid"];
		
		pPos = transform.position;
		
		pStartPos = pPos;
		pRot = new Vector3(0.0f, 0.0f, 0.0f);
		pIsMine = false;
		if(pID == GameScript.gID)
		{
			pIsMine = true;
		}
		gFledglings.Add(this);
	}
	
	public void PrepareSubmit(string nAction)
	{
		if(GameScript.gMultiPlayer)
		{
			Hashtable mvSubmit = new Hashtable();
			mvSubmit.Add("pos", MUSScript.VecToFloat(pPos));
			mvSubmit.Add("species", pSpecies);
			mvSubmit.Add("action", nAction);
			mvSubmit.Add("chickid", pID);
			
			MUSScript.SubmitFledgling(mvSubmit);
		}
	}
	
	/// <summary>
	/// Needs "species", "pos" and, for Setup, "chickid" in the same hashtable.
	/// </summary>
	public static void NewFledgling(Hashtable nData)
	{
		string mvSpecies = nData["species"] as string;
		Vector3 mvPos = MUSScript.FloatToVec((float[])nData["pos"]);
		int mvNum = GameScript.GetSpeciesNum(mvSpecies);
		GameObject mvPref = (GameObject)GameScript.gFledgePrefabs[mvNum];
		GameObject mvGo = Instantiate(mvPref, mvPos, Quaternion.identity) as GameObject;
		FledglingScript mvFS = mvGo.GetComponent("FledglingScript") as FledglingScript;
		mvFS.Setup(nData);
	}
	
	/// <summary>
	/// Removing the chick from the registry before Destroy keeps Find from returning a destroyed
	/// chick.
	/// </summary>
	void Hide()
	{
		int mvI = gFledglings.IndexOf(this);
		if(mvI != -1)
		{
			gFledglings.RemoveAt(mvI);
		}
		Destroy(gameObject);
	}
	
	/// <summary>
	/// Does nothing when no chick has this id; Find returns the first match.
	/// </summary>
	public static void Kill(int nID)
	{
		FledglingScript mvF = Find(nID);
		
		if(mvF != null)
		{
			mvF.Hide();
		}
	}
	
	public static void Reset()
	{
		gFledglings = new ArrayList();
	}
}
