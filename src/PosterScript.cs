/*
 * Makes the object face the camera: copies the camera's rotation, then turns 90 degrees on x and
 * 180 on y.
 */
using UnityEngine;

public class PosterScript : MonoBehaviour
{
    private GameObject pCam;

    private void Update()
    {
        if (GoodyScript.gCam != null)
        {
            transform.rotation = GoodyScript.gCam.transform.rotation;
            transform.Rotate(90f, 180f, 0f);
        }
    }
}
