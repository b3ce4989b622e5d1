/*
 * Holds an inspector flag, pReplace; its Start, Update and gizmo methods have empty bodies.
 */
using UnityEngine;

public class PrefabReplacer : MonoBehaviour
{
    public bool pReplace;
    private Vector3 pPos;
    private bool pActive;

    private void Start()
    {
    }

    private void Update()
    {
    }

    private void OnDrawGizmosSelected()
    {
    }
}
