/*
 * Manages a shared meat treat that the local bird eats when GoodyScript.IsCloser(pPos,
 * pCloseEnough) holds and GameScript.ICanEat("Meat") allows it. Reset loads the prefab. NewFood
 * spawns the treat into gThis, clears gID to 0, hides it at a random spot and type, and in
 * multiplayer sends "where". NewStuff applies peers' messages: "gotfood" and "here" move the treat
 * to the sent position and normal, and "where" is answered when gID equals the local id or
 * gMUBirds has exactly one entry. gID records the player who last placed the treat.
 */
using System.Collections;
using UnityEngine;

public class FoodMeatScript : CompassScript
{
	public      GameObject      pRustle;
	
	private     int             pType;
	
	public      static int      gID;
	
	public      int             pHideWell;
	
	public      float           pCloseEnough;
	
	public      Mesh[]          gMeshes;
	
	public      Material[]      gMats;
	
	public      string[]        gTypes;
	
	public      static FoodMeatScript gThis;
	
	public      static GameObject gPrefab;
	
	private Vector3  pNor = new Vector3(0,0,0);
	
	public static void Reset()
	{
		gPrefab = (GameObject) Resources.Load("Prefabs/FoodMeatPrefab");
	}

	public static FoodMeatScript NewFood()
	{
		// The spawn height of 200 is temporary, because HideMe moves the treat straight away.
		GameObject mvGo = (GameObject) Instantiate(gPrefab, new Vector3(0,2*100,0), Quaternion.identity);
		gThis = mvGo.GetComponent("FoodMeatScript") as FoodMeatScript;
		FoodMeatScript.gID = 0;
		gThis.HideMe();
		gThis.PrepareSubmit("where");
		return gThis;
	}
	
	public static bool IsMine(int nID)
	{
		if(FoodMeatScript.gID == nID)
		{
			return true;
		}
		return false;
	}
	
	void Update()
	{
		if(GoodyScript.IsCloser(pPos, pCloseEnough) && GameScript.ICanEat("Meat"))
		{
			PickUp();
		}
	}
	
	void PickUp()
	{
		// The message names the type that was eaten, because HideMe rerolls pType afterward.
		GoodyScript.Feedback("You got some "+gTypes[pType]);
		Instantiate(pRustle, transform.position, Quaternion.identity);
		GameScript.UpdateScore(20);
		// HideMe runs before PrepareSubmit, so the "gotfood" message carries the new position,
		// normal and type.
		HideMe();
		PrepareSubmit("gotfood");
		GoodyScript.gPeck = 0.5f;
		// Taking ownership means this player answers later "where" requests.
		FoodMeatScript.gID = GameScript.gID;
		GoodyScript.UpdatePoo(10);
	}
	
	void Prepare(Vector3 nPos, Vector3 nNor)
	{
		pNor = nNor;
		// pOldPos is inherited from CompassScript and set to the same point.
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
				Instantiate(pRustle, transform.position, Quaternion.identity);
				FoodMeatScript.gID = mvID;
				mvMUB.StartPecking(0.5f);
				// This names the type that was eaten, before pType takes the sent value.
				GoodyScript.Feedback(mvMUB.pName+" scoffed some "+gTypes[pType]);
				// An index outside any of the three arrays keeps the current type, so WhatKind
				// cannot index out of range.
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
			FoodMeatScript.gID = mvID;
			if(IsKnownType(mvType))
			{
				pType = mvType;
			}
			Prepare(mvPos, mvNor);
		break;
		}
		// WhatKind runs for every action, including "where", which leaves the type unchanged.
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
			
			MUSScript.SubmitFoodMeat(mvSubmit);
		}
	}
	
	private void HideMe()
	{
		// Element 0 of the result is the position and element 1 is the surface normal, as Prepare
		// takes them.
		Vector3[] mvArray = GameScript.HideTreat(pHideWell);
		// The integer Random.Range excludes its maximum, so the result is 0 to Length-1. gMeshes
		// and gMats must be at least as long as gTypes.
		pType = Random.Range(0, gTypes.Length);
		WhatKind();
		Prepare(mvArray[0], mvArray[1]);
	}
}
