/*
 * A building that stays in view of the wrapped world by passing its position through RepeatPos
 * every frame, moving only when the result changes.
 */
using UnityEngine;

public class BuildingScript : TilerScript 
{
	private Vector3 pPos;
	private Vector3 pOldPos;
	private Transform pTrans;
	void Start () 
	{
		Init();
		pTrans = transform;
		pPos = transform.position;
	}
	
	void LateUpdate () 
	{
		pPos = RepeatPos(pPos);
		if(pOldPos!=pPos)
		{
			pOldPos=pPos;
			pTrans.position=pPos;
		} 
	}
}
