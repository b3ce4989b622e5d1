/*
 * A flying edible mover that flaps its wings by swinging them between two target angles, and shows
 * or hides its wing children through the base class hooks.
 */
using UnityEngine;

public class BugScript : EdibleMoverScript
{
	private float pFlapAngle = 45f;
	private float pFlap;
	private Transform pLWing;
	private Transform pRWing;
	private Quaternion pLRot;
	private Quaternion pRRot;
	
	protected override void Start ()
	{
		base.Start();
		pLWing = transform.FindChild("LWing");
		pRWing = transform.FindChild("RWing");
	}
	
	protected override void Wiggle ()
	{
		// pFlap counts down from 0.1. Each time it runs out, the flap direction flips and new
		// targets are set; for example, pFlapAngle becoming -45 gives an x angle of 135 plus up to
		// 10 degrees of jitter.
		pFlap-=pFrame;
		if(pFlap <=0)
		{
			pFlap+=0.1f;
			pFlapAngle = -pFlapAngle;
			float ang = 90f-pFlapAngle+Random.Range(-10f, 10f);
			pLRot = Quaternion.Euler(new Vector3(ang, -90, 0 ));
			pRRot = Quaternion.Euler(new Vector3(-ang, -90, 0 ));
		}
		// The left wing's blend factor grows from near 0 toward 1 as pFlap drains, while the right
		// wing eases toward its target at a fixed 0.2 per frame.
		pLWing.localRotation = Quaternion.Lerp(pLWing.localRotation, pLRot, 1f-(pFlap/0.1f));
		pRWing.localRotation = Quaternion.Lerp(pRWing.localRotation, pRRot, 0.2f);
	}
	
	protected override void ShowMe ()
	{
		pLWing.gameObject.SetActive(true);
		pRWing.gameObject.SetActive(true);
	}
	
	protected override void HideMe ()
	{
		pLWing.gameObject.SetActive(false);
		pRWing.gameObject.SetActive(false);
	}
}
