/*
 * Keeps a single shared twig pickup that is hidden at spots from GameScript.HideTreat and synced
 * across players. NewTwig creates the instance stored in gThis, hides it and broadcasts "where".
 * The answer "here" carries a position, and "gottwig" announces a collection; both set gID to the
 * sender and move the twig to the sent spot. A local pickup, which needs gHaveTwig to be false,
 * scores 20, rehides the twig and broadcasts "gottwig".
 */
using UnityEngine;
using System.Collections;

public class twigScript : CompassScript {
	public GameObject pRustle;
	public int pHideWell;
	public float pCloseEnough;
	public static int gFoodID;

	Vector3 pNor = new Vector3(0,0,0);
	public static twigScript gThis;
	public static GameObject gPrefab;
	public static int gID;

	void Update () {
		if (GoodyScript.IsCloser(pPos, pCloseEnough)) PickUp();
	}
	/// <summary>
	/// Does nothing while the player already carries a twig.
	/// </summary>
	void PickUp() {
		if ( GoodyScript.gHaveTwig == false ) {
			GoodyScript.gHaveTwig = true;
			Instantiate (pRustle, transform.position, Quaternion.identity);
			GameScript.UpdateScore(20);
			HideMe();
			PrepareSubmit("gottwig");
			GoodyScript.gPeck = 0.1f;
			GoodyScript.Feedback ("You have found some twigs");
		}
	}
	void Prepare(Vector3 nPos, Vector3 nNor) {
		pNor = nNor;
		pPos = nPos;
		transform.position = pPos;
		transform.LookAt(pPos+pNor, transform.up);
		// Turns the object so that it sits along the surface normal pNor.
		transform.Rotate(new Vector3(90, 0,0), Space.Self);
	}
	void PrepareSubmit(string nAction) {
		if (GameScript.gMultiPlayer) {
			Hashtable items = new Hashtable();
			items.Add ("action", nAction);
			items.Add ("pos", MUSScript.VecToFloat(pPos));
			items.Add ("nor", MUSScript.VecToFloat(pNor));
			items.Add ("id", GameScript.gID);
			MUSScript.SubmitTwig(items);
		}
	}
	public static void ResetTwigs() {
		gPrefab = (GameObject) Resources.Load("Prefabs/TwigPrefab");
	}
	public static twigScript NewTwig() {
		GameObject g = Instantiate (gPrefab, new Vector3(0, 1000, 0), Quaternion.identity) as GameObject;
		gThis = g.GetComponent("twigScript") as twigScript;
		gID = 0;
		gThis.HideMe();
		gThis.PrepareSubmit("where");
		return gThis;
	}
	public void NewStuff(Hashtable nData) {
		string vAction = (string) nData["action"];
		Vector3 vPos = MUSScript.FloatToVec((float[])nData["pos"]);
		Vector3 vNor = MUSScript.FloatToVec((float[])nData["nor"]);
		int vID = (int) nData["id"];
		switch (vAction) {
		case "gottwig" :
			// The rustle effect plays at the old spot before Prepare moves the twig.
			Instantiate (pRustle, transform.position, Quaternion.identity);
			gID = vID;
			Prepare(vPos, vNor);
			MUBirdScript ibb2 = MUBirdScript.Find(vID);
			if ( ibb2 != null ) { ibb2.StartPecking(0.1f); GoodyScript.Feedback(ibb2.pName+" found a twig");}
			break;
		case "where" :
			// Only the player that last placed the twig answers, or the lone bird when
			// MUBirdScript.gMUBirds has a single entry.
			if (IsMine(GameScript.gID) || MUBirdScript.gMUBirds.Count == 1) PrepareSubmit("here");
			break;
		case "here" :
			gID = vID;
			Prepare(vPos, vNor);
			break;
		}
	}
	public static bool IsMine(int nID) {
		if (gID == nID) return true;
		return false;
	}
	void HideMe() {
		Vector3[] q = GameScript.HideTreat(pHideWell);
		Prepare(q[0], q[1]);
	}
}
