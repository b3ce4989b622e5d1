/*
 * Hides a tree's mesh while it is more than 70 units from GoodyScript.gPos and shows it within
 * that range.
 */
using UnityEngine;

public class TreeScript : MonoBehaviour
{ 
	public bool				pReplace			= false;
	
	MeshRenderer			pMeshRenderer;
	Vector3					pPos;
	Vector3					pDelta;
	bool					pActive				= false;
	Transform				pTrans;

	void Start ()
	{
		pActive = true;
		
		pTrans = transform;

		pMeshRenderer = ( MeshRenderer )GetComponent( "MeshRenderer" );
	}
	
	void Update ()
	{
		bool tOnScreen = false;
		
		pDelta = GoodyScript.gPos - pTrans.position;
		
		// Compares squared distances (4900) to avoid a square root; the renderer is only touched
		// when visibility changes.
		if ( pDelta.sqrMagnitude < ( 70 * 70 ) )
		{
			tOnScreen = true;
		}
		
		if ( pActive != tOnScreen )
		{
			pMeshRenderer.enabled = tOnScreen;
			pActive = tOnScreen;
		}
	}
	
	void ShiftTone( int vMatID )
	{
		if ( renderer.materials[ vMatID ].HasProperty( "_Color" ) )
		{
			float tMaxAdjust = 0.1f;
			
			Color tColor = renderer.materials[ vMatID ].GetColor( "_Color" );
			
			// One random shift between -0.1 and 0.1 is applied equally to r, g and b, changing
			// brightness but not hue.
			float tAdjust = Random.Range( -tMaxAdjust, tMaxAdjust );
		
			tColor.r += tAdjust;
			tColor.g += tAdjust;
			tColor.b += tAdjust;
		}
	}
}
