/*
 * Lets the player paint a splat map texture in single-player mode, and scrolls one ground texture
 * over time. Start caches the camera, the material's four layer textures and its splat map. While
 * the static state string is not "Off", OnGUI draws the brush panel. While the left button is
 * held, it raycasts from the cursor, turns the hit's texture coordinates into a clamped pixel
 * rectangle through UVsToCoords and FitTheRect, and fills that rectangle with the chosen colour.
 * Keys T and U switch the panel off, and Y toggles it.
 */
using UnityEngine;

public class Splatter : MonoBehaviour
{
	public Material		pGroundMaterial;
	public float		pWaterAnim;
	Camera				pCam;
	static string		pState;
	public static int	gBrushSize 			= 0;
	
	void Start ()
	{
		pState = "Off";
		
		// The first camera in Camera.allCameras is used for every cursor raycast.
		pCam = Camera.allCameras[ 0 ];
		
		pSplats = new Texture[ 4 ];
		pSplats[ 0 ] = pGroundMaterial.GetTexture( "_Tex1" );
		pSplats[ 1 ] = pGroundMaterial.GetTexture( "_Tex2" );
		pSplats[ 2 ] = pGroundMaterial.GetTexture( "_Tex3" );
		pSplats[ 3 ] = pGroundMaterial.GetTexture( "_Tex4" );
		
		// The cast assumes the splat map is a Texture2D; SetPixels and Apply later write into this
		// same texture object.
		pSplatMap = ( Texture2D )pGroundMaterial.GetTexture( "_SplatMap" );
	}
	
	Color 		pCurrentSplat;
	float		pValue;
	
	bool		pOldMouse;
	
	Texture[]	pSplats;
	Texture2D	pSplatMap;
	
	void Update ()
	{
		// Scrolls _Tex1 diagonally by pWaterAnim UV units per second; a zero rate leaves the
		// offset alone.
		if ( pWaterAnim != 0.0f )
		{
			float tSecs = Time.deltaTime;
			
			Vector2 tUVs = pGroundMaterial.GetTextureOffset( "_Tex1" );
			
			tUVs.x += tSecs * pWaterAnim;
			tUVs.y += tSecs * pWaterAnim;
			
			pGroundMaterial.SetTextureOffset( "_Tex1", tUVs );
		}
	}
	
	void OnGUI ()
	{
		if ( !GameScript.gMultiPlayer )
		{
			Rect tButtRect = new Rect( 10, 10, 80, 40 );
			
			if ( pState != "Off" )
			{
				GUI.Label( tButtRect, "[Y] Off" );
				
				tButtRect.y += 50;
				
				GUI.Label( tButtRect, "Brush size" );
				
				tButtRect.y += 20;
				
				int tOldBrushSize = gBrushSize;
				
				// The slider runs from 0 to 10 and its float result is truncated, so gBrushSize is
				// always a whole number.
				gBrushSize = ( int )GUI.HorizontalSlider( tButtRect, ( float )gBrushSize, 0, 10 );
				
				// A slider change ends this GUI pass early, so the held mouse button that moved
				// the slider does not also reach the painting branch below in the same pass.
				if ( tOldBrushSize != gBrushSize )
				{
					pState = "On";
					return;
				}
				else
				{
					tButtRect.y += 50;
					
					// Each button picks the colour written into the splat map: black, red, green
					// or blue, all with alpha 1. Until one is pressed, pCurrentSplat is the
					// default transparent black.
					if ( GUI.Button( tButtRect, pSplats[ 0 ] ) )
					{	pCurrentSplat = new Color( 0.0f, 0.0f, 0.0f, 1.0f );
						pState = "Splat1";
						return;
					}
					
					tButtRect.y += 50;
					
					if ( GUI.Button( tButtRect, pSplats[ 1 ] ) )
					{	pCurrentSplat = new Color( 1.0f, 0.0f, 0.0f, 1.0f );
						pState = "Splat2";
						return;
					}
					
					tButtRect.y += 50;
					
					if ( GUI.Button( tButtRect, pSplats[ 2 ] ) )
					{	pCurrentSplat = new Color( 0.0f, 1.0f, 0.0f, 1.0f );
						pState = "Splat3";
						return;
					}
					
					tButtRect.y += 50;
					
					if ( GUI.Button( tButtRect, pSplats[ 3 ] ) )
					{	pCurrentSplat = new Color( 0.0f, 0.0f, 1.0f, 1.0f );
						pState = "Splat4";
						return;
					}
					
					tButtRect.y += 50;
					
					GUI.Label( tButtRect, "[s] to Save" );
					
					if ( Input.GetKey( KeyCode.S ) )
					{	pState = "Saved";
						
						GameScript.WriteImageFile( pSplatMap, "/My Assets/Textures/" + pSplatMap.name + ".png" );
						return;
					}
					else if ( Input.GetKey( KeyCode.Mouse0 ) )
					{
								// Painting runs in any state except Off, on every GUI call while
								// the left button is held.
								Ray tRay = pCam.ScreenPointToRay( Input.mousePosition );
								
								RaycastHit tHit;
								
								Physics.Raycast( tRay, out tHit );
								
								if ( tHit.collider != null )
								{
									// Unity gives a real textureCoord only for a MeshCollider hit;
									// other colliders report zero.
									Vector2 tUVs = tHit.textureCoord;
									
									Rect tMapRect = new Rect( 0, 0, pSplatMap.width, pSplatMap.height );
									
									Rect tSplatRect = UVsToCoords( tUVs, tMapRect, Splatter.gBrushSize );
									
									// One colour per pixel, filled row by row, matching the
									// rectangle's width times height.
									Color[] tSplatColors = new Color[ ( int )( tSplatRect.width * tSplatRect.height ) ];
									
									int tPix = 0;
									
									for ( int y = 0; y < tSplatRect.height; y++ )
									{
										for ( int x = 0; x < tSplatRect.width; x++ )
										{
											tSplatColors[ tPix ] = pCurrentSplat;
											
											tPix++;
										}
									}
									
									pSplatMap.SetPixels( ( int )tSplatRect.x, ( int )tSplatRect.y, ( int )tSplatRect.width, ( int )tSplatRect.height, tSplatColors );
									
									// Apply uploads the changed pixels so the material shows the
									// new paint.
									pSplatMap.Apply();
								}
						}
				}
			}
		}
		
		if ( Input.GetKey( KeyCode.T ) )
		{
			pState = "Off";
		}
		
		if ( Input.GetKey( KeyCode.U ) )
		{
			pState = "Off";
		}
		
		// Edge detection on Y: the toggle fires only on a pass where Y is down and was up on the
		// previous pass, because pOldKey is updated after this check.
		if ( Input.GetKey( KeyCode.Y ) && !pOldKey )
		{
			if ( pState == "Off" )
			{
				pState = "On";
			}
			else
			{
				pState = "Off";
			}
		}
		
		pOldKey = Input.GetKey( KeyCode.Y );
	}
	
	bool		pOldKey;
	
	/// <summary>
	/// Converts the UVs to whole pixel coordinates, then builds a square brush centred on them.
	/// Example: UV (0.5, 0.25) on a 256×256 map gives pixel (128, 64). Size 0 yields a 1×1 rect
	/// there, and size 5 yields (126, 62, 5, 5), since 5/2 is 2 in integer division.
	/// </summary>
	Rect UVsToCoords( Vector2 nUVs, Rect nMapRect, int nSize )
	{
		nUVs.x = ( int )( nUVs.x * nMapRect.width );
		nUVs.y = ( int )( nUVs.y * nMapRect.height );
		
		Rect tResRect = new Rect( nUVs.x, nUVs.y, 1, 1 );
		
		if ( nSize > 0 )
		{
			tResRect = new Rect( ( int )( nUVs.x - ( nSize / 2 ) ), ( int )( nUVs.y - ( nSize / 2 ) ), ( int )nSize, ( int )nSize );
		}
		
		tResRect = FitTheRect( tResRect, nMapRect );
		
		return tResRect;
	}
	
	/// <summary>
	/// Pulls the corner into the area while keeping width and height, then trims any overhang past
	/// xMax or yMax. Example: on a 256-wide area, x -2 with width 4 becomes x 0 with width 4, and x
	/// 254 with width 4 is trimmed to width 2. A corner pushed to xMax ends with width 0, so
	/// SetPixels gets an empty array.
	/// </summary>
	Rect FitTheRect( Rect nFitter, Rect nArea )
	{
		if ( nFitter.x < nArea.x )
		{
			nFitter.x = nArea.x;
		}
		else if ( nFitter.x > nArea.xMax )
		{
			nFitter.x = nArea.xMax;
		}
		
		if ( nFitter.y < nArea.y )
		{
			nFitter.y = nArea.y;
		}
		else if ( nFitter.y > nArea.yMax )
		{
			nFitter.y = nArea.yMax;
		}
		
		if ( nFitter.xMax > nArea.xMax )
		{
			nFitter.xMax = nArea.xMax;
		}
		
		if ( nFitter.yMax > nArea.yMax )
		{
			nFitter.yMax = nArea.yMax;
		}
		
		return nFitter;
	}
}
