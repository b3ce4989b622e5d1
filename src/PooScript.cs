/*
 * Drops falling droppings, turns them into splats when they land, and keeps the local player's own
 * droppings in gGoodPoos so they can hit folk. NewPoo instantiates a poo from a network record,
 * and HeaveHo stores its id and landing height. Update drops the poo each frame until it passes
 * pLow, then Die places a splat there and removes the poo.
 */
using System;
using System.Collections;
using UnityEngine;

public class PooScript : TilerScript
{
    public static ArrayList gGoodPoos;
    public Vector3 pos;
    private int pID;
    private Quaternion pRot;
    private Vector3 pMom = new Vector3(0f, -10f, 0f);
    /// <summary>
    /// Height at which a falling poo lands.
    /// </summary>
    private float pLow = -2000f;
    public GameObject gSplatPrefab;
    public static GameObject gPooPrefab;

    public static void Reset()
    {
        gGoodPoos = new ArrayList();
        gPooPrefab = Resources.Load("Prefabs/pooPrefab") as GameObject;
    }

    public static PooScript NewPoo(Hashtable nData)
    {
        var id = (int)nData["id"];
        var pos = MUSScript.FloatToVec((float[])nData["pos"]);
        var rot = MUSScript.FloatToVec((float[])nData["rot"]);
        var low = MUSScript.StringToFloat(string.Empty + nData["low"]);
        // A rotation with NaN parts is reported with the poo id and replaced by zero.
        if (float.IsNaN(rot.x) || float.IsNaN(rot.y) || float.IsNaN(rot.z))
        {
            MUSScript.SubmitHack((int)nData["id"]);
            rot = new Vector3 (0,0,0);
        }
        var vGot = (GameObject)Instantiate(gPooPrefab, pos, Quaternion.Euler(rot));
        var pooScript = (PooScript)vGot.GetComponent("PooScript");
        pooScript.HeaveHo(id, low);
        return pooScript;
    }

    public static bool TestGoodPoo(Vector3 nWhere, float nDist)
    {
        if (gGoodPoos == null)
        {
            return false;
        }
        var b = nDist * nDist;
        for (var i = 0; i < gGoodPoos.Count; i++)
        {
            var nMom = (PooScript)gGoodPoos[i];
            var vec = nWhere - nMom.pos;
            // Only the first poo in range is used up, so one test removes at most one poo.
            if (vec.sqrMagnitude < b)
            {
                nMom.Die();
                return true;
            }
        }
        return false;
    }

    public void HeaveHo(int nID, float nLow)
    {
        this.pID = nID;
        pLow = nLow;
        pRot = transform.rotation;
        pos = transform.position;
        // Only droppings with the local player's id can hit folk.
        if (GameScript.gID == pID)
        {
            gGoodPoos.Add(this);
        }
    }

    private void Update()
    {
        var vFrame = Time.deltaTime;
        pos = RepeatPos(pos);
        if (pos.y > pLow)
        {
            transform.localScale = new Vector3(0.05f, 0.05f, 0.05f);
            // Speed drops by 1 and is then damped by 0.99 each frame: from -10 it goes to -10.89,
            // then -11.77, and it approaches -99 units per second.
            pMom.y--;
            pMom.y *= 0.99f;
            pos = pos + (pMom * vFrame);
            // The poo falls with zero rotation; Die restores the stored rotation on landing.
            transform.rotation = Quaternion.Euler(new Vector3(0f, 0f, 0f));
        }
        else
        {
            Die();
        }
        transform.position = pos;
    }

    public void Die()
    {
        // The splat sits at the landing height, moved 0.1 along z.
        pos.y = pLow;
        pos.z += 0.1f;
        transform.rotation = pRot;
        transform.position = pos;
        Instantiate(gSplatPrefab, transform.position, transform.rotation);
        Destroy(gameObject);
        HidePoo();
    }

    private void HidePoo()
    {
        var num = gGoodPoos.IndexOf(this);
        if (num != -1)
        {
            gGoodPoos.RemoveAt(num);
        }
    }
}
