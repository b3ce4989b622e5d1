/*
 * Chicks raised by birds, each linked to a parent bird that has the same ID. A chick belongs to
 * the local player when pID equals GameScript.gID; otherwise its parent is whichever bird
 * MUBirdScript.Find returns. Reset prepares the static gChicks list and the prefabs, and NewChick
 * builds a chick from a server hashtable through Setup. Each frame, Update turns the chick toward
 * its parent, lets nearby birds of its species feed it, and picks an animation. Only the owner's
 * copy ages on a timer and sends each outcome through PrepareSubmit; other copies follow along
 * through NewData.
 */
using UnityEngine;
using System.Collections;

public class ChickScript : TilerScript 
{
	public AnimationClip    pPeck; 
	public AnimationClip    pIdle; 
	public AnimationClip    pWalk; 
	public AnimationClip    pFlap; 
	public string           pSpecies;
	
	/// <summary>
	/// Seconds left until the next age step; Setup sets this to the species feed interval.
	/// </summary>
	private float	wait = 1f;
	private bool	pFed;
	private bool	pHello;
	private bool	pIsMine;
	private int	pID;
	private float	pPecking;
	private float	pExcited;
	private float	pFrame;
	private int	pHowManyFeeds;
	private int	pFeedInterval;

	public static ArrayList	gChicks;
	public static GameObject gChickPrefab;
	public static GameObject gSplatPrefab;

	public Vector3 pPos;
	public Vector3 pRot;
	public Vector3 pStartScale;
	public Vector3 pFaceAng;

	private GameObject	  pMod;
	private GameObject	  pMum;
	private AudioSource	  pAudio;
	private Animation	  pAnim;
	private int	          pAge;
	
	/// <summary>
	/// Nothing happens while the parent bird cannot be found. Otherwise pecking takes priority over
	/// excited flapping, then walking while still turning, then idle.
	/// </summary>
	void Update () 
	{
		pFrame=Time.deltaTime;
		if(GetMum())
		{	
			FaceMum();
			Beg();
			
			Grow();
			if(pPecking>0)
			{
				pPecking-=pFrame;
				pAnim.CrossFade(pPeck.name);
			}
			else if(pExcited>0)
			{
				pAnim.CrossFade(pFlap.name);
				pExcited-=pFrame;
			}
			else if((pRot-pFaceAng).magnitude>2)
			{
				pAnim.CrossFade(pWalk.name);
			}
			else
			{
				pAnim.CrossFade(pIdle.name);
			}
		}
	}	
	
	/*Tell chick to look towards mum hen*/
	void FaceMum()
   {
		// The stored position is wrapped before aiming. The chick turns a frame-time fraction of
		// the remaining gap each frame, so a 90 degree gap at 0.02 s turns it 1.8 degrees.
		pPos=RepeatPos(pPos);
		transform.position=pPos;
		Vector3 d = pMum.transform.position-pPos;
		pFaceAng = new Vector3(0, Mathf.Atan2(d.x, d.z) * Mathf.Rad2Deg, 0);
		pRot += (pFaceAng-pRot)*pFrame;
		transform.rotation = Quaternion.Euler(pRot);
   }
  
  /*If it's mine, tell it to grow, if it grows up, fledge it*/
   void Grow()
   {
   if(pIsMine)
   {
	   wait -= pFrame;
	   if(wait<0)
	   {
	   // Each tick ages the chick. Then an unfed chick dies, a chick that has reached
	   // pHowManyFeeds fledges, and any other chick becomes hungry again. pFed starts false, so a
	   // chick that is not fed in its first interval dies on the first tick.
	   pAge++;
		UpdateAge();
		wait = pFeedInterval;
		if(!pFed)
		{
			/*It gone*/
			Die();
			PrepareSubmit("gone");
		}else if(pAge >= pHowManyFeeds)
		{
			Fledge();
			PrepareSubmit("fledged");
		}else
		{
			GetHungry();
			GoodyScript.Feedback("Your Chick is Hungry");
			PrepareSubmit("hungry");
		}
	   }
	   
   }
	   
   }
	void GetHungry()
	{
		pFed=false;
		pExcited = 2f;
		if(pAudio!=null)
		{
			pAudio.Play();
		}
	}
	
	/*If mum close chick need feeding and got food, feed it*/
	void Beg()
   {
		// Any bird of the same species within 3 units can feed an unfed chick, not only its
		// parent. It does so by firing while GoodyScript.UpdatePoo(-10) returns more than -1.
		if(GoodyScript.IsCloser(pPos, 3f))
		{
			if(pSpecies==GameScript.gMySpecies && !pFed)
			{
				GoodyScript.gWithChick=true;
				if(GoodyScript.gFiring && GoodyScript.UpdatePoo(-10) > -1)
				{
					if(pIsMine)
					{
						GoodyScript.Feedback("Your Chick is fed now");
					}else
					{
						GoodyScript.Feedback("How Kind!");
					}
					Eat(true);
				}
			}
			
			// pHello limits the greeting flap and sound to once per approach; it resets when the
			// player moves away.
			if(!pHello)
			{
				pExcited = 2f;
				pHello = true;
				if(pAudio!=null)
				{
					pAudio.Play();
				}
			}
			
		}else
		{
			pHello = false;
		}
   }
   
   void UpdateAge()
   {
   Vector3 newScale = pStartScale;
   // Scale grows by 4% per age step from pStartScale, so age 5 gives about 1.217 times the start
   // scale.
   for(int i=0; i<pAge; i++)
   {
   newScale*=1.04f;
   }
   transform.localScale = newScale;
   }
   
   void Eat(bool nIDidIt)
   {
		pFed=true;
		pPecking=1;
		
		if(pAudio!=null)
		{
			pAudio.Play();
		}
      // Only a local feed pecks and broadcasts, so a fed message received through NewData is not
      // sent back out.
      if(nIDidIt)
      {
      GoodyScript.gPeck=0.5f;
      PrepareSubmit("fed");
      }
   }
   
   /*Find mum: if it's mine it's me, else find mum among the other birds*/ 
   bool GetMum()
   {
		// A remote chick has no parent while MUBirdScript.Find returns null for its ID, and Update
		// then skips it.
		if(pIsMine)
		{
		pMum = GoodyScript.gThis.gameObject;
		return true;
		}else
		{
			MUBirdScript b = MUBirdScript.Find(pID);
			if(b!=null)
			{
			GameObject o = b.gameObject;
			pMum = o;
			return true;
			}
		}
		return false;		
   }
   
   /*setup chick*/
		public void Setup(Hashtable nData)
		{
			pMod = transform.FindChild("chick").gameObject;
   			pAudio = GetComponent("AudioSource") as AudioSource;
   			pAnim = pMod.GetComponent("Animation") as Animation;
   
   			// A missing key or a value of the wrong type fails at these casts.
   			pID = (int)nData["chickid"];
   			pAge=(int)nData["age"];
   			pIsMine = pID == GameScript.gID;

			GetMum();
			pPos = transform.position; 
			pRot = new Vector3(0, 0, 0);

			pSpecies=(string)nData["species"];
			int spec=GameScript.GetSpeciesNum(pSpecies);
			
			transform.localScale = new Vector3(1, 1, 1)*GameScript.gChickSizes[spec];
			pFeedInterval = GameScript.gChickFeedTimes[spec];
			pHowManyFeeds = GameScript.gChickFeeds[spec];
			
			// This is captured after the species size is applied and before UpdateAge, so growth
			// from age builds on the species size.
			pStartScale=transform.localScale;

			transform.rotation = Quaternion.Euler(pRot);
			
			wait = pFeedInterval;
			// This adds the chick to gChicks, so Reset must have run first.
			gChicks.Add(this);
			
			UpdateAge();
			
			for(int i = 0; i<10; i++)
			{
			Instantiate(GameScript.gFeatherPrefab, transform.position, Quaternion.identity);
			}
		}
		
	/*Apply an update about this chick received from another bird*/
		public void NewData(Hashtable nData)
		{
	  	/*Get bird id*/
	  	int birdid = (int)nData["birdid"];
	  	// The age in the message overwrites the local age before the action runs. birdid names the
	  	// bird that acted, which may not be the parent.
	  	pAge = (int)nData["age"];
	  	string doit = (string)nData["action"];
		MUBirdScript b = MUBirdScript.Find(birdid);
		
		switch (doit)
		{
		case "fed":
			{		
				Eat(false);
				if(b!=null)
				{
				b.StartPecking(0.5f);
				if(pIsMine)
	      		{
	      			GoodyScript.Feedback(b.pName+" kindly fed your chick.");
	      		}
				}
				break;
			}
		case "hungry":
			{		
				GetHungry();
				break;
			}
		case "gone":
			{
				Die();
				break;
			}
		case "fledged":
			{
				Fledge();
				break;
			}
		}
		UpdateAge();	
      }
		
/*Send data to multiuser server*/
		public void PrepareSubmit(string nAction)
      {
      if(GameScript.gMultiPlayer)
      {
      	// The hashtable carries the position as a float array, plus species, action, chick ID and
      	// age, which are the keys NewChick and Setup read back.
      	Hashtable h = new Hashtable();
      	h.Add("pos", MUSScript.VecToFloat(pPos));
      	h.Add("species", pSpecies);
      	h.Add("action", nAction);
		h.Add("chickid", pID);
		h.Add("age", pAge);
		MUSScript.SubmitChick(h);
      }
      }

		/*Create new chick at the position given in the data*/
   
		public static ChickScript NewChick(Hashtable nData)
		{
			Vector3 nPos = MUSScript.FloatToVec((float[])nData["pos"]);
			GameObject o= Instantiate(gChickPrefab, nPos, Quaternion.identity) as GameObject;
			ChickScript c = o.GetComponent("ChickScript") as ChickScript;
			c.Setup(nData);
			return c;
		}
		
		
		/*Is there a chick here, if so it dies*/
   
		public static bool TestChicks(Vector3 nWhere, float vDist)
		{
			
		// Only the first chick within vDist is killed, and the method returns at once, which also
		// avoids going on through a list that Die has just shortened.
		for(int i=0; i<gChicks.Count; i++)
			{
			ChickScript c = (ChickScript)gChicks[i];
			
			if(c!=null)
			{
				Vector3 delta = nWhere - c.pPos;
				if(delta.magnitude < vDist)
				{
					c.Die();
					return true;
				}
			}
			}
			return false;
		}
		
		public static ChickScript Find(int nID)
		{
			for(int i=0; i<gChicks.Count; i++)
			{
			ChickScript c = (ChickScript)gChicks[i];
			if(c!=null)
			{
			if(c.GetID()==nID)
			{
			return c;
			}
			}
			}
			return null;
		}
		
		/*Turn into a fledgling, remove from the list of chicks 
		 * and destroy me*/
		
		public void Fledge()
		{
		// The fledgling is created with the same ID, species and position, and its age reset to 0.
		Hashtable h = new Hashtable();
		h.Add("chickid", pID);
		h.Add("species", pSpecies);
		h.Add("age", 0);
		h.Add("pos", MUSScript.VecToFloat(pPos));
		if(pIsMine)
       	{
       	GameScript.UpdateScore(30);
      	GoodyScript.Feedback("Your Chick has grown up!");
       	}
       	else
       	{
       		MUBirdScript b = MUBirdScript.Find(pID);
       		if(b!=null)
       		{
       		GoodyScript.Feedback(b.pName+"'s chick has grown up!");
       		}
       	}
		FledglingScript.NewFledgling(h);
		GameScript.SpitFeathers(pPos);
		Hide();
		Destroy(gameObject);
		}
		
		public void Die()
		{
		if(pIsMine)
       	{
       	GoodyScript.Feedback("Your chick is gone");
       	}else
       	{
       		
       		MUBirdScript b = MUBirdScript.Find(pID);
       		if(b!=null)
       		{
       		GoodyScript.Feedback(b.pName+"'s chick is gone");
       		}
       	}
		// Feathers spawn just above the chick's position. Unlike Fledge, Die leaves nothing in the
		// chick's place.
		pPos.y+=0.1f;
		GameScript.SpitFeathers(pPos);
		Hide();
		}
		
		public int GetID()
		{
			return pID;
		}
		
		
		
		void Hide()
		{
		// Clears gWithChick no matter which chick is hidden, then removes this chick from gChicks
		// if it is there and destroys its object.
		GoodyScript.gWithChick=false;
		int i = gChicks.IndexOf(this, 0);
		if(i!=-1)
		{
			gChicks.RemoveAt(i);
		}
		Destroy(gameObject);
		}

		/*Remote kill command*/
		public static void Kill(int nID)
		{
			// Unknown IDs are ignored.
			ChickScript f = Find(nID);
			if(f!=null)
			{
				f.Die();
			}
		}
		
		/*Clears the chick list and loads the prefabs. */
		public static void Reset()
		{
			// Replaces the list, which drops references to any existing chicks without destroying
			// them.
			gChicks=new ArrayList();
			gChickPrefab = Resources.Load("Prefabs/ChickPrefab") as GameObject;
			gSplatPrefab = Resources.Load("Prefabs/EggSplatPrefab") as GameObject;
		}
}
