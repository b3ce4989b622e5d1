/*
 * Fills the space around the player with spinning flakes that face the camera and fade with
 * distance. SetUp spawns pHowMany flakes and stores each one's material, colour and spin. Update
 * makes them drift, moves far ones back to the edge of a sphere around the player and sets their
 * alpha.
 */
using System;
using UnityEngine;

public class SnowFlakeScript : MonoBehaviour
{
    public float pMaxDist;
    public int pSpin;
    public GameObject pPrefab;
    public int pHowMany;
    private int pTimer;
    private Vector3 pMom;
    private GameObject[] pFlakes;
    private float[] pRots;
    private Color[] pColours;
    private Material[] pMats;
    private float pBlend;

    private void Start()
    {
        SetUp();
    }

    private void SetUp()
    {
        pFlakes = new GameObject[pHowMany];
        pRots = new float[pHowMany];
        pColours = new Color[pHowMany];
        pMats = new Material[pHowMany];
        for (int i = 0; i < pHowMany; i++)
        {
            // Flakes start spread through a cube of half-width pMaxDist around the world origin,
            // not around the player.
            var vPos = new Vector3(UnityEngine.Random.Range(-pMaxDist, pMaxDist), UnityEngine.Random.Range(-pMaxDist, pMaxDist), UnityEngine.Random.Range(-pMaxDist, pMaxDist));
            var vGot = (GameObject)Instantiate(pPrefab, vPos, Quaternion.identity);
            vGot.transform.position = vPos;
            vGot.transform.localScale = new Vector3(500f, 500f, 500f);
            vGot.transform.parent = transform;
            if (pSpin > 0)
            {
                pRots[i] = UnityEngine.Random.Range(0f,360f);
            }
            pFlakes[i] = vGot;
            // Each flake keeps its own material so its alpha can change separately.
            pMats[i] = vGot.GetComponent<MeshRenderer>().material;
            pColours[i] = pMats[i].GetColor("_Color");
        }
    }

    private void Update()
    {
        var vFrame = Time.deltaTime;
        if (GoodyScript.gCam != null)
        {            
            var cRot = GoodyScript.gCam.transform.rotation;
            var vPos = GoodyScript.gPos;
            for (int i = 0; i < pFlakes.Length; i ++)
            {
                var vBit = pFlakes[i];
                var vTrans = vBit.transform;
            
                pRots[i] += vFrame * pSpin;

                var fPos = vTrans.position;

                var vDist = vPos - fPos;
                // A flake farther than pMaxDist moves to a random point on the sphere of that
                // radius around the player.
                if (vDist.magnitude > pMaxDist)
                {
                    var newVec = new Vector3(UnityEngine.Random.Range(-10f, 10f), UnityEngine.Random.Range(-10f, 10f), UnityEngine.Random.Range(-10f, 10f));
                    newVec.Normalize();
                    newVec *= pMaxDist;
                    fPos = vPos + newVec;
                }
                // Uses the distance measured before any move, so a moved flake is invisible this
                // frame; distance 0 gives 0.5 and half of pMaxDist gives 0.25.
                pBlend = (1f - vDist.magnitude / pMaxDist) * 0.5f;
                if (pBlend < 0f)
                {
                    pBlend = 0f;
                }
                // Flakes drift down 3 units per second and 0.4 along x and z.
                fPos += vFrame * new Vector3(0.4f, -3f, 0.4f);
                vTrans.rotation = cRot;
                vTrans.Rotate(0f, 0f, pRots[i]);
                vTrans.position = fPos;

                pColours[i].a = pBlend;
                pMats[i].SetColor("_Color", pColours[i]);
            }
        }
    }
}
