/*
 * Fades a splat's material alpha linearly from 1 to 0 over pLifeTime seconds, wrapping its
 * position each frame, then destroys it.
 */
using UnityEngine;

public class splatScript : TilerScript {
	public float pLifeTime;
	float pMaxTime;
	public MeshRenderer pMeshRenderer;

	void Start () {
		pMaxTime = pLifeTime;
	}

	void Update () {
		transform.position = TilerScript.RepeatPos (transform.position);
		float vFrame = Time.deltaTime;
		pLifeTime -= vFrame;
		if (pLifeTime < 0) Destroy(gameObject);
		else {
			Color q = pMeshRenderer.material.GetColor("_Color");
			// E.g. lifetime 2 with 0.5 left gives alpha 0.25.
			Color a = new Color(q.r, q.g, q.b, pLifeTime/pMaxTime);
			pMeshRenderer.material.SetColor("_Color", a);
		}
	}
}
