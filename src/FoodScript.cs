/*
 * Manages the shared omnivore treat, eaten when the local bird is within pCloseEnough and
 * GameScript.ICanEat("Omni") allows it. Reset loads the prefab before NewFood spawns the single
 * instance held in gThis. NewFood hides the instance at a random spot and type and, in
 * multiplayer, sends "where". Incoming messages reach NewStuff: "gotfood" credits the remote eater
 * and moves the treat, "here" adopts a peer's placement, and "where" is answered by the player
 * recorded in gID or by a lone MUBird. PrepareSubmit always sends the position, normal, type and
 * local id.
 */
using System.Collections;
using UnityEngine;

public class FoodScript : CompassScript
{
	public      GameObject      pRustle;
	
	private     int             pType;
	
	public      static int      gID;
	
	public      int             pHideWell;
	
	public      float           pCloseEnough;
	
	public      Mesh[]          gMeshes;
	
	public      Material[]      gMats;
	
	public      string[]        gTypes;
	
	
	
	public      static FoodScript gThis;
	
	public      static GameObject gPrefab;
	
	private Vector3  pNor = new Vector3(0,0,0);
	
	public static void Reset()
	{
		gPrefab = (GameObject) Resources.Load("Prefabs/FoodPrefab");
	}

	public static FoodScript NewFood()
	{
		// The spawn point at height 200 is replaced at once by HideMe.
		GameObject mvGo = (GameObject) Instantiate(gPrefab, new Vector3(0,2*100,0), Quaternion.identity);
		gThis = mvGo.GetComponent("FoodScript") as FoodScript;
		FoodScript.gID = 0;
		gThis.HideMe();
		gThis.PrepareSubmit("where");
		return gThis;
	}
	
	public static bool IsMine(int nID)
	{
		if(FoodScript.gID == nID)
		{
			return true;
		}
		return false;
	}
	
	void Update()
	{
		if(GoodyScript.IsCloser(pPos, pCloseEnough) && GameScript.ICanEat("Omni"))
		{
			PickUp();
		}
	}
	
	void PickUp()
	{
		// This uses the eaten type; the reroll happens afterward in HideMe.
		GoodyScript.Feedback("You got some "+gTypes[pType]);
		Instantiate(pRustle, transform.position, Quaternion.identity);
		GameScript.UpdateScore(20);
		HideMe();
		// The message is built after HideMe so that peers receive the treat's new placement.
		PrepareSubmit("gotfood");
		GoodyScript.gPeck = 0.5f;
		// Recording the local id makes IsMine true here, so this player replies to "where".
		FoodScript.gID = GameScript.gID;
		GoodyScript.UpdatePoo(10);
	}
	
	void Prepare(Vector3 nPos, Vector3 nNor)
	{
		pNor = nNor;
		transform.position = pPos = pOldPos = nPos;
		// The treat faces along the surface normal before the 90 degree turn about world x.
		transform.LookAt(pPos + pNor, transform.up);
		transform.Rotate(new Vector3(90,0,0), Space.World);
	}
	
	public void NewStuff(Hashtable nData)
	{
		string mvAction = (string)nData["action"];
		Vector3 mvPos = MUSScript.FloatToVec((float[])nData["pos"]);
		Vector3 mvNor = MUSScript.FloatToVec((float[])nData["nor"]);
		int mvType = (int)nData["type"];
		int mvID = (int)nData["id"];
		
		switch(mvAction)
		{
		case "gotfood":
			MUBirdScript mvMUB = MUBirdScript.Find(mvID);
			if(mvMUB != null)
			{
				Instantiate(pRustle, transform.position, Quaternion.identity);
				FoodScript.gID = mvID;
				mvMUB.StartPecking(0.5f);
				// The feedback uses the old pType; the sent type is applied below.
				GoodyScript.Feedback(mvMUB.pName+" scoffed some "+gTypes[pType]);
				// A type that is out of range for gTypes, gMeshes or gMats is ignored and the
				// current type is kept.
				if(IsKnownType(mvType))
				{
					pType = mvType;
				}
				Prepare(mvPos, mvNor);
			}
		break;
		case "where":
			// Replies when this player last placed the treat, or when gMUBirds has exactly one
			// entry.
			if(IsMine(GameScript.gID) || MUBirdScript.gMUBirds.Count == 1)
			{
				PrepareSubmit("here");
			}
		break;
		case "here":
			FoodScript.gID = mvID;
			if(IsKnownType(mvType))
			{
				pType = mvType;
			}
			Prepare(mvPos, mvNor);
		break;
		}
		// WhatKind refreshes the mesh and material after every action.
		WhatKind();
	}
	
	void WhatKind()
	{
		MeshFilter mvMF = GetComponent("MeshFilter") as MeshFilter;
		mvMF.mesh = gMeshes[pType];
		renderer.material = gMats[pType];
	}
	
	private bool IsKnownType(int nType)
	{
		return nType >= 0 && nType < gTypes.Length && nType < gMeshes.Length && nType < gMats.Length;
	}
	
	void PrepareSubmit(string nAction)
	{
		if(GameScript.gMultiPlayer)
		{
			Hashtable mvSubmit = new Hashtable();
			mvSubmit.Add("action", nAction);
			mvSubmit.Add("pos", MUSScript.VecToFloat(pPos));
			mvSubmit.Add("nor", MUSScript.VecToFloat(pNor));
			mvSubmit.Add("type", pType);
			mvSubmit.Add("id", GameScript.gID);
			
			MUSScript.SubmitFood(mvSubmit);
		}
	}
	
	private void HideMe()
	{
		// HideTreat's first vector is the position and its second is the normal.
		Vector3[] mvArray = GameScript.HideTreat(pHideWell);
		// The type is drawn from 0 to gTypes.Length-1, which WhatKind uses to index gMeshes and
		// gMats.
		pType = Random.Range(0, gTypes.Length);
		WhatKind();
		Prepare(mvArray[0], mvArray[1]);
	}
}
