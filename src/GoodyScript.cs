using UnityEngine;
using System.Collections;

/// <summary>
/// The player's own bird. It flies, walks, poos, nests and lays, follows the camera, keeps lives
/// and poo, and shows the HUD. Most other scripts read or write its statics.
/// </summary>
public class GoodyScript : MonoBehaviour
{
	public int             pStartLives = 3;
	
	public int             pStartPoo = 10;
	
	public float           pPower = 50f;
	
	public float           pGravity = 5f;
	
	public float           pDrag = 2f;
	
	public float           pWalkSpeed = 1f;
	
	public float           pBangSpeed = 3f;
	
	public float           pCamBack = 3f;
	
	public float           pCamUp = 1.5f;
	
	private int            pSpecies;
	
	private float          pSize;
	
	private Animation      pAnim;
	
	private string         pAnimName;
	
	private Vector3        pRot;
	
	private Vector3        pMom;
	
	private Vector3        pNormal;
	
	private float          pLow;
	
	private bool           pOnGround;
	
	private bool           pPushUp;
	
	private bool           pPushDown;
	
	private bool           pPushLeft;
	
	private bool           pPushRight;
	
	private float          pPooWait;
	
	private float          pSendWait;
	
	private bool           pChatting;
	
	private bool           pOldTab;
	
	private string         pChat = "";
	
	public static GoodyScript gThis;
	public static Vector3     gPos;
	public static float       gFrame;
	public static Camera      gCam;
	public static Vector3     gCamRot;
	public static Texture     gCamWin;
	public static float       gPeck;
	public static bool        gHaveTwig;
	public static bool        gWithChick;
	public static bool        gFiring;
	public static bool        gWet;
	public static bool        gMoga;
	
	private static HackNum    gLives;
	private static HackNum    gPoo;
	private static float      gRecover;
	private static float      gRecoverTime = 2f;
	private static float      gFeedTime = 5f;
	private static int        gFeedMax = 5;
	private static ArrayList  gFeedLines = new ArrayList();
	private static ArrayList  gFeedTimes = new ArrayList();
	
	void Start()
	{
		gThis = this;
		pSpecies = GameScript.GetSpeciesNum(GameScript.gMySpecies);
		pSize = GameScript.gBirdSizes[pSpecies];
		transform.localScale = new Vector3(1, 1, 1) * pSize;
		
		GameObject tMod = transform.FindChild("Model").gameObject;
		pAnim = (Animation)tMod.GetComponent("Animation");
		pAnim["flaphard"].speed = GameScript.gFlapHards[pSpecies];
		pAnim["flapsoft"].speed = GameScript.gFlapSofts[pSpecies];
		pAnim["walk"].speed = GameScript.gWalkAnims[pSpecies];
		pAnimName = "flapsoft";
		
		CompassScript.GetTexture();
		
		gLives = new HackNum(pStartLives);
		gPoo = new HackNum(pStartPoo);
		gRecover = 0f;
		
		gPos = transform.position;
		pRot = new Vector3(0, transform.rotation.eulerAngles.y, 0);
		pMom = new Vector3(0, 0, 0);
		pNormal = new Vector3(0, 1, 0);
		pLow = 0f;
		pOnGround = false;
		
		gCam = Camera.main;
	}
	
	void Update()
	{
		// Died earlier this frame; the object goes at the end of it.
		if(gThis == null)
		{
			return;
		}
		gFrame = Time.deltaTime;
		// ChickScript sets gWithChick in its own Update, so what is read here was set since this
		// point last frame; it is cleared for the chick to set again.
		bool tWithChick = gWithChick;
		gWithChick = false;
		
		// Lives or poo changed behind HackNum's back: the bird is caught, as MUSScript's HACK does.
		if(!gLives.CheckNum() || !gPoo.CheckNum())
		{
			Hurt("got caught hacking");
			Die();
			return;
		}
		
		if(gRecover > 0)
		{
			gRecover -= gFrame;
		}
		if(gPeck > 0)
		{
			gPeck -= gFrame;
		}
		if(pPooWait > 0)
		{
			pPooWait -= gFrame;
		}
		
		ReadControls();
		Move();
		// A bang may have taken the last life.
		if(gThis == null)
		{
			return;
		}
		Fire(tWithChick);
		Animate();
		SendWhere();
		DropFeedback();
	}
	
	/*Keys, the MOGA pad and, on Android, the touch controls*/
	void ReadControls()
	{
		bool tTab = Input.GetKey(KeyCode.Tab);
		if(tTab && !pOldTab && GameScript.gMultiPlayer)
		{
			pChatting = !pChatting;
		}
		pOldTab = tTab;
		
		pPushUp = MogaMelvatro.gPushUp || Input.GetKey(KeyCode.UpArrow) || Input.GetKey(KeyCode.W);
		pPushDown = MogaMelvatro.gPushDown || Input.GetKey(KeyCode.DownArrow) || Input.GetKey(KeyCode.S);
		pPushLeft = MogaMelvatro.gPushLeft || Input.GetKey(KeyCode.LeftArrow) || Input.GetKey(KeyCode.A);
		pPushRight = MogaMelvatro.gPushRight || Input.GetKey(KeyCode.RightArrow) || Input.GetKey(KeyCode.D);
		gFiring = MogaMelvatro.gFiring || Input.GetKey(KeyCode.Space);
		
		if(FrontMenuScript.gAndroid)
		{
			ReadTouch();
		}
		
		// While a chat line is open the keys type, so they don't fly the bird.
		if(pChatting)
		{
			pPushUp = pPushDown = pPushLeft = pPushRight = gFiring = false;
		}
	}
	
	/// <summary>
	/// A touch on the left half fires; a touch on the dial (bottom right) steers by which side of
	/// its centre it is. Input.mousePosition counts y up from the bottom of the screen.
	/// </summary>
	void ReadTouch()
	{
		if(Input.GetMouseButton(0))
		{
			Vector3 tTouch = Input.mousePosition;
			if(tTouch.x < Screen.width / 2)
			{
				gFiring = true;
			}
			else
			{
				float tR = DialSize();
				Vector2 tDial = new Vector2(tTouch.x - (Screen.width - tR - 10), tTouch.y - (tR + 10));
				if(tDial.magnitude < tR)
				{
					pPushUp = pPushUp || tDial.y > tR * 0.3f;
					pPushDown = pPushDown || tDial.y < -tR * 0.3f;
					pPushLeft = pPushLeft || tDial.x < -tR * 0.3f;
					pPushRight = pPushRight || tDial.x > tR * 0.3f;
				}
			}
		}
	}
	
	float DialSize()
	{
		return Screen.height * 0.15f;
	}
	
	/// <summary>
	/// Turns, then moves on from gPos (which SeaScript may have changed). On the ground, pushing
	/// forward walks and pulling back takes off. In the air each thrust is (forward, up): pull
	/// back gBackThrusts, push forward gGlideThrusts, neither gFwdThrusts, with gravity against it.
	/// </summary>
	void Move()
	{
		float tTurn = 0;
		if(pPushLeft)
		{
			tTurn -= 1;
		}
		if(pPushRight)
		{
			tTurn += 1;
		}
		pRot.y += tTurn * GameScript.gTurnSpeeds[pSpecies] * gFrame;
		transform.rotation = Quaternion.Euler(pRot);
		Vector3 tForward = transform.forward;
		
		if(pOnGround && pPushDown)
		{
			pOnGround = false;
		}
		
		if(pOnGround)
		{
			pMom = new Vector3(0, 0, 0);
			if(pPushUp)
			{
				pMom = tForward * pWalkSpeed;
			}
		}
		else
		{
			Vector2 tThrust = GameScript.gFwdThrusts[pSpecies];
			if(pPushDown)
			{
				tThrust = GameScript.gBackThrusts[pSpecies];
			}
			else if(pPushUp)
			{
				tThrust = GameScript.gGlideThrusts[pSpecies];
			}
			Vector3 tWant = tForward * tThrust.x * pPower + new Vector3(0, tThrust.y * pPower - pGravity, 0);
			pMom += (tWant - pMom) * Mathf.Min(1f, pDrag * gFrame);
		}
		
		Vector3 tStep = pMom * gFrame;
		tStep = Bang(tStep);
		gPos += tStep;
		
		// The ground is what a ray finds below, from a little above the bird.
		RaycastHit tHit = GameScript.MyRaycastNoTrees(gPos + new Vector3(0, 1, 0), new Vector3(0, -1, 0));
		if(tHit.collider != null)
		{
			pLow = tHit.point.y;
			pNormal = tHit.normal;
		}
		
		if(pOnGround)
		{
			gPos.y = pLow;
		}
		else if(gPos.y <= pLow)
		{
			// Landed.
			gPos.y = pLow;
			pOnGround = true;
			pMom = new Vector3(0, 0, 0);
		}
		transform.position = gPos;
	}
	
	/// <summary>
	/// Something along this frame's level move, nearer than the move, stops the bird; faster
	/// than pBangSpeed it hurts too. The ground below is left to the landing.
	/// </summary>
	Vector3 Bang(Vector3 nStep)
	{
		Vector3 tFlat = new Vector3(nStep.x, 0, nStep.z);
		float tDist = tFlat.magnitude;
		if(tDist > 0)
		{
			RaycastHit tHit = GameScript.MyRaycast(gPos + new Vector3(0, 0.1f, 0), tFlat / tDist);
			if(tHit.collider != null && tHit.distance < tDist)
			{
				if(new Vector3(pMom.x, 0, pMom.z).magnitude > pBangSpeed)
				{
					Hurt("banged into something too fast");
				}
				pMom = new Vector3(0, 0, 0);
				nStep = new Vector3(0, 0, 0);
			}
		}
		return nStep;
	}
	
	/// <summary>
	/// Space: nothing more by your hungry chick (ChickScript feeds it from gFiring); an egg at your
	/// complete nest with no egg or chick yet; a nest on the ground with a twig and no nest; a poo
	/// in flight.
	/// </summary>
	void Fire(bool nWithChick)
	{
		if(!gFiring || pPooWait > 0 || nWithChick)
		{
			return;
		}
		
		NestScript tNest = NestScript.FindNest(GameScript.gID);
		if(tNest != null && tNest.IsReady() && IsCloser(tNest.transform.position, 1f)
			&& EggScript.Find(GameScript.gID) == null && ChickScript.Find(GameScript.gID) == null)
		{
			EggScript.LayEgg(gPos, pLow);
			pPooWait = GameScript.gPooTimes[pSpecies];
		}
		else if(pOnGround)
		{
			if(gHaveTwig && tNest == null)
			{
				// The nest takes the twig itself next frame, the bird being on it.
				Hashtable tData = new Hashtable();
				tData.Add("nestid", GameScript.gID);
				tData.Add("species", GameScript.gMySpecies);
				tData.Add("pos", MUSScript.VecToFloat(new Vector3(gPos.x, pLow, gPos.z)));
				tData.Add("rot", MUSScript.VecToFloat(new Vector3(0, pRot.y, 0)));
				tNest = NestScript.NewNest(tData);
				tNest.PrepareSubmit("newnest");
			}
		}
		else
		{
			pPooWait = GameScript.gPooTimes[pSpecies];
			if(UpdatePoo(-1) > -1)
			{
				Poo();
			}
			else
			{
				Feedback("You've run out of poo, find some food!");
			}
		}
	}
	
	/*The poo falls to the ground below and splats lying on it*/
	void Poo()
	{
		Vector3 tRot = Quaternion.LookRotation(Vector3.Cross(transform.right, pNormal), pNormal).eulerAngles;
		Hashtable tData = new Hashtable();
		tData.Add("id", GameScript.gID);
		tData.Add("pos", MUSScript.VecToFloat(gPos));
		tData.Add("rot", MUSScript.VecToFloat(tRot));
		tData.Add("low", pLow);
		PooScript.NewPoo(tData);
		if(GameScript.gMultiPlayer)
		{
			MUSScript.SubmitPoo(tData);
		}
	}
	
	void Animate()
	{
		if(gPeck > 0)
		{
			pAnimName = "peck";
		}
		else if(pOnGround)
		{
			if(pPushUp || pPushLeft || pPushRight)
			{
				pAnimName = "walk";
			}
			else
			{
				pAnimName = "idle";
			}
		}
		else if(pPushDown)
		{
			pAnimName = "flaphard";
		}
		else
		{
			pAnimName = "flapsoft";
		}
		pAnim.CrossFade(pAnimName);
	}
	
	/*Tell the other players where I am, gMUSSteps times a second*/
	void SendWhere()
	{
		if(GameScript.gMultiPlayer)
		{
			pSendWait -= gFrame;
			if(pSendWait <= 0)
			{
				pSendWait = 1f / MUSScript.gMUSSteps;
				Hashtable tData = new Hashtable();
				tData.Add("pos", MUSScript.VecToFloat(gPos));
				tData.Add("rot", MUSScript.VecToFloat(pRot));
				tData.Add("species", GameScript.gMySpecies);
				tData.Add("name", GameScript.GetName());
				tData.Add("anim", pAnimName);
				MUSScript.SubmitWhere(tData);
			}
		}
	}
	
	void DropFeedback()
	{
		while(gFeedTimes.Count > 0 && (float)gFeedTimes[0] < Time.time)
		{
			gFeedTimes.RemoveAt(0);
			gFeedLines.RemoveAt(0);
		}
	}
	
	/*The camera sits behind and above the bird and looks at it*/
	void LateUpdate()
	{
		transform.position = gPos;
		gCam.transform.position = gPos + (new Vector3(0, pCamUp, 0) - transform.forward * pCamBack) * pSize;
		gCam.transform.LookAt(gPos);
		gCamRot = gCam.transform.eulerAngles;
	}
	
	void OnGUI()
	{
		GUI.skin = GameScript.gGUISkin;
		int tWidth = Screen.width;
		int tHeight = Screen.height;
		
		GUI.Label(new Rect(tWidth - 210, 10, 200, 30), "Score: " + GameScript.UpdateScore(0));
		GUI.Label(new Rect(tWidth - 210, 40, 200, 30), "Lives: " + (int)gLives.pFloat);
		GUI.Label(new Rect(tWidth - 210, 70, 200, 30), "Poo: " + (int)gPoo.pFloat);
		if(gHaveTwig)
		{
			GUI.Label(new Rect(tWidth - 210, 100, 200, 30), "Carrying a twig");
		}
		
		for(int i = 0; i < gFeedLines.Count; i++)
		{
			GUI.Label(new Rect(10, tHeight - 80 - (gFeedLines.Count - i) * 25, tWidth - 20, 25), (string)gFeedLines[i]);
		}
		
		if(FrontMenuScript.gAndroid)
		{
			float tR = DialSize();
			GUI.Label(new Rect(tWidth - 2 * tR - 10, tHeight - 2 * tR - 10, 2 * tR, 2 * tR), "Dial");
			if(GameScript.gMultiPlayer && GUI.Button(new Rect(tWidth - 110, 140, 100, 40), "Chat"))
			{
				pChatting = !pChatting;
			}
		}
		
		if(pChatting)
		{
			// Enter sends the line with the name in front, as the others show it as it comes.
			bool tReturn = Event.current.character == "\n"[0];
			GUI.SetNextControlName("ChatField");
			pChat = FrontMenuScript.LimitTheString(GUI.TextArea(new Rect(10, tHeight - 70, tWidth / 2, 30), pChat), 60);
			GUI.FocusControl("ChatField");
			if(tReturn && pChat != "")
			{
				string tTalk = GameScript.GetName() + ": " + pChat;
				MUSScript.SubmitTalk(tTalk);
				Feedback(ProfanityScript.CleanRudeness(tTalk));
				pChat = "";
				pChatting = false;
			}
		}
	}
	
	/// <summary>
	/// The bird's statics back to a new game's. The menus draw gCamWin, so it is made here.
	/// </summary>
	public static void HardReset()
	{
		gThis = null;
		gCam = null;
		gCamRot = new Vector3(0, 0, 0);
		gPos = new Vector3(0, 0, 0);
		gFrame = 0f;
		gPeck = 0f;
		gHaveTwig = false;
		gWithChick = false;
		gFiring = false;
		gWet = false;
		gRecover = 0f;
		gFeedLines = new ArrayList();
		gFeedTimes = new ArrayList();
		gCamWin = new Texture2D(2, 2);
	}
	
	/*Show a message on the HUD for a few seconds*/
	public static void Feedback(string nMessage)
	{
		gFeedLines.Add(nMessage);
		gFeedTimes.Add(Time.time + gFeedTime);
		if(gFeedLines.Count > gFeedMax)
		{
			gFeedLines.RemoveAt(0);
			gFeedTimes.RemoveAt(0);
		}
	}
	
	/// <summary>
	/// Callers hurt every frame while a danger is close, so after a hurt the bird has gRecoverTime
	/// seconds in which hurts don't count.
	/// </summary>
	public static void Hurt(string nReason)
	{
		if(gThis == null || gRecover > 0)
		{
			return;
		}
		gRecover = gRecoverTime;
		Feedback("You " + nReason);
		GameScript.SpitFeathers(gPos);
		gLives.ChangeNum(-1);
		if(gLives.pFloat < 1)
		{
			Die();
		}
	}
	
	public static void Die()
	{
		if(gThis == null)
		{
			return;
		}
		if(GameScript.gMultiPlayer)
		{
			MUSScript.SubmitDead();
			MUSScript.LeaveRoom();
		}
		Destroy(gThis.gameObject);
		gThis = null;
		GameScript.LeaveGame();
	}
	
	/*Is the live bird within nDist of nPos, across the world's wrap*/
	public static bool IsCloser(Vector3 nPos, float nDist)
	{
		if(gThis == null)
		{
			return false;
		}
		Vector3 tDelta = GameScript.GetOffsetPos(nPos, gPos) - gPos;
		return tDelta.sqrMagnitude < nDist * nDist;
	}
	
	/// <summary>
	/// Adds nHowMuch (negative takes) and returns the poo left, or -1, taking nothing, when there
	/// isn't enough.
	/// </summary>
	public static int UpdatePoo(int nHowMuch)
	{
		if(gPoo.pFloat + nHowMuch < 0)
		{
			return -1;
		}
		gPoo.ChangeNum(nHowMuch);
		return (int)gPoo.pFloat;
	}
	
	public static void UpLives()
	{
		gLives.ChangeNum(1);
	}
}
