using UnityEngine;
using System.Collections;

public class EggScript : TilerScript 
{
	public string           pSpecies;
	
	private float	wait = 1f;
	private bool	pIsMine;
	private bool	pFalling;
	private int	pID;
	private int	pStep;
	private int	pHowManySteps;
	private int	pStepInterval;
	private float	pFrame;
	private float	pLow = -2000f;
	private Vector3 pMom = new Vector3(0f, -10f, 0f);

	public static ArrayList	gEggs;
	public static GameObject gEggPrefab;

	public Vector3 pPos;
	
	void Update () 
	{
		pFrame=Time.deltaTime;
		pPos=RepeatPos(pPos);
		if(pFalling)
		{
			Fall();
		}else
		{
			Hatch();
		}
		transform.position=pPos;
	}
	
	/*Drop like a poo until it reaches the ground, then stay in my nest or break*/
	void Fall()
	{
		if(pPos.y > pLow)
		{
			// The same fall as a poo: one unit more downward speed each frame, keeping 99% of it.
			pMom.y--;
			pMom.y*=0.99f;
			pPos = pPos + (pMom * pFrame);
		}else
		{
			pPos.y = pLow;
			pFalling = false;
			// Only the layer's own nest holds an egg. It must be within 1 unit of where the egg
			// comes down.
			NestScript n = NestScript.FindNest(GameScript.gID);
			if(n!=null && (n.transform.position-pPos).magnitude < 1f)
			{
				GoodyScript.Feedback("You laid an egg!");
				PrepareSubmit("newegg");
			}else
			{
				GoodyScript.Feedback("Your egg broke!");
				Break();
			}
		}
	}
	
	/*If it's mine, count its steps, and when they are done hatch it*/
	void Hatch()
	{
	// Only the owner runs the timer. Other players learn of steps through NewData.
	if(pIsMine)
	{
		wait -= pFrame;
		// With an interval of 30 and 6 steps the egg hatches 180 s after it was laid.
		if(wait<0)
		{
			pStep++;
			wait = pStepInterval;
			if(pStep >= pHowManySteps)
			{
				Hashtable h = new Hashtable();
				h.Add("chickid", pID);
				h.Add("age", 0);
				h.Add("species", pSpecies);
				h.Add("pos", MUSScript.VecToFloat(pPos));
				ChickScript c = ChickScript.NewChick(h);
				c.PrepareSubmit("newchick");
				GoodyScript.Feedback("Your egg has hatched!");
				PrepareSubmit("hatched");
				Hide();
			}else
			{
				PrepareSubmit("step");
			}
		}
	}
	}
	
	/*setup egg*/
		public void Setup(Hashtable nData)
		{
   			// The keys eggid and step must hold boxed ints and species a string, or the casts
   			// throw. An egg's ID is its owner's bird ID, as for nests and chicks.
   			pID = (int)nData["eggid"];
   			pStep = (int)nData["step"];
   			pIsMine = pID == GameScript.gID;

			pPos = transform.position; 

			pSpecies=(string)nData["species"];
			int spec=GameScript.GetSpeciesNum(pSpecies);
			
			transform.localScale = new Vector3(1, 1, 1)*GameScript.gEggSizes[spec];
			pStepInterval = GameScript.gEggStepTimes[spec];
			pHowManySteps = GameScript.gEggSteps[spec];
			
			wait = pStepInterval;
			// gEggs must already exist, so Reset has to run before any egg is set up.
			gEggs.Add(this);
		}
		
	/*Apply an update about this egg received from its owner*/
		public void NewData(Hashtable nData)
		{
	  	pStep = (int)nData["step"];
	  	string doit = (string)nData["action"];
		
		switch (doit)
		{
		case "hatched":
			{
				// The chick comes in its own "newchick" message, sent just before this one.
				Hide();
				break;
			}
		}
      }
		
/*Send data to multiuser server*/
		public void PrepareSubmit(string nAction)
      {
      // A falling egg is not yet anyone's news; it is sent once it rests in the nest.
      if(GameScript.gMultiPlayer && !pFalling)
      {
      	Hashtable h = new Hashtable();
      	h.Add("pos", MUSScript.VecToFloat(pPos));
      	h.Add("species", pSpecies);
      	h.Add("action", nAction);
		h.Add("eggid", pID);
		h.Add("step", pStep);
		MUSScript.SubmitEgg(h);
      }
      }

		/*Create an egg at the position given in the data*/
   
		public static EggScript NewEgg(Hashtable nData)
		{
			Vector3 nPos = MUSScript.FloatToVec((float[])nData["pos"]);
			GameObject o= Instantiate(gEggPrefab, nPos, Quaternion.identity) as GameObject;
			EggScript e = o.GetComponent("EggScript") as EggScript;
			e.Setup(nData);
			return e;
		}
		
		/*Lay my egg at the bird; it drops to nLow*/
		
		public static EggScript LayEgg(Vector3 nPos, float nLow)
		{
			Hashtable h = new Hashtable();
			h.Add("eggid", GameScript.gID);
			h.Add("species", GameScript.gMySpecies);
			h.Add("pos", MUSScript.VecToFloat(nPos));
			h.Add("step", 0);
			EggScript e = NewEgg(h);
			e.pLow = nLow;
			e.pFalling = true;
			return e;
		}
		
		/*Is one of my falling eggs here, if so it breaks*/
   
		public static bool TestEggs(Vector3 nWhere, float vDist)
		{
			
		for(int i=0; i<gEggs.Count; i++)
			{
			EggScript e = (EggScript)gEggs[i];
			
			// Only the local player lays falling eggs, so only their hits count here. The first
			// strictly within vDist breaks and the method returns at once.
			if(e.pFalling)
			{
				Vector3 delta = nWhere - e.pPos;
				if(delta.magnitude < vDist)
				{
					e.pFalling = false;
					e.Break();
					return true;
				}
			}
			}
			return false;
		}
		
		public static EggScript Find(int nID)
		{
			for(int i=0; i<gEggs.Count; i++)
			{
			EggScript e = (EggScript)gEggs[i];
			if(e.GetID()==nID)
			{
			return e;
			}
			}
			return null;
		}
		
		public int GetID()
		{
			return pID;
		}
		
		/*Leave the egg splat and go*/
		void Break()
		{
		Instantiate(ChickScript.gSplatPrefab, pPos, Quaternion.identity);
		Hide();
		}
		
		void Hide()
		{
		int i = gEggs.IndexOf(this, 0);
		if(i!=-1)
		{
			gEggs.RemoveAt(i);
		}
		Destroy(gameObject);
		}

		/*Remote kill command: the nest is gone, so the egg breaks*/
		public static void Kill(int nID)
		{
			EggScript e = Find(nID);
			if(e!=null)
			{
				if(e.pIsMine)
				{
					GoodyScript.Feedback("Your egg is gone");
				}
				e.Break();
			}
		}
		
		/*Clears the egg list and loads the prefab. */
		public static void Reset()
		{
			// This must run before any egg is created, because Setup and the finders all use
			// gEggs.
			gEggs=new ArrayList();
			gEggPrefab = Resources.Load("Prefabs/EggPrefab") as GameObject;
		}
}
