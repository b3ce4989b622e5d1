/*
 * When it starts, spawns five copies of pDrip at the splash position, each parented to the splash.
 */
using UnityEngine;

public class SplashWaterScript : MonoBehaviour
{
    public GameObject pDrip;

    private void Start()
    {
        var position = transform.position;
        for (var i = 0; i < 5; i++)
        {
            var vGot = (GameObject)Instantiate(pDrip, position, Quaternion.identity);
            vGot.transform.parent = transform;
        }
    }
}
