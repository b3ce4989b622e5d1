/*
 * Makes a feather drift: a random starting direction eases toward a slow fall, while it spins and
 * wobbles about the vertical with a sine whose strength decays.
 */
using UnityEngine;

public class featherScript : MonoBehaviour
{
	Vector3				pMom;
	Vector3				pFlow				= new Vector3( 0, -1, 0 );
	
	float				pStartTorque		= 0f;
	float				pSineWaver			= 0f;

	void Start ()
	{
		pStartTorque = 9f;
		
		pMom = new Vector3( Random.Range( -10, 10 ), Random.Range( -10, 10 ), Random.Range( -10, 10 ) );
		
		if ( pMom.magnitude > 0 )
		{
			pMom.Normalize();
		}
		
		pSineWaver = Random.Range( 0, 360 );
	}
	
	// Update is called once per frame
	void Update ()
	{
		float tSecs = Time.deltaTime;
		
		pSineWaver += tSecs * 5;
		
		// Torque shrinks by the factor one minus frame time, roughly e to the minus t. From 9, it
		// drops below 1 after about 2.2 seconds, and then the feather is destroyed.
		pStartTorque *= 1 - tSecs;
		
		pMom += ( pFlow - pMom ) * ( tSecs / 4 );
		
		float tTorque = Mathf.Sin( pSineWaver ) * pStartTorque;
		
		// The z spin is a fixed 5 degrees per frame, so its speed follows the frame rate.
		transform.Rotate( new Vector3( 0, tTorque / 5,  5 ), Space.World );
		
		transform.position += pMom * tSecs;
		
		if ( pStartTorque < 1 )
		{
			Die();
		}
	}
	
	void Die ()
	{
		Destroy( gameObject );
	}
}
