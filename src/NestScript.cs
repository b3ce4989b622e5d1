/*
 * Keeps each nest's twig count, shows it as nest pieces and syncs it between players. NewNest
 * builds a nest from a network record and adds it to the shared gNests list, which Reset must
 * create first. FindNest and WheresMyNest search that list. The local player adds twigs in Update,
 * and the owner's client loses one twig per timer period in NestTimer. PrepareSubmit sends each
 * change, and NewData applies changes made by other players. Die removes eggs, chicks and
 * fledglings keyed by the nest id, then Hide drops the nest from the list and destroys it.
 */
using System;
using System.Collections;
using UnityEngine;

public class NestScript : CompassScript
{
    public AudioSource gMyAudioSource;
    public GameObject[] gNestBits;

    public string pSpecies;
    /// <summary>
    /// Twig count: 4 or more means the nest is complete, and falling to -1 loses the nest.
    /// </summary>
    private int pState;
    /// <summary>
    /// Seconds between twig losses on the owner's client, counted down with Time.deltaTime.
    /// </summary>
    private static int gTwigLife = 120;
    private int pID;
    private float pWait;
    /// <summary>
    /// True when the nest id equals the local player id, so only that client decays the nest.
    /// </summary>
    private bool pIsMine;

    public static ArrayList gNests;
    private static GameObject gNestPrefab;

    public int getID()
    {
        return pID;
    }

    public bool IsReady()
    {
        return pState >= 4;
    }

    /// <summary>
    /// Plays the twig sound even when vNum is 0, then turns piece a on when the count is at least
    /// a; piece 0 is never switched. Example: a count of 2 with six pieces leaves pieces 1 and 2 on
    /// and pieces 3 to 5 off.
    /// </summary>
    public void UpdateTwigs(int vNum)
    {
        gMyAudioSource.Play();

        pState += vNum;

        for (var a = 1; a < gNestBits.Length; a++)
        {
            if (pState >= a)
            {
                gNestBits[a].SetActive(true);
            }
            else
            {
                gNestBits[a].SetActive(false);
            }
        }
    }

    public void NewData(Hashtable nData)
    {
        var birdid = (int)nData["birdid"];
        var vBird = MUBirdScript.Find(birdid);

        // The received count replaces the local one rather than adding to it.
        pState = (int)nData["state"];

        // Redraws the pieces for the received count.
        UpdateTwigs(0);

        switch ((string)nData["action"])
        {
            case "uptwig":
                vBird.StartPecking(0.5f);
                if (pIsMine)
                {
                    GoodyScript.Feedback(vBird.pName + " helped your nest");
                }
                break;
            case "downtwig":
                UpdateTwigs(0);
                break;
            case "lost":
                GoodyScript.Feedback(vBird.pName + " has lost their nest");
                Die();
                break;
        }
    }

    /// <summary>
    /// Sends only in multiplayer; a "newnest" record also carries position, rotation and species,
    /// the fields NewNest reads.
    /// </summary>
    public void PrepareSubmit(string nAction)
    {
        var euler = transform.rotation.eulerAngles;

        if (GameScript.gMultiPlayer)
        {
            var data = new Hashtable
            {
                {"action", nAction},
                {"nestid", pID},
                {"state", pState},
            };

            if (nAction == "newnest")
            {
                data.Add("pos", MUSScript.VecToFloat(transform.position));
                data.Add("rot", MUSScript.VecToFloat(euler));
                data.Add("species", pSpecies);
            }

            MUSScript.SubmitNest(data);
        }
    }

    public void Die()
    {
        // Dependents are looked up by the nest id, which is also the owner's player id.
        FledglingScript.Kill(pID);
        EggScript.Kill(pID);
        ChickScript.Kill(pID);

        if (pIsMine)
        {
            GoodyScript.Feedback("Your nest is broken!");
        }

        Hide();
    }

    /// <summary>
    /// Example: a complete nest at 4 that gets no new twigs falls to -1 after five periods (600
    /// seconds) and is reported as lost.
    /// </summary>
    private void NestTimer(float nFrame)
    {
        if (pIsMine)
        {
            pWait -= nFrame;
            if (pWait < 0f)
            {
                // The wait is refilled before the twig goes, so the decay keeps a steady period.
                pWait = gTwigLife;
                UpdateTwigs(-1);
                if (pState == -1)
                {
                    PrepareSubmit("lost");
                    Die();
                }
                else
                {
                    PrepareSubmit("downtwig");
                }
            }
        }
    }

    private void Update()
    {
        float vFrame = Time.deltaTime;

        NestTimer(vFrame);

        // A player carrying a twig within 0.4 units of any player's nest spends the twig here.
        if (GoodyScript.IsCloser(pPos, .4f) && GoodyScript.gHaveTwig)
        {
            GoodyScript.gHaveTwig = false;

            UpdateTwigs(1);
            PrepareSubmit("uptwig");

            GoodyScript.gPeck = .5f;

            // The message depends on the count after the twig is added: above 4 strengthens the
            // nest, exactly 4 completes it.
            if (pIsMine)
            {
                if (pState > 4)
                {
                    GoodyScript.Feedback("Nest Strengthened!");
                }
                else if (pState == 4)
                {
                    GoodyScript.Feedback("Nest complete!");
                }
                else
                {
                    GoodyScript.Feedback("Twigs added!");
                }
            }
            else
            {
                GoodyScript.Feedback("How kind!");
            }
        }
    }

    private void Hide()
    {
        var num = gNests.IndexOf(this);
        if (num != -1)
        {
            gNests.RemoveAt(num);
        }
        Destroy(gameObject);
    }

    public static void Reset()
    {
        gNests = new ArrayList();
        gNestPrefab = (GameObject)Resources.Load("Prefabs/nestPrefab");
    }

    /// <summary>
    /// Reset must have run so the prefab and list exist; the record must hold nestid, species, pos
    /// and rot.
    /// </summary>
    public static NestScript NewNest(Hashtable nData)
    {
        var nestid = (int)nData["nestid"];
        var species = (string)nData["species"];
        var pos = MUSScript.FloatToVec((float[])nData["pos"]);
        var rot = MUSScript.FloatToVec((float[])nData["rot"]);

        var vGot = Instantiate(gNestPrefab, pos, Quaternion.Euler(rot)) as GameObject;
        var num = GameScript.GetSpeciesNum(species);
        // An unknown species leaves the prefab's own scale.
        if (num > -1)
        {
            vGot.transform.localScale = new Vector3(1f, 1f, 1f) * GameScript.gNestSizes[num];
        }
        var nestScript = (NestScript)vGot.GetComponent("NestScript");
        nestScript.pID = nestid;
        // The compass arrow shows only for the local player's own nest.
        nestScript.pArrowOn = nestScript.pIsMine = nestid == GameScript.gID;
        nestScript.pSpecies = species;
        nestScript.pPos = pos;
        nestScript.pState = 0;
        nestScript.UpdateTwigs(0);
        // Starts the decay timer at a full period.
        nestScript.pWait = gTwigLife;

        gNests.Add(nestScript);

        return nestScript;
    }

    public static NestScript FindNest(int nID)
    {
        for (var i = 0; i < gNests.Count; i++)
        {
            var nMom = (NestScript)gNests[i];
            if (nMom.getID() == nID)
            {
                return nMom;
            }
        }
        return null;
    }

    /// <summary>
    /// Returns the zero vector when no nest has the id, which looks the same as a nest at the
    /// origin.
    /// </summary>
    public static Vector3 WheresMyNest(int nID)
    {
        for (var i = 0; i < gNests.Count; i++)
        {
            var nMom = (NestScript)gNests[i];
            if (nMom.getID() == nID)
            {
                return nMom.transform.position;
            }
        }
        return new Vector3(0f, 0f, 0f);
    }
}
