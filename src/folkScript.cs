/*
 * Runs the walking pedestrians of a tiled world: they head along one of four compass directions,
 * get stunned by eggs or poo, and stay in sync in multiplayer games. Reset must run first, because
 * it loads the four prefabs and creates the gFolks registry that NewFolk adds to. A folk whose pID
 * equals GameScript.gID is owned locally: it picks its own random headings, counts down its stun
 * and relocates, and broadcasts each change through PrepareSubmit. Other copies take position,
 * direction and speed from messages via NewData, and destroy themselves once MUBirdScript.Find no
 * longer finds their id. Each Update either walks or swoons, depending on pConc.
 */
using UnityEngine;
using System.Collections;

public class folkScript : TilerScript {
	public float pCollisionRadius;
	/// <summary>
	/// Registry of live folk, searched by FindFolk and trimmed by Hide; it is null until Reset
	/// runs.
	/// </summary>
	public static ArrayList gFolks;

	public static GameObject gTraffPrefab;
	public static GameObject gSuitPrefab;
	public static GameObject gHuntPrefab;
	public static GameObject gTouristPrefab;

	[HideInInspector]
	public int pID;
	AudioSource pAudio;
	Animation pAnim;
	CharacterController pController;
	/// <summary>
	/// Speed: ChangeDir draws it with Random.Range(4,10), which excludes the upper bound, so it
	/// lies in 4..9.
	/// </summary>
	float pMom = 10;
	bool pIsMine;
	/// <summary>
	/// Remaining stun time; 0 means walking. Hurt sets it to 4 and Swoon subtracts the frame
	/// factor.
	/// </summary>
	float pConc;
	float pCounter;
	float pFrame;
	Vector3 pDirn;
	Vector3 pPos;
	/// <summary>
	/// Velocity, equal to heading times speed; walk scales it by pFrame/4.
	/// </summary>
	Vector3 pMom2;
	Vector3 pGravity = new Vector3(0, -0.1f, 0);
	string pType;
	Transform pTrans;
	Transform pMod;

	/// <summary>
	/// Set by OnControllerColliderHit during Move; gOldFloor keeps the previous walk's floor, and
	/// gFloorPos its last seen position, so the folk can ride a floor that moves.
	/// </summary>
	Transform gFloor;
	Transform gOldFloor;
	Vector3 gFloorPos;

	public void NewData(Hashtable nData) {
		Vector3 vPos = MUSScript.FloatToVec((float[])nData["pos"]);
		Vector3 vDirn = MUSScript.FloatToVec((float[])nData["dirn"]);
		// The unbox needs an int; PrepareSubmit sends (int)pMom.
		pMom = (int)nData["mom"];
		pMom2 = vDirn * pMom;
		pTrans.position = vPos;
		pTrans.LookAt(pTrans.position+vDirn, new Vector3(0, 1, 0));
		// The same fixed rotation ChangeDir applies after LookAt, so remote and owned copies face
		// alike.
		pTrans.Rotate(new Vector3(-90, 90, 0), Space.Self);
		// Clearing the stun lets a remote copy resume walking once the owner has relocated it.
		pConc = 0;
	}
	void OnControllerColliderHit (ControllerColliderHit nHit) {
		gFloor = nHit.collider.transform;
		gFloorPos = gFloor.position;
	}

	void Start () {
		pTrans = transform;
		pMod = pTrans.FindChild("Model");
		pTrans.localScale = new Vector3(0.5f, 0.5f, 0.5f);
		pConc = 0;
		pAnim = pMod.gameObject.GetComponent<Animation>();
		pAnim["stunned"].speed = 0.5f;
		pAudio = gameObject.GetComponent<AudioSource>();
		pController = gameObject.GetComponent<CharacterController>();
	}

	void Update () {
		pFrame = GoodyScript.gFrame;
		if ( pConc == 0 )
			walk();
		else
			Swoon();
		// pID holds the owner's player id, so a remote folk is removed when that player's bird is
		// gone.
		if ( pIsMine == false) {
			MUBirdScript ibb = MUBirdScript.Find(pID);
			if ( ibb == null ) Die();
		}
	}
	void walk() {
		pAnim.CrossFade("walking");

		// Cleared so that only a collision reported during the Move below counts as this frame's
		// floor.
		gFloor = null;
		// With pMom2 = (5,0,0) and pFrame = 1 the displacement is (1.25,-0.1,0), gravity included.
		pController.Move(pMom2 * pFrame/4 + pGravity);
		// pPos still holds last frame's position here, so the probe starts there and an owner
		// turns when an obstacle is within 1 unit.
		RaycastHit hit = GameScript.MyRaycast(pPos, pDirn);
		if (pIsMine && hit.collider != null && hit.distance < 1) {ChangeDir();}
		pPos = pTrans.position;

		bool wasGettingFloor = false;
		if (gFloor == null) {
			// If last frame's floor has moved since it was recorded, the folk is carried by that
			// move; e.g. a floor going from z 0 to z 2 adds 2 to pPos.z.
			if (gOldFloor != null && gOldFloor.position != gFloorPos) {
				Vector3 vDiff = gOldFloor.position - gFloorPos;
				gFloorPos = gOldFloor.position; pPos = pPos + vDiff;
				wasGettingFloor = true;
			}
			if (!wasGettingFloor) {
				RaycastHit hit2 = GameScript.MyRaycast(pPos, new Vector3(0,-1,0));
				// Nothing below: the position is wrapped and lifted by 0.1, because subtracting
				// pGravity adds height.
				if (hit2.collider == null) {
					pPos = TilerScript.RepeatPos(pPos);
					pPos -= pGravity;
				} else
					pPos = hit2.point + new Vector3(0, pController.bounds.extents.y, 0);
			}
			pTrans.position = pPos;
		}
		gOldFloor = gFloor;
		if (pIsMine) {
			// pCounter grows by pMom*pFrame each walk, so with speed 8 and frame 1 the heading
			// changes after 5 frames.
			if (pCounter >= 40) ChangeDir ();
			if ((pController.collisionFlags & CollisionFlags.Sides) != 0) ChangeDir ();
		}
		pCounter += (pMom * pFrame);
		AmIHit ();
	}
	void AmIHit() {
		string hurtBy = "random thing";
		if (pType == "Hunt") hurtBy = "hunter";
		else if (pType == "Suit") hurtBy = "suit";
		else if (pType == "Tourist") hurtBy = "tourist";
		else if (pType == "Traf") hurtBy = "traffic warden";
		// Type labels only feed messages and feedback. Poo is tested before egg, so at most one
		// splat happens per call.
		if (GoodyScript.IsCloser(pPos, pCollisionRadius)) {
			GoodyScript.Hurt("got caught by a "+hurtBy);
			if (GameScript.gMultiPlayer) {
				Hashtable items = new Hashtable();
				items.Add("accident", hurtBy);
				MUSScript.SubmitOuch(items);
			}
		}
		if (PooScript.TestGoodPoo(pPos, pCollisionRadius)) {
			Splat("poo", hurtBy);
		} else if (EggScript.TestEggs(pPos, pCollisionRadius)) {
			Splat("egg", hurtBy);
		}
	}
	/// <summary>
	/// Egg scores 40 and poo 20 on every call; only the stun inside Hurt is skipped while already
	/// stunned.
	/// </summary>
	void Splat(string nWhat, string nType) {
		if (nWhat == "egg") {
			GameScript.UpdateScore(40);
			GoodyScript.Feedback ("Egged with Style!");
		} else {
			GameScript.UpdateScore(20);
			GoodyScript.Feedback ("Good shot!");
		}
		if (GameScript.gMultiPlayer) {
			Hashtable items = new Hashtable();
			items.Add("type", nType);
			items.Add("folkid", pID);
			items.Add("hitby", nWhat);
			MUSScript.SubmitFolkHurt(items);
		}
		Hurt();
	}
	void ChangeDir() {
		pCounter = 0;
		Vector3[] q = {new Vector3(1,0,0), new Vector3(0,0,1), new Vector3(-1,0,0), new Vector3(0,0,-1)};
		pDirn = q[Random.Range(0,q.Length)];
		pMom = Random.Range(4,10);
		pMom2 = pMom * pDirn;
		// The new heading is broadcast so remote copies can follow it through NewData.
		PrepareSubmit();
		pTrans.LookAt(pPos+pDirn, new Vector3(0, 1, 0));
		pTrans.Rotate(new Vector3(-90, 90, 0), Space.Self);
	}
	void Swoon() {
		pAnim.CrossFade("stunned");
		// Only the owner counts down; on expiry ReLocate broadcasts a fresh state, which clears
		// remote stuns.
		if ( pIsMine ) {
			pConc -= pFrame;
			if ( pConc <= 0) {
				pConc = 0;
				ReLocate();
			}
		}
	}
	void PrepareSubmit() {
		if ( GameScript.gMultiPlayer == true ) {
			Hashtable items = new Hashtable();
			items.Add ("pos", MUSScript.VecToFloat(pPos));
			items.Add ("dirn", MUSScript.VecToFloat(pDirn));
			items.Add ("mom", (int) pMom);
			items.Add("folkid", pID);
			items.Add("type", pType);
			MUSScript.SubmitFolk(items);
		}
	}
	void Hide() {
		// IndexOf returns -1 when absent, so a repeated Hide is harmless.
		int index = gFolks.IndexOf(this);
		if ( index != -1 ) gFolks.RemoveAt(index);
	}

	public static void Reset() {
		gFolks = new ArrayList();
		gSuitPrefab = (GameObject) Resources.Load("Prefabs/Folk/SuitPrefab");
		gHuntPrefab = (GameObject) Resources.Load("Prefabs/Folk/HuntPrefab");
		gTraffPrefab = (GameObject) Resources.Load("Prefabs/Folk/TrafPrefab");
		gTouristPrefab = (GameObject) Resources.Load("Prefabs/Folk/TouristPrefab");
	}
	/// <summary>
	/// Any unrecognised type falls back to the traffic warden prefab. An owned folk ignores the
	/// message's position and relocates itself.
	/// </summary>
	public static folkScript NewFolk(Hashtable nData) {
		string vType = (string) nData["type"];
		Vector3 vPos = MUSScript.FloatToVec((float[])nData["pos"]);
		Vector3 vDirn = MUSScript.FloatToVec((float[])nData["dirn"]);
		int vMom = (int)nData["mom"];
		GameObject g = null;
		if (vType == "Suit")
			g = (GameObject)Instantiate (gSuitPrefab, vPos, Quaternion.identity);
		else if (vType == "Hunt")
			g = (GameObject)Instantiate (gHuntPrefab, vPos, Quaternion.identity);
		else if (vType == "Tourist")
			g = (GameObject)Instantiate (gTouristPrefab, vPos, Quaternion.identity);
		else 
			g = (GameObject)Instantiate (gTraffPrefab, vPos, Quaternion.identity);
		folkScript q = g.GetComponent("folkScript")as folkScript;
		// pTrans is set here because Start has not yet run and ReLocate already uses it.
		q.pTrans = g.transform;
		q.pID = (int) nData["folkid"];
		q.pType = vType;
		q.pIsMine = (q.pID == GameScript.gID);
		if ( q.pIsMine ) q.ReLocate(); else { q.pPos = vPos; q.pDirn = vDirn; q.pMom = vMom; q.pMom2 = vDirn * vMom;}
		gFolks.Add(q);
		return q;
	}
	public static folkScript FindFolk(int nID) {
		if ( gFolks != null )
		for (int i = 0; i < gFolks.Count; i++) {
			folkScript hh = (folkScript)gFolks[i];
			if ( hh != null)
			if ( hh.pID == nID) {
				return hh;}}
		return null;
	}
	public void Hurt() {
		// A folk that is already stunned gets no sound and no timer restart.
		if ( pConc == 0 )
		{
			pAudio.Play();
			pConc = 4;
		}
	}
	public void ReLocate() {
	float vGridSize = 5;
	float vTileSize = GameScript.gTileSize;
	// Random x and z lie in [-5,5] tiles; with a tile size of 10 that spans -50..50, dropped from
	// height 200.
	Vector3 vPos = new Vector3(Random.Range(-vGridSize, vGridSize)*vTileSize, 200, Random.Range(-vGridSize, vGridSize)*vTileSize);
	vPos = TilerScript.RepeatPos(vPos);
	pConc = 0;
	// The folk is placed 1 unit above the ground hit below, with trees ignored by the raycast.
	pPos = GameScript.MyRaycastNoTrees(vPos, new Vector3(0,-1,0)).point + new Vector3(0, 1, 0);
	pTrans.position = pPos; 
	// ChangeDir also calls PrepareSubmit, so relocation sends two updates.
	ChangeDir();
	PrepareSubmit();}
	public void Die () {
		Hide();
		Destroy (gameObject);
	}

}
