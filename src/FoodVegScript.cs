/*
 * Manages the shared vegetable treat, eaten when GoodyScript.IsCloser(pPos, pCloseEnough) holds
 * and GameScript.ICanEat("Veg") allows it. Reset loads the prefab. NewFood creates the instance in
 * gThis, sets gID to 0, hides it with a random type and, in multiplayer, broadcasts "where".
 * NewStuff handles peers: "gotfood" starts the eater's peck and moves the treat, "here" takes the
 * sent placement, and "where" gets a "here" reply when gID matches the local id or gMUBirds has a
 * single entry.
 */
using System.Collections;
using UnityEngine;

public class FoodVegScript : CompassScript
{
	public      GameObject      pRustle;
	
	private     int             pType;
	
	public      static int      gID;
	
	public      int             pHideWell;
	
	public      float           pCloseEnough;
	
	public      Mesh[]          gMeshes;
	
	public      Material[]      gMats;
	
	public      string[]        gTypes;
	
	
	
	public      static FoodVegScript gThis;
	
	public      static GameObject gPrefab;
	
	private Vector3  pNor = new Vector3(0,0,0);
	
	public static void Reset()
	{
		gPrefab = (GameObject) Resources.Load("Prefabs/FoodVegPrefab");
	}

	public static FoodVegScript NewFood()
	{
		// The treat is placed at height 200 only until HideMe relocates it.
		GameObject mvGo = Instantiate(gPrefab, new Vector3(0,2*100,0), Quaternion.identity) as GameObject;
		gThis = mvGo.GetComponent("FoodVegScript") as FoodVegScript;
		FoodVegScript.gID = 0;
		gThis.HideMe();
		gThis.PrepareSubmit("where");
		return gThis;
	}
	
	public static bool IsMine(int nID)
	{
		if(FoodVegScript.gID == nID)
		{
			return true;
		}
		return false;
	}
	
	void Update()
	{
		if(GoodyScript.IsCloser(pPos, pCloseEnough) && GameScript.ICanEat("Veg"))
		{
			PickUp();
		}
	}
	
	void PickUp()
	{
		// The feedback is built before HideMe chooses the next type.
		GoodyScript.Feedback("You got some "+gTypes[pType]);
		Instantiate(pRustle, transform.position, Quaternion.identity);
		GameScript.UpdateScore(20);
		// HideMe must come before PrepareSubmit so that the submitted position, normal and type
		// describe the new hiding spot.
		HideMe();
		PrepareSubmit("gotfood");
		GoodyScript.gPeck = 0.5f;
		// gID now holds the local id, so IsMine makes this player answer "where".
		FoodVegScript.gID = GameScript.gID;
		GoodyScript.UpdatePoo(10);
	}
	
	void Prepare(Vector3 nPos, Vector3 nNor)
	{
		pNor = nNor;
		// pOldPos is a CompassScript member and is set to the same position.
		transform.position = pPos = pOldPos = nPos;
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
				// The remote bird pecks for 0.5, matching the local GoodyScript.gPeck set in
				// PickUp.
				mvMUB.StartPecking(0.5f);
				Instantiate(pRustle, transform.position, Quaternion.identity);
				FoodVegScript.gID = mvID;
				// The feedback uses the previous type; pType takes the sent value only if
				// IsKnownType accepts it.
				GoodyScript.Feedback(mvMUB.pName+" scoffed some "+gTypes[pType]);
				// This rejects negative values and indexes beyond any of gTypes, gMeshes or gMats.
				if(IsKnownType(mvType))
				{
					pType = mvType;
				}
				Prepare(mvPos, mvNor);
			}
		break;
		case "where":
			if(IsMine(GameScript.gID) || MUBirdScript.gMUBirds.Count == 1)
			{
				PrepareSubmit("here");
			}
		break;
		case "here":
			FoodVegScript.gID = mvID;
			if(IsKnownType(mvType))
			{
				pType = mvType;
			}
			Prepare(mvPos, mvNor);
		break;
		}
		// WhatKind applies the mesh and material for pType after whichever action ran.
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
			
			MUSScript.SubmitFoodVeg(mvSubmit);
		}
	}
	
	private void HideMe()
	{
		// The returned array holds the position at index 0 and the normal at index 1.
		Vector3[] mvArray = GameScript.HideTreat(pHideWell);
		// The type ranges from 0 to gTypes.Length-1; gMeshes and gMats need at least that many
		// entries for WhatKind.
		pType = Random.Range(0, gTypes.Length);
		WhatKind();
		Prepare(mvArray[0], mvArray[1]);
	}
}
