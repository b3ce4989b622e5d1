/*
 * Launches debris with a random upward push, rotation and scale, then lets it drift down, spin and
 * fade over pMaxTime seconds before destroying it.
 */
using UnityEngine;

public class TrashScript : MonoBehaviour
{
	public float		pMaxTime;
	public MeshRenderer	pMeshRenderer;
	Vector3				pMom;
	Vector3				pTorq;
	Vector3				pFlow				= new Vector3( 0, -5, 0 );
	
	float				pTimer				= 0f;

	void Start ()
	{
		pTimer = pMaxTime;
		
		// These are integer ranges, so y is always 10 to 29 and the vector is never zero; after
		// normalising, it is scaled to speed 2.
		pMom = new Vector3( Random.Range( -10, 10 ), Random.Range( 10, 30 ), Random.Range( -10, 10 ) );
		
		if ( pMom.magnitude > 0 )
		{
			pMom.Normalize();
		}
		
		pMom *= 2;
		
		pTorq = new Vector3( Random.Range( 0, 360 ), Random.Range( 0, 360 ), Random.Range( 0, 360 ) );
		
		transform.rotation = Quaternion.Euler( pTorq );
		
		transform.localScale = new Vector3( Random.Range( 1, 6 ), Random.Range( 1, 6 ), Random.Range( 1, 6 ) );
	}
	
	// Update is called once per frame
	void Update ()
	{
		float tSecs = Time.deltaTime;
		
		pTimer -= tSecs;
		
		// Momentum eases toward the downward flow at a rate set by frame time, so the debris rises
		// briefly and then falls at up to 5 units per second.
		pMom += ( pFlow - pMom ) * tSecs;
		
		transform.Rotate( pTorq * tSecs * 0.2f, Space.World );
		
		transform.position += pMom * tSecs;
		
		if ( pTimer <= 0 )
		{
			Die();
		}
		else
		{
			Color tColor = pMeshRenderer.material.GetColor( "_Color" );
			
			// Alpha is the remaining fraction of the lifetime, falling from 1 to 0.
			Color tColor2 = new Color( tColor.r, tColor.g, tColor.b, pTimer / pMaxTime );
			
			pMeshRenderer.material.SetColor( "_Color", tColor2 );
		}
	}
	
	void Die ()
	{
		Destroy( gameObject );
	}
}
