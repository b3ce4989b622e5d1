/*
 * Keeps the object on the player, in LateUpdate so it runs after movement.
 */
using UnityEngine;

public class SkyScript : MonoBehaviour
{
    private void LateUpdate()
    {
        if (GoodyScript.gThis != null)
        {
            transform.position = GoodyScript.gThis.transform.position;
        }
    }
}
