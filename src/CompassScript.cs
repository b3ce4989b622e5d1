/*
 * Draws a small arrow near the top-left of the screen that points from the player toward this
 * object and fades with distance. GetTexture must load the shared arrow texture before OnGUI
 * draws.
 */
using UnityEngine;

public class CompassScript : TilerScript 
{
	public Color pArrowColour;
	private static Texture gCompassTex;
	protected Vector3 pPos;
	protected Vector3 pOldPos;
	protected Vector3 pDelta;
	protected Vector2 pPoint;
	protected float pAngle;
	protected float pBlend;
	protected float pGrHeight;
	protected bool pArrowOn = true;

	void Start () 
	{
		useGUILayout = false;
	}
	
	void LateUpdate () 
	{
		pPos = RepeatPos(pPos);
		if(pOldPos!=pPos)
		{
			transform.position=pOldPos=pPos;
		} 
		
		if(GoodyScript.gCam!=null)
		{
		pDelta = (pPos - GoodyScript.gPos);
		pPoint = new Vector2(Screen.width * 0.1f, Screen.height * 0.1f);
		pAngle = Mathf.Atan2(pDelta.x, pDelta.z) * Mathf.Rad2Deg;

		// Subtracting the camera yaw makes the angle relative to the screen. Alpha runs from 0.7
		// at the player to 0.1 at gMaxDist, so half that distance gives 0.4.
		pAngle -= GoodyScript.gCamRot.y;
		pGrHeight = pPoint.y*0.8f;
		pBlend = 1f - (pDelta.magnitude/GameScript.gMaxDist);
		pArrowColour.a = pBlend*0.6f + 0.1f;
		}
	}
	
	void OnGUI()
	{
		if(pArrowOn)
		{
			GUI.color=pArrowColour;
			GUIUtility.RotateAroundPivot(pAngle, pPoint);
			GUI.DrawTexture(new Rect(pPoint.x - 4, pPoint.y-pGrHeight, 8, 8), 
			gCompassTex, ScaleMode.ScaleToFit, true, 0f);
		}
	}
	
	public static void GetTexture()
	{
		gCompassTex=Resources.Load("Textures/TreatArrow") as Texture;
	}
}
