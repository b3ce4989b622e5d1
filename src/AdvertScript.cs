/*
 * Initializes Unity Ads when the object starts, then checks once per frame in a coroutine and
 * shows one ad as soon as it is ready.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.Advertisements;

public class AdvertScript : MonoBehaviour
{
    void Start()
    {
        Debug.Log("init started adverts");
        Advertisement.Initialize ("YOUR_GAME_ID", true);
        StartCoroutine(ShowAdWhenReady());
    }

    IEnumerator ShowAdWhenReady()
    {
        while (!Advertisement.isReady())
            yield return null;

        Advertisement.Show();
    }
}
