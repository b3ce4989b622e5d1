/*
 * Draws the pCover texture over the whole screen on every GUI pass.
 */
using UnityEngine;

public class SplashScript : MonoBehaviour
{
    public Texture pCover;

    private void OnGUI()
    {
        GUI.DrawTexture(new Rect(0f, 0f, Screen.width, Screen.height), pCover);
    }
}
