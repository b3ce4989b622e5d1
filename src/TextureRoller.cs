/*
 * Scrolls the _Tex1 offset of the assigned material diagonally by pWaterAnim UV units per second;
 * a zero rate leaves it untouched.
 */
using UnityEngine;

public class TextureRoller : MonoBehaviour
{
	public Material		pGroundMaterial;
	public float		pWaterAnim;
	
	
	void Update ()
	{
		if ( pWaterAnim != 0.0f )
		{
			float tSecs = Time.deltaTime;
			
			Vector2 tUVs = pGroundMaterial.GetTextureOffset( "_Tex1" );
			
			tUVs.x += tSecs * pWaterAnim;
			tUVs.y += tSecs * pWaterAnim;
			
			pGroundMaterial.SetTextureOffset( "_Tex1", tUVs );
		}
	}
	
}
