/*
 * Wraps positions on a tiled maze so they stay near GoodyScript.gPos or near a given point. Init
 * copies the maze reach and width from GameScript once. RepeatPos and GetOffsetPos then shift x
 * and z by one maze width wherever the offset on that axis passes gMaxDist.
 */
using UnityEngine;

public class TilerScript : MonoBehaviour
{
	protected static float		gMaxDist		= 0;
	protected static float		gMazWid			= 0;
	protected static float		gUnit			= 0;
	

	protected void Init ()
	{
		if ( gMazWid == 0 )
		{
			GameScript.CalcMaze();
			
			gMaxDist		= GameScript.gMaxDist;
			gMazWid			= GameScript.gMazWid;
		}
	}
	
	static Vector3		pDelta;
	
	public static Vector3 RepeatPos( Vector3 nPos )
	{
		pDelta = nPos - GoodyScript.gPos;
		
		// The early exit uses full 3D distance, y included. Example: with gMaxDist 50 and gMazWid
		// 100, an x offset of 60 moves x down by 100, leaving an offset of -40.
		if ( pDelta.sqrMagnitude < gMaxDist * gMaxDist )
		{
			return nPos;
		}
		
		if ( pDelta.x > gMaxDist )
		{
			nPos.x -= gMazWid;	
		}
		else if ( pDelta.x < -gMaxDist )
		{
			nPos.x += gMazWid;	
		}
		
		if ( pDelta.z > gMaxDist )
		{	
			nPos.z -= gMazWid;	
		}
		else if ( pDelta.z < -gMaxDist )
		{	
			nPos.z += gMazWid;	
		}
		
		return nPos;
	}
	
	public static Vector3 GetOffsetPos( Vector3 nPos, Vector3 nClosePos )
	{
		pDelta = nPos - nClosePos;
		
		if ( pDelta.x > gMaxDist )
		{
			nPos.x -= gMazWid;	
		}
		else if ( pDelta.x < -gMaxDist )
		{
			nPos.x += gMazWid;	
		}
		
		if ( pDelta.z > gMaxDist )
		{	
			nPos.z -= gMazWid;	
		}
		else if ( pDelta.z < -gMaxDist )
		{	
			nPos.z += gMazWid;	
		}
		
		return nPos;
	}
}
