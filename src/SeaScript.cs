/*
 * Makes the water surface bob and handles the player entering the water. The surface moves around
 * its start height by the sine of a timer advanced at pWaveSpeed, scaled by pWaveMagnitude. Only
 * Seagull and Swan players can swim; players of other species are hurt when they enter.
 */
using System.Collections;
using UnityEngine;

public class SeaScript : TilerScript
{
    public float pWaveMagnitude;
    public float pWaveSpeed;
    private float pTimer;
    private float pStartY;
    private Vector3 pPos;
    public static bool gCanSwim;
    private GameObject pSplash;

    private void Start()
    {
        pPos = transform.position;
        pStartY = pPos.y;
        gCanSwim = false;
        pSplash = (GameObject)Resources.Load("Prefabs/SplashPrefab");
        var array = new string[]
        {
            "Seagull",
            "Swan"
        };
        for (var i = 0; i < array.Length; i++)
        {
            var a = array[i];
            if (GameScript.gMySpecies == a)
            {
                gCanSwim = true;
            }
        }
    }

    private void Update()
    {
        var vFrame = Time.deltaTime;
        pTimer += vFrame * pWaveSpeed;
        var num = Mathf.Sin(pTimer) * pWaveMagnitude;
        pPos = RepeatPos(pPos);
        pPos.y = pStartY + num;
        if (GoodyScript.gThis != null)
        {
            // The player counts as wet when below a point 0.1 above the surface.
            var num2 = pPos.y + 0.1f;
            var flag = GoodyScript.gPos.y < num2;
            if (flag)
            {
                var gPos = GoodyScript.gPos;
                // Lifts the player by half the gap per second: a 0.2 gap with a 0.02 frame rises
                // 0.002.
                gPos.y += (num2 - gPos.y) * vFrame / 2f;
                GoodyScript.gPos = gPos;
                // gWet still holds the previous frame's value, so the splash and the harm happen
                // once per entry.
                if (!GoodyScript.gWet)
                {
                    Instantiate(pSplash, gPos, Quaternion.identity);
                    if (!gCanSwim)
                    {
                        GoodyScript.Hurt("(a " + GameScript.gMySpecies + ") can't swim");
                        if (GameScript.gMultiPlayer)
                        {
                            var data = new Hashtable
                            {
                                {"accident", "cantswim"}
                            };
                            MUSScript.SubmitOuch(data);
                        }
                    }
                }
            }
            GoodyScript.gWet = flag;
        }
        transform.position = pPos;
    }
}
