/*
 * Builds a grid of land tiles in the editor. Ticking Build on the selected object makes
 * OnDrawGizmosSelected rebuild once and then clear the flag. BuildIt removes the previous tiles,
 * then creates pSegs.x by pSegs.y tiles from pBitPrefab. Each tile gets a pixel slice of
 * pLandTexture and the materials, then builds itself through LandScript.CalculateAndBuild. The
 * grid size and each tile's share of the UVs are also stored in the statics gSegs and gUVRatio.
 */
using UnityEngine;

public class BuildLandScript : MonoBehaviour 
{
    public bool           Build;
    public GameObject     pBitPrefab;
    public Texture2D      pLandTexture;
    public Material       pGroundMaterial;
    public Material       pAndroidMaterial;
    public Vector2        pSegs;
    public static Vector2 gSegs;
    public float          pUnit; 
    public float          pHeight;

    public GameObject[]   pLandBits;
    public static Vector2 gUVRatio = new Vector2(1, 1);

    public bool           pSpreadUvs = true;

    void Start () 
    {

    }		
		
    private void BuildIt()
    {
        RemoveOld();
        gSegs = pSegs;
        // Each tile covers 1/segs of the texture in UV terms; for example, 4 by 2 segments give
        // (0.25, 0.5).
        gUVRatio = new Vector2(1/pSegs.x, 1/pSegs.y);
		
        // Integer division drops leftover pixels. A 1025-pixel-wide texture split into 4 segments
        // gives 256-pixel slices and leaves out the last column.
        int segW = pLandTexture.width / (int)pSegs.x;
        int segH = pLandTexture.height / (int)pSegs.y;			
				
        pLandBits = new GameObject[(int)(pSegs.x * pSegs.y)];

        int n = 0;

        for (int y = 0; y < pSegs.y; y++)
        {
            for (int x = 0; x < pSegs.x; x++)
            {
                // Subtracting half the grid centers it on the world origin. With 4 segments of 10
                // units, tile origins fall at x = -20, -10, 0 and 10.
                Vector3 nPos = new Vector3(x * pUnit, 0, y * pUnit) - new Vector3(  pUnit * pSegs.x / 2f, 
                                                                                    0, 
                                                                                    pUnit * pSegs.y / 2f );
                GameObject seg = Instantiate(pBitPrefab, nPos, Quaternion.identity) as GameObject;
                seg.transform.parent = transform;
	
                // Tiles are stored row by row, so the tile at (x, y) is at index y * pSegs.x + x.
                pLandBits[n] = seg;

                LandScript l = seg.GetComponent("LandScript") as LandScript;
	
                l.pHeight = pHeight;
                l.pWidth = pUnit;
                l.pLength = pUnit;

                l.pLandTexture = pLandTexture;
                l.pGroundMaterial = pGroundMaterial;
                l.pAndroidMaterial = pAndroidMaterial;
				
                l.pSegRef = new Vector2(x, y);
                int px = x* segW;
                int py = y* segH;
                l.pPixRect = new Rect(px, py, segW, segH);
				
                l.CalculateAndBuild();
                n++;
            }
        }
    }
			
    private void RemoveOld()
    {
        if(pLandBits != null)
        {
            for (int i = 0; i < pLandBits.Length; i++ )
            {
                // DestroyImmediate is used because this runs in the editor, where Destroy is not
                // allowed.
                if (pLandBits[i] != null)
                    DestroyImmediate(pLandBits[i]);
            }
        }
    }

    void OnDrawGizmosSelected()
    {
        if(Build)
            BuildIt();
        Build = false;
    }
}
