using UnityEngine;

/// <summary>
/// One segment of the land. BuildLandScript sets the fields and calls CalculateAndBuild, which
/// turns the heightmap's pixels in pPixRect into this segment's mesh and collider.
/// </summary>
public class LandScript : MonoBehaviour 
{
    public float          pHeight;
    public float          pWidth;
    public float          pLength;
    public Texture2D      pLandTexture;
    public Material       pGroundMaterial;
    public Material       pAndroidMaterial;
    public Vector2        pSegRef;
    public Rect           pPixRect;

    /// <summary>
    /// Each pixel is a vertex. The last row and column take the next segment's first pixels, so
    /// neighbouring segments meet without a gap; at the far edge the last pixel is used again.
    /// </summary>
    public void CalculateAndBuild()
    {
        int tW = (int)pPixRect.width;
        int tH = (int)pPixRect.height;
        int tX = (int)pPixRect.x;
        int tY = (int)pPixRect.y;

        Vector3[] tVerts = new Vector3[(tW + 1) * (tH + 1)];
        Vector2[] tUvs = new Vector2[tVerts.Length];
        int[] tTris = new int[tW * tH * 6];

        BuildLandScript tBuilder = transform.parent.GetComponent("BuildLandScript") as BuildLandScript;

        int n = 0;
        for (int y = 0; y <= tH; y++)
        {
            for (int x = 0; x <= tW; x++)
            {
                int px = Mathf.Min(tX + x, pLandTexture.width - 1);
                int py = Mathf.Min(tY + y, pLandTexture.height - 1);
                float tGrey = pLandTexture.GetPixel(px, py).grayscale;

                tVerts[n] = new Vector3(x * pWidth / tW, tGrey * pHeight, y * pLength / tH);

                // Spread UVs run over the whole land: this segment covers one gUVRatio-sized
                // square, pSegRef squares from the corner.
                if (tBuilder.pSpreadUvs)
                {
                    tUvs[n] = new Vector2((pSegRef.x + (float)x / tW) * BuildLandScript.gUVRatio.x,
                                          (pSegRef.y + (float)y / tH) * BuildLandScript.gUVRatio.y);
                }
                else
                {
                    tUvs[n] = new Vector2((float)x / tW, (float)y / tH);
                }
                n++;
            }
        }

        // Two triangles per square of pixels, wound clockwise seen from above so they face up.
        n = 0;
        for (int y = 0; y < tH; y++)
        {
            for (int x = 0; x < tW; x++)
            {
                int v = y * (tW + 1) + x;
                tTris[n++] = v;
                tTris[n++] = v + tW + 1;
                tTris[n++] = v + 1;
                tTris[n++] = v + 1;
                tTris[n++] = v + tW + 1;
                tTris[n++] = v + tW + 2;
            }
        }

        Mesh tMesh = new Mesh();
        tMesh.vertices = tVerts;
        tMesh.uv = tUvs;
        tMesh.triangles = tTris;
        tMesh.RecalculateNormals();
        tMesh.RecalculateBounds();

        MeshFilter tFilter = GetComponent("MeshFilter") as MeshFilter;
        tFilter.mesh = tMesh;
        MeshCollider tCollider = GetComponent("MeshCollider") as MeshCollider;
        tCollider.sharedMesh = tMesh;

        if (Application.platform == RuntimePlatform.Android)
        {
            renderer.material = pAndroidMaterial;
        }
        else
        {
            renderer.material = pGroundMaterial;
        }
    }
}
