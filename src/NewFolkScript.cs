/*
 * Moves townsfolk between waypoints, stuns them when the local player's droppings or eggs hit
 * them, and hurts the player on contact. The client whose player id equals the folk id owns the
 * folk. That client picks targets in ChangeDir, counts down stuns, relocates the folk after a stun
 * and sends its state through PrepareSubmit. Other clients copy that state in NewData. Each frame
 * Update either walks or swoons depending on pConc, and walk ends in AmIHit. Reset must load the
 * prefabs and create gFolks before NewFolk instantiates and registers a folk.
 */
using System;
using System.Collections;
using UnityEngine;

public class NewFolkScript : TilerScript
{
    /// <summary>
    /// Speed factor; each step moves pDirn * pMom * frame / 4.
    /// </summary>
    private float pMom = 10f;
    public float pCollisionRadius;
    [HideInInspector]
    public int pID;
    public static ArrayList gFolks;
    private bool pIsMine;
    public static GameObject gTraffPrefab;
    public static GameObject gSuitPrefab;
    public static GameObject gHuntPrefab;
    public static GameObject gTouristPrefab;
    private AudioSource pAudio;
    /// <summary>
    /// Stun time left; zero means walking and anything above zero means swooning.
    /// </summary>
    private float pConc;
    private float pFrame;
    private Vector3 pDirn;
    private Vector3 pPos;
    private Vector3 pOffset;
    private string pType;
    private Animation pAnim;
    private Transform pTrans;
    private Transform pMod;
    private Vector3 pTarPos;
    private Vector3 gFloorPos;

    /// <summary>
    /// Overwrites position, target and speed with the owner's values, and clearing pConc ends a
    /// stun on this client.
    /// </summary>
    public void NewData(Hashtable nData)
    {
        pPos = MUSScript.FloatToVec((float[])nData["pos"]);
        pTarPos = MUSScript.FloatToVec((float[])nData["tar"]);
        pMom = (int)nData["mom"];
        pConc = 0f;
    }

    private void Start()
    {
        // Folk stand half a unit above the ground point tracked in pPos.
        pOffset = new Vector3(0f, 0.5f, 0f);
        pTrans = transform;
        pMod = pTrans.FindChild("Model");
        pTrans.localScale = new Vector3(0.5f, 0.5f, 0.5f);
        pConc = 0f;
        pAnim = pMod.gameObject.GetComponent<Animation>();
        pAnim["stunned"].speed = 0.5f;
        pAudio = gameObject.GetComponent<AudioSource>();
    }

    private void Update()
    {
        // Movement and the stun countdown use the player's frame time, not Time.deltaTime.
        pFrame = GoodyScript.gFrame;
        if (pConc == 0f)
        {
            walk();
        }
        else
        {
            Swoon();
        }
        // On other clients a folk dies as soon as its owner's bird can no longer be found.
        if (!pIsMine)
        {
            var num = MUBirdScript.Find(pID);
            if (num == null)
            {
                Die();
            }
        }
    }

    private void walk()
    {
        pAnim.CrossFade("walking");
        pPos = RepeatPos(pPos);
        pTarPos = GetOffsetPos(pTarPos, pPos);
        var vec = pTarPos - pPos;
        vec.y = 0f;
        pDirn = vec.normalized;
        // Example: a speed of 8 and a frame of 0.02 move the folk 0.04 units.
        var vBit = pDirn * pMom * pFrame / 4f;
        pPos += vBit;
        // Casts down from one unit above to keep the feet on the ground; a hit on a collider named
        // "Ice" keeps the old height.
        var hitInfo = GameScript.MyRaycastNoTrees(pPos + new Vector3(0f, 1f, 0f), new Vector3(0f, -1f, 0f));
        if (hitInfo.collider != null && hitInfo.collider.name != "Ice")
        {
            pPos.y = hitInfo.point.y;
        }
        pTrans.position = pPos + pOffset;
        pTrans.LookAt(pPos + pDirn + pOffset, new Vector3(0f, 1f, 0f));
        if (pIsMine)
        {
            vec.y = 0f;
            // The target counts as reached once the remaining horizontal distance is shorter than
            // one step.
            if (vec.sqrMagnitude < vBit.sqrMagnitude)
            {
                ChangeDir();
            }
        }
        AmIHit();
    }

    private void AmIHit()
    {
        var str = "random thing";
        if (pType == "Hunt")
        {
            str = "hunter";
        }
        else if (pType == "Suit")
        {
            str = "suit";
        }
        else if (pType == "Tourist")
        {
            str = "tourist";
        }
        else if (pType == "Traf")
        {
            str = "traffic warden";
        }
        // Contact hurts the player on every walking frame the player stays within
        // pCollisionRadius.
        if (GoodyScript.IsCloser(pPos, pCollisionRadius))
        {
            GoodyScript.Hurt("got caught by a " + str);
            if (GameScript.gMultiPlayer)
            {
                var data = new Hashtable
                {
                    {"accident", str}
                };
                MUSScript.SubmitOuch(data);
            }
        }
        // A poo hit is checked first, so one frame scores at most one hit; the test also removes
        // the poo that struck.
        if (PooScript.TestGoodPoo(pPos, pCollisionRadius))
        {
            Splat("poo", str);
        }
        else if (EggScript.TestEggs(pPos, pCollisionRadius))
        {
            Splat("egg", str);
        }
    }

    /// <summary>
    /// Eggs score 40 and poo 20; the hit is broadcast before the local stun starts.
    /// </summary>
    private void Splat(string nWhat, string nType)
    {
        if (nWhat == "egg")
        {
            GameScript.UpdateScore(40);
            GoodyScript.Feedback("Egged with Style!");
        }
        else
        {
            GameScript.UpdateScore(20);
            GoodyScript.Feedback("Good shot!");
        }
        if (GameScript.gMultiPlayer)
        {
            var data = new Hashtable
            {
                {"type", nType},
                {"folkid", pID},
                {"hitby", nWhat}
            };
            MUSScript.SubmitFolkHurt(data);
        }
        Hurt();
    }

    /// <summary>
    /// Snaps to the reached target on x and z, picks a random move from the nearest waypoint, and
    /// sends the new leg.
    /// </summary>
    private void ChangeDir()
    {
        pPos.x = pTarPos.x;
        pPos.z = pTarPos.z;
        var closest = WayPoint.GetClosest(pPos, null);
        pTarPos = WayPoint.ReturnRandomMove(closest).pPos;
        pTrans.position = pPos;
        var vBit = pTarPos - pPos;
        vBit.y = 0f;
        pDirn = Vector3.Normalize(vBit);
        // This is the integer overload, so the new speed is 4 to 9.
        pMom = UnityEngine.Random.Range(4, 10);
        PrepareSubmit();
    }

    private void Swoon()
    {
        pAnim.CrossFade("stunned");
        // Only the owner counts down; other clients stay stunned until NewData clears pConc.
        if (pIsMine)
        {
            pConc -= pFrame;
            if (pConc <= 0f)
            {
                pConc = 0f;
                // After a stun the owner moves the folk to a fresh waypoint instead of letting it
                // walk on.
                ReLocate();
            }
        }
    }

    private void PrepareSubmit()
    {
        if (GameScript.gMultiPlayer)
        {
            var data = new Hashtable
            {
                {"pos", MUSScript.VecToFloat(pPos)},
                {"tar", MUSScript.VecToFloat(pTarPos)},
                {"mom", (int)pMom},
                {"folkid", pID},
                {"type", pType}
            };
            MUSScript.SubmitFolk(data);
        }
    }

    /// <summary>
    /// Only unregisters the folk; Die also destroys the object.
    /// </summary>
    private void Hide()
    {
        var num = gFolks.IndexOf(this, 0);
        if (num != -1)
        {
            gFolks.RemoveAt(num);
        }
    }

    public static void Reset()
    {
        gFolks = new ArrayList();
        gSuitPrefab = Resources.Load("Prefabs/Folk/SuitPrefab") as GameObject;
        gHuntPrefab = Resources.Load("Prefabs/Folk/HuntPrefab") as GameObject;
        gTraffPrefab = Resources.Load("Prefabs/Folk/TrafPrefab") as GameObject;
        gTouristPrefab = Resources.Load("Prefabs/Folk/TouristPrefab") as GameObject;
    }

    public static NewFolkScript NewFolk(Hashtable nData)
    {
        var type = (string)nData["type"];
        var vec = MUSScript.FloatToVec((float[])nData["pos"]);
        var vec2 = MUSScript.FloatToVec((float[])nData["tar"]);
        var num = (int)nData["mom"];
        GameObject vGot = null;
        // Any type other than Suit, Hunt or Tourist gets the traffic warden prefab.
        if (type == "Suit")
        {
            vGot = (GameObject)Instantiate(gSuitPrefab, vec, Quaternion.identity);
        }
        else if (type == "Hunt")
        {
            vGot = (GameObject)Instantiate(gHuntPrefab, vec, Quaternion.identity);
        }
        else if (type == "Tourist")
        {
            vGot = (GameObject)Instantiate(gTouristPrefab, vec, Quaternion.identity);
        }
        else
        {
            vGot = (GameObject)Instantiate(gTraffPrefab, vec, Quaternion.identity);
        }
        var component = (NewFolkScript)vGot.GetComponent("NewFolkScript");
        // Set here because Start has not run yet when ReLocate below needs the transform.
        component.pTrans = vGot.transform;
        component.pID = (int)nData["folkid"];
        component.pType = type;
        component.pIsMine = component.pID == GameScript.gID;
        // The owner ignores the received position, target and speed and places the folk itself.
        if (component.pIsMine)
        {
            component.ReLocate();
        }
        else
        {
            component.pPos = vec;
            component.pTarPos = vec2;
            component.pMom = num;
        }
        gFolks.Add(component);
        return component;
    }

    public static NewFolkScript Find(int nID)
    {
        if (gFolks != null)
        {
            for (var i = 0; i < gFolks.Count; i++)
            {
                var nMom = (NewFolkScript)gFolks[i];
                // Skips entries whose objects have been destroyed.
                if (nMom != null && nMom.pID == nID)
                {
                    return nMom;
                }
            }
        }
        return null;
    }

    public void Hurt()
    {
        // A hit during a stun neither restarts the stun nor replays the sound.
        if (pConc == 0f)
        {
            pAudio.Play();
            // Four units of frame time, counted down in Swoon.
            pConc = 4f;
        }
    }

    public void ReLocate()
    {
        // When called from NewFolk, pOffset is still zero because Start has not run yet.
        pTarPos = WayPoint.TryAnything().pPos + pOffset;
        pConc = 0f;
        // Starts one unit above the ground under the chosen waypoint, plus the offset; ChangeDir
        // then snaps x and z onto the target and picks the next leg.
        pPos = GameScript.MyRaycastNoTrees(pTarPos, new Vector3(0f, -1f, 0f)).point + new Vector3(0f, 1f, 0f);
        pPos += pOffset;
        pTrans.position = pPos;
        ChangeDir();
        PrepareSubmit();
    }

    public void Die()
    {
        Hide();
        Destroy(gameObject);
    }
}
