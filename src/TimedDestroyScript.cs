/*
 * Counts pTime down each frame and destroys its GameObject at zero.
 */
using UnityEngine;

public class TimedDestroyScript : MonoBehaviour
{
	public float	pTime;

	void Update ()
	{
		pTime -= Time.deltaTime;
		
		if ( pTime <= 0.0f )
		{
			Destroy( gameObject );
		}
	}
}
