using UnityEngine;
using System.Collections;

/// <summary>
/// Something that wanders about its start place and can be eaten by a bird whose species eats
/// pType. Once eaten it is gone for pGoneTime seconds, then shows again.
/// </summary>
public class EdibleMoverScript : TilerScript 
{
	public string pType = "Butterfly";
	public float pCloseEnough = 0.5f;
	public float pRoam = 3f;
	public float pGoneTime = 30f;
	public static EdibleMoverScript[] gMovers;
	
	protected float pFrame;
	private int pID;
	private bool pShown;
	private float pTimer;
	private Vector3 pStartPos;
	private Vector3 pPos;
	private Vector3 pOffset;
	private Vector3 pTarget;
	
	protected virtual void Start () 
	{
		pStartPos = transform.position;
		pPos = pStartPos;
		pShown = true;
		
		// The movers of a world that has gone are gone too, so a new world numbers its own from 0.
		if(gMovers==null || (gMovers.Length>0 && gMovers[0]==null))
		{
			gMovers = new EdibleMoverScript[0];
		}
		
		// pID is this mover's index in gMovers. A remote bite reaches GetMUS with this ID, so it
		// hits the same mover only if every player registers movers in the same order.
		pID=gMovers.Length;
		EdibleMoverScript[] m = new EdibleMoverScript[gMovers.Length+1];
		gMovers.CopyTo(m, 0);
		m[gMovers.Length]=this;
		gMovers=m;
	}
	
	void Update () 
	{
		pFrame = GoodyScript.gFrame;
		
		if(pShown)
		{
			Wander();
			Wiggle();
			
			if(GoodyScript.IsCloser(pPos, pCloseEnough) && GameScript.ICanEat(pType))
			{
				GameScript.UpdateScore(20);
				GoodyScript.UpdatePoo(10);
				GoodyScript.Feedback("You ate a "+pType);
				GoodyScript.gPeck = 0.5f;
				Eaten();
				if(GameScript.gMultiPlayer)
				{
					Hashtable h = new Hashtable();
					h.Add("moverid", pID);
					h.Add("type", pType);
					MUSScript.SubmitMover(h);
				}
			}
		}
		else
		{
			pTimer-=pFrame;
			if(pTimer<=0)
			{
				pShown = true;
				ShowMe();
			}
		}
	}
	
	/*Drift towards a point within pRoam of the start place, then pick another*/
	void Wander()
	{
		// The start place is wrapped, and the mover keeps its offset from it, so it wraps with
		// the world as one piece.
		pStartPos = RepeatPos(pStartPos);
		if((pTarget-pOffset).magnitude < 0.1f)
		{
			pTarget = new Vector3(Random.Range(-pRoam, pRoam), Random.Range(-pRoam, pRoam)*0.2f, Random.Range(-pRoam, pRoam));
		}
		// It closes half the gap each second, so it slows as it nears the point.
		pOffset += (pTarget-pOffset)*Mathf.Min(1f, pFrame*0.5f);
		pPos = pStartPos+pOffset;
		transform.position = pPos;
		transform.LookAt(pStartPos+pTarget);
	}
	
	void Eaten()
	{
		pShown = false;
		pTimer = pGoneTime;
		HideMe();
	}
	
	/*Another bird ate this mover*/
	public static void GetMUS(int nID)
	{
		gMovers[nID].Eaten();
	}
	
	/*Subclasses animate, show and hide their own parts*/
	protected virtual void Wiggle ()
	{
	}
	
	protected virtual void ShowMe ()
	{
	}
	
	protected virtual void HideMe ()
	{
	}
}
