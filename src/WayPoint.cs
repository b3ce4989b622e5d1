/*
 * Builds and queries a graph of waypoints on the wrapping maze. Each waypoint keeps one-way links
 * in pAllowed and their lengths in pDistances. ResetWayPoints refreshes the static list
 * gWayPoints, fills every waypoint's distances, then has each waypoint compute pNodeWeights, its
 * shortest path length to every waypoint in gWayPoints order. GetClosest and ReturnBestMove read
 * those weights, so the weights match only the list order they were measured with.
 * ConnectWayPoint, DisconnectWayPoint, RefineBetweenPoints and MakeWayPoint edit the graph.
 */
using UnityEngine;

public class WayPoint : TilerScript
{
	public float		pRadius				= 2;
	
	public bool			CalculateAllPaths	= false;
	
	public bool			pScanForConns		= false;
	
	public bool			PinToGround			= false;
	
	public bool			NewWayPoint			= false;
	
	public WayPoint		ConnectTo			= null;
	
	public static WayPoint[]	gWayPoints		= null;
	
	/// <summary>
	/// Outgoing links, which are one-way; a link back from the neighbour must be added on that
	/// waypoint.
	/// </summary>
	public WayPoint[]			pAllowed		= null;
	
	public bool[]				pRefine			= null;
	
	public bool[]				pBreak			= null;
	
	public Vector3				pPos;
	
	public Vector3				pOldPos;
	
	/// <summary>
	/// Shortest path length from this waypoint to each entry of gWayPoints, or gMaxWayDist where no
	/// path exists.
	/// </summary>
	public float[]				pNodeWeights			= null;
	
	/// <summary>
	/// Length of each link, parallel to pAllowed by index.
	/// </summary>
	public float[]				pDistances				= null;
	
	/// <summary>
	/// Marks unreachable entries and bounds the closest-point search.
	/// </summary>
	public static float			gMaxWayDist				= 1000000;

	void Start ()
	{
		pPos = transform.position;
		
		MeshRenderer tMeshRenderer = GetComponent< MeshRenderer >();
		
		if ( tMeshRenderer != null )
		{
			// Removes the renderer so the waypoint is not drawn at run time.
			Destroy( tMeshRenderer );
		}
	}
	
	void Update ()
	{
		// pPos holds the position; the transform is written only when wrapping moved it.
		pPos = RepeatPos( pPos );
		
		if ( pPos != pOldPos )
		{
			transform.position = pPos;
			
			pOldPos = transform.position;
		}
	}
	
	/// <summary>
	/// Prepares the waypoint for graph edits: it reads the maze sizes, fills gWayPoints if empty,
	/// makes pAllowed and pRefine non-null, and compacts null links.
	/// </summary>
	void Check ()
	{
		Init();
		
		if ( gWayPoints == null )
		{
			gWayPoints = ( WayPoint[] )FindObjectsOfType( typeof( WayPoint ) );
		}
		
		if ( pAllowed == null )
		{
			pAllowed = new WayPoint[ 0 ];
		}
		else
		{
			CleanEmpty();
		}
		
		if ( pRefine == null )
		{
			pRefine = new bool[ 0 ];
		}
	}
	
	/// <summary>
	/// Returns the nearest waypoint by straight-line distance, without maze wrapping, that is
	/// closer than gMaxWayDist. When nWay is in gWayPoints, only waypoints with a path to nWay
	/// count. Returns null when gWayPoints is null or nothing qualifies.
	/// </summary>
	public static WayPoint GetClosest( Vector3 nPos, WayPoint nWay = null )
	{
		float	tMinDist = gMaxWayDist;
		
		WayPoint	tReturner = null;
		
		int tIndex = GetWayIndex( nWay, gWayPoints );

		if ( gWayPoints != null )
		{
			foreach ( WayPoint tWayPoint in gWayPoints )
			{
				bool tConTest = true;
				
				if ( tIndex > -1 )
				{
					tConTest = tWayPoint.pNodeWeights[ tIndex ] < gMaxWayDist;
				}
				
				if ( tConTest )
				{
					Vector3 tDist = tWayPoint.pPos - nPos;
					
					if ( tDist.magnitude < tMinDist )
					{
						tMinDist	= tDist.magnitude;
						
						tReturner =  tWayPoint;
					}
				}
			}
		}
		
		return tReturner;
	}
	
	public static WayPoint OnAnyPoint( Vector3 nPos )
	{
		// Returns the first waypoint in list order whose own radius contains nPos, or null.
		foreach ( WayPoint tWayPoint in gWayPoints )
		{
			float tDist = ( tWayPoint.pPos - nPos ).magnitude;
			
			if ( tDist < tWayPoint.pRadius )
			{
				return tWayPoint;
			}
		}
		
		return null;
	}
	
	/// <summary>
	/// Picks the neighbour of nStart with the smallest stored path length to nEnd; the link's own
	/// length is not added. Example: neighbours with weights 7 and 4 give the second. Returns
	/// nStart when nEnd is not listed, nStart is null or equals nEnd, or no neighbour reaches nEnd.
	/// </summary>
	public static WayPoint ReturnBestMove ( WayPoint nStart, WayPoint nEnd )
	{
		WayPoint tReturnWayPoint = nStart;
		
		int tIndex = GetWayIndex( nEnd, gWayPoints );
		
		float tMinDist = gMaxWayDist;
		
		if ( tIndex == -1 )
		{
			Debug.Log( "endpoint is null" );
		}
		else if ( nStart == null )
		{
			Debug.Log( "start is null" );
		}
		else if ( nStart == nEnd )
		{
			Debug.Log( "endpoint is same" );
		}
		else
		{
			foreach ( WayPoint tWayPoint in nStart.pAllowed )
			{
				if ( tWayPoint != null )
				{
					float	t = tWayPoint.pNodeWeights[ tIndex ];
					
					if ( t < tMinDist )
					{
						tMinDist = t;
						
						tReturnWayPoint = tWayPoint;
					}
				}
			}
			
			if ( tReturnWayPoint == nStart )
			{
				Debug.Log( "points not connected" );
			}
		}
		
		return tReturnWayPoint;
	}
	
	public static WayPoint TryAnything()
	{
		gWayPoints = ( WayPoint[] )FindObjectsOfType( typeof( WayPoint ) );
		
		// Refreshes the list and picks a random waypoint; the integer Random.Range excludes
		// Length, so the index stays in range.
		return gWayPoints[ Random.Range( 0, gWayPoints.Length ) ];
	}
	
	public static WayPoint ReturnRandomMove ( WayPoint nStart )
	{
		// Stays at nStart when it has no links; a null start falls back to any waypoint.
		WayPoint tReturnWayPoint = nStart;
	
		if ( nStart != null )
		{
			if ( nStart.pAllowed.Length > 0 )
			{
				tReturnWayPoint = nStart.pAllowed[ Random.Range( 0, nStart.pAllowed.Length ) ];
			}
		}
		else
		{
			tReturnWayPoint = TryAnything();
		}
		
		return tReturnWayPoint;
	}
	
	/// <summary>
	/// Copies non-null links into an array one shorter, and swaps it in only when at least one null
	/// link was found.
	/// </summary>
	void CleanEmpty ()
	{
		bool	tRejig	= false;
		
		if ( pAllowed.Length > 0 )
		{
			WayPoint[]	tAllowed = new WayPoint[ pAllowed.Length - 1 ];
			
			int		tCount	= 0;
			
			int	i = 0;
			
			for ( i = 0; i < pAllowed.Length; i++ )
			{
				if ( pAllowed[ i ] != null )
				{
					if ( tAllowed.Length > tCount )
					{
						tAllowed[ tCount ] = pAllowed[ i ];
					}
					
					tCount ++;
				}
				else
				{
					tRejig = true;
				}
			}
			
			if ( tRejig )
			{
				pAllowed = tAllowed;
			}
		}
	}
	
	/// <summary>
	/// Measures each link through GetOffsetPos, so a neighbour across the maze wrap is measured the
	/// short way; null links keep 0.
	/// </summary>
	void GetDistances ()
	{
		Check();
		
		pDistances = new float[ pAllowed.Length ];
		
		for ( int i = 0; i < pAllowed.Length; i++ )
		{
			if ( pAllowed[ i ] != null )
			{
				Vector3 tDist = GetOffsetPos( pAllowed[ i ].pPos, pPos ) - pPos;
				
				pDistances[ i ] = tDist.magnitude;
			}
		}
	}
	
	/// <summary>
	/// Inserts a midpoint waypoint M, so links from A to B and from B to A become links to M, and M
	/// links back to both. pDistances and pNodeWeights are not updated here; they describe the old
	/// links until ResetWayPoints runs.
	/// </summary>
	public static WayPoint RefineBetweenPoints( WayPoint nWay1, WayPoint nWay2 )
	{
		Vector3 tPos = nWay1.pPos + ( ( nWay2.pPos - nWay1.pPos ) / 2);
		
		WayPoint tMyWay = MakeWayPoint( tPos, nWay1.transform );

		tMyWay.pAllowed = new WayPoint[] { nWay1, nWay2 };
		
		for ( int i = 0; i < nWay1.pAllowed.Length; i++ )
		{
			if ( nWay1.pAllowed[ i ] == nWay2 )
			{
				nWay1.pAllowed[ i ] = tMyWay;
			}
		}
		
		for ( int i = 0; i < nWay2.pAllowed.Length; i++ )
		{
			if ( nWay2.pAllowed[ i ] == nWay1 )
			{
				nWay2.pAllowed[ i ] = tMyWay;
			}
		}
		
		return tMyWay;
	}
	
	public static WayPoint MakeWayPoint ( Vector3 nPos, Transform nTrans )
	{
		GameObject  tWayPoint		= new GameObject();
		
		WayPoint	tMakeWay		= ( WayPoint )tWayPoint.AddComponent( "WayPoint" );
		
		tWayPoint.transform.position = nPos;
		
		// The new waypoint becomes a sibling of nTrans.
		tWayPoint.transform.parent = nTrans.parent;
		
		gWayPoints = ( WayPoint[] )FindObjectsOfType( typeof( WayPoint ) );
		
		// Every waypoint is renamed by its index in the refreshed list, so names follow gWayPoints
		// order.
		for ( int i = 0; i < gWayPoints.Length; i++ )
		{
			gWayPoints[ i ].gameObject.name = "WaPo " + i;
		}
		
		return tMakeWay;
	}
	
	public static void ResetWayPoints ()
	{
		gWayPoints = ( WayPoint[] )FindObjectsOfType( typeof( WayPoint ) );
		
		// All distances must exist before any weights are measured, because measuring walks into
		// other waypoints' pDistances.
		foreach ( WayPoint tWay in gWayPoints )
		{
			tWay.GetDistances();
		}
		
		foreach ( WayPoint tWay in gWayPoints )
		{
			tWay.MeasurePointWeights();
		}
	}
	
	/// <summary>
	/// Starts every entry at gMaxWayDist, runs the recursive relaxation from this node, and then
	/// sets this node's own entry to 0.
	/// </summary>
	public void MeasurePointWeights ()
	{
		pNodeWeights = new float[ gWayPoints.Length ];
		
		for ( int i = 0; i < pNodeWeights.Length; i++ )
		{
			pNodeWeights[ i ] = gMaxWayDist;
		}
		
		float tWeight = 0;
		
		pNodeWeights = AddPointWeights( tWeight, pNodeWeights );
		
		int tIndex = GetWayIndex( this, gWayPoints );
		
		pNodeWeights[ tIndex ] = 0;
	}
	
	/// <summary>
	/// Depth-first search that carries the path length so far. Each link adds its length, and the
	/// neighbour is recorded and explored further only if that total beats its current entry, which
	/// also stops cycles. Example: links A to B of length 3 and B to C of length 4 give A the
	/// entries B 3 and C 7. The link length is subtracted again before the next link.
	/// </summary>
	public float[] AddPointWeights ( float nWeight, float[] nWeights )
	{
		int i = 0;
		
		foreach ( WayPoint tWay in pAllowed )
		{
			if ( tWay != null )
			{
				int tIndex = GetWayIndex( tWay, gWayPoints );
				
				// i counts every slot, null ones included, so it stays aligned with pDistances.
				float tWeight = pDistances[ i ];
				
				nWeight += tWeight;
				
				if ( nWeights[ tIndex ] > nWeight )
				{
					nWeights[ tIndex ] = nWeight;
					
					nWeights = tWay.AddPointWeights( nWeight, nWeights );
				}
				
				nWeight -= tWeight;
			}
			
			i ++;
		}
		
		return nWeights;
	}
	
	/// <summary>
	/// Linear search by reference; returns -1 when the list is null or lacks nWay.
	/// </summary>
	public static int GetWayIndex ( WayPoint nWay, WayPoint[] nWayList )
	{
		int Returner = -1;
		
		if ( nWayList != null )
		{
			for ( int i = 0; i < nWayList.Length; i++ )
			{
				if ( nWayList[ i ] == nWay )
				{
					Returner = i;
					
					break;
				}
			}
		}
		
		return Returner;
	}
	
	public static WayPoint[] AddAWayPoint ( WayPoint nWay, WayPoint[] nWayList )
	{
		WayPoint[] tReturnThing = new WayPoint[ nWayList.Length + 1 ];
		
		nWayList.CopyTo( tReturnThing, 0 );
		
		tReturnThing[ nWayList.Length ] = nWay;
		
		return tReturnThing;
	}
	
	public static WayPoint[] RemoveAWayPoint ( WayPoint nWay, WayPoint[] nWayList )
	{
		// Returns the list unchanged when nWay is absent; otherwise returns a new array without
		// it.
		if ( GetWayIndex( nWay, nWayList ) >= 0 )
		{
			WayPoint[] tWayPoints = new WayPoint[ nWayList.Length -1 ];
			
			int i = 0;
			
			foreach ( WayPoint tWay in nWayList )
			{
				if ( tWay != nWay )
				{
					tWayPoints[ i ] = tWay;

					i++;
				}
			}
			
			return tWayPoints;
		}
		
		return nWayList;
	}
	
	/// <summary>
	/// Adds a one-way link from nWay1 to nWay2 and ignores a duplicate.
	/// </summary>
	public static void ConnectWayPoint( WayPoint nWay1, WayPoint nWay2 )
	{	
		nWay1.Check();
		
		if ( GetWayIndex( nWay2, nWay1.pAllowed ) < 0 )
		{
			nWay1.pAllowed = AddAWayPoint( nWay2, nWay1.pAllowed );
		}
	}
	
	/// <summary>
	/// Removes only the link from nWay1 to nWay2.
	/// </summary>
	public static void DisconnectWayPoint( WayPoint nWay1, WayPoint nWay2 )
	{
		nWay1.Check();
		
		nWay1.pAllowed = RemoveAWayPoint( nWay2, nWay1.pAllowed );
	}
}
