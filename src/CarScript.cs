/*
 * A car that drives along its forward axis, covering gMazWid every pSecs seconds, spins its two
 * wheels and wraps with RepeatPos. It hurts the player when within pCollisionRadius and reports
 * the hit to the server in multiplayer.
 */
using UnityEngine;
using System.Collections;

public class CarScript : TilerScript 
{
	public float pSecs = 10f;
	private Transform[] pWheels;
	private Transform pTrans;
	
	private Vector3 pPos;
	public float pCollisionRadius;
	private Vector3 pMom;
	private float pFrame;

	void Start () 
	{
		pWheels = new Transform[2];
		pWheels[0] = transform.Find("wheels1");
		pWheels[1] = transform.Find("wheels2");
		
		pPos = transform.position;
		pTrans = transform;
		pMom = transform.forward * (GameScript.gMazWid/pSecs);
		
		if(GameScript.gMultiPlayer)
		{
			// Server time in milliseconds becomes whole seconds, and the remainder over pSecs
			// advances the start point. For example, 1234 s with pSecs 10 moves the car 4 seconds
			// along its route, so clients with the same server time place it alike.
			long n=MUSScript.GetServerTime()/1000;
			float mod=n%pSecs;
			pPos += pMom*mod;
		}
		pTrans.position=pPos=RepeatPos(pPos);
	}

	void LateUpdate () 
	{
		pFrame = GoodyScript.gFrame;
		float rot = pMom.magnitude * pFrame * 100f;
		pWheels[0].Rotate(new Vector3(rot, 0f, 0f), Space.Self);
		pWheels[1].Rotate(new Vector3(rot, 0f, 0f), Space.Self);
		
		pPos += pMom * pFrame;
		pTrans.position=pPos;
		
		pPos = RepeatPos(pPos);
		
		// This is checked every frame, so Hurt is called on each frame of overlap.
		if(GoodyScript.IsCloser(pPos, pCollisionRadius))
		{
			GoodyScript.Hurt("got hit by a car");
			Hashtable hash = new Hashtable();
			hash.Add("accident", "car");
			if(GameScript.gMultiPlayer)
			{
				MUSScript.SubmitOuch(hash);
			}
		}
	}
}
