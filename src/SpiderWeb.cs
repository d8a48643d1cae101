using UnityEngine;
using System.Collections.Generic;

// this describes information needed to anchor a thread to another object
//  this is a struct because that data element actually holds no member information about ownership
public struct AnchorInfo
{

	private Vector3 localRealLocation;
	private Vector3 localEmbedLocation;

/// <summary>
/// Kept local to the dynamic path when there is one, so the point follows the moving path;
/// otherwise held as world coordinates.
/// </summary>
public Vector2 real_location {
    get {
        if(dynamicSpiderPath == null) {
                return localRealLocation;
        }
        Vector3 worldLocation = dynamicSpiderPath.transform.TransformPoint(localRealLocation);
        return TSMath.Vector3_To_Vector2(worldLocation);
    }
    set {
        if(dynamicSpiderPath == null) {
            localRealLocation = value;
        } else {
            Vector3 worldLocation = TSMath.Vector2_To_Vector3(value);
            localRealLocation = dynamicSpiderPath.transform.InverseTransformPoint(worldLocation);
        }
    }
}

public Vector2 embedded_location {
    get {
        if(dynamicSpiderPath == null) {
            return localEmbedLocation;
        }
        Vector3 worldLocation = dynamicSpiderPath.transform.TransformPoint(localEmbedLocation);
            return TSMath.Vector3_To_Vector2(worldLocation);
    }
    set {
        if(dynamicSpiderPath == null) {
            localEmbedLocation = value;
        } else {
            Vector3 worldLocation = TSMath.Vector2_To_Vector3(value);
            localEmbedLocation = dynamicSpiderPath.transform.InverseTransformPoint(worldLocation);
        }
    }
}
	
	public bool bOnWeb;

	// we could be anywhere, but perhaps we connect to a virtual thread
	// web right
	public bool bHasCreatedVirtualThread_Right;
	public SilkThread rightVirtualSilkThread;

	// web left
	public bool bHasCreatedVirtualThread_Left;
	public SilkThread leftVirtualSilkThread;

	public SpiderWeb associatedWeb;

    public DynamicSpiderPath dynamicSpiderPath;
    public SpiderCollisionGraphEdge connectedEdge;

    /// <summary>
    /// Sets dynamicSpiderPath before the locations, since the location setters convert world input
    /// into that path's local space.
    /// </summary>
    public AnchorInfo( Vector2 realLocation, Vector2 embeddedLocation, DynamicSpiderPath dynamicPath, bool onWeb, SpiderWeb web, SpiderCollisionGraphEdge connectedEdge) : this()
	{
        bHasCreatedVirtualThread_Left = false;
        bHasCreatedVirtualThread_Right = false;
        rightVirtualSilkThread = null;
		leftVirtualSilkThread = null;

        dynamicSpiderPath = dynamicPath;
        bOnWeb = onWeb;
		associatedWeb = web;

		this.real_location = realLocation;
		this.embedded_location = embeddedLocation;
        this.connectedEdge = connectedEdge;
	}

} // struct(AnchorInfo

// extra poly data associated with silk threads
public class PolyData
{
	public Poly2D poly;
	public List< SilkThread > threads;

	public int num_virtual_threads;

	public PolyData(GamePlane associatedPlane )
	{
		poly = new Poly2D(associatedPlane);
		threads = new List< SilkThread >();
	} // PolyData constructor
} // class PolyData

/// <summary>
/// A web closed from a loop of threads: holds its polygon, its threads, the spiders and trapped
/// insects on it, and drives the SpiderWebRenderer that draws it and makes it wobble.
/// </summary>
[RequireComponent(typeof(SpiderWebRenderer))]
public class SpiderWeb : MonoBehaviour
{
	Spider m_Owner;
	int m_NumVirtualThreads;
	DynamicSpiderPath m_DynamicSpiderPath;
	List<SilkThread> m_Threads;
	List<SilkThread> m_AnchoredThreads = new List<SilkThread>();
	List<GameObject2D> m_ObjectsOnWeb = new List<GameObject2D>();
	bool m_bStrongWeb;
	bool m_bIsBreaking;
	SpiderWebRenderer m_Renderer;

	public void InitializeSpiderWeb( Poly2D poly, int num_virtual_threads, Spider owner, DynamicSpiderPath dynamicSpiderPath, SilkThread[] associatedThreads, GameObject parent )
	{
		m_Owner = owner;
		m_NumVirtualThreads = num_virtual_threads;
		m_DynamicSpiderPath = dynamicSpiderPath;
		m_Threads = new List<SilkThread>( associatedThreads );

		// A web on a moving path rides along with it; the renderer follows this transform.
		transform.parent = (dynamicSpiderPath != null) ? dynamicSpiderPath.transform : parent.transform;

		// A web spun over an existing web on its plane replaces it and is strong. The new web is
		// grown a little first, since the old web's corners may lie right on its edges.
		Poly2D grown = poly.Copy();
		grown.Grow( GameEngine.Singleton.GrowWebPolyForRedundancy );
		foreach( SpiderWeb web in new List<SpiderWeb>( SpiderWebContainer.Singleton.GetAllSpiderWebs() ) )
		{
			if( web.Poly.GamePlane == poly.GamePlane && grown.Contains( web.Poly ) )
			{
				m_bStrongWeb = true;
				owner.RemoveSpiderWeb( web, true );
			}
		}

		m_Renderer = GetComponent<SpiderWebRenderer>();
		m_Renderer.SetPoly( poly, m_bStrongWeb );
	}

	/// <summary>
	/// The outline, following the web's outer soft-body points once they exist.
	/// </summary>
	public Poly2D Poly
	{
		get { return m_Renderer.GetPolyFromSoftBody(); }
	}

	public bool StrongWeb
	{
		get { return m_bStrongWeb; }
	}

	public int NumVirtualThreads
	{
		get { return m_NumVirtualThreads; }
	}

	/// <summary>
	/// Sides made by real threads, at least 3.
	/// </summary>
	public int NumSides
	{
		get { return Mathf.Max( 3, Poly.NumVerts - m_NumVirtualThreads ); }
	}

	public bool IsBreaking
	{
		get { return m_bIsBreaking; }
	}

	public DynamicSpiderPath DynamicSpiderPath
	{
		get { return m_DynamicSpiderPath; }
	}

	/// <summary>
	/// A thread with an end on this web; it breaks with the web.
	/// </summary>
	public void AddAnchoredThread( SilkThread thread )
	{
		m_AnchoredThreads.Add( thread );
	}

	public void HitWeb( Vector2 position, float force )
	{
		m_Renderer.HitWeb( position, force );
	}

	public void RegisterGameObjectOnWeb( GameObject2D obj )
	{
		m_ObjectsOnWeb.Add( obj );
	}

	public void RemoveGameObjectFromWeb( GameObject2D obj )
	{
		m_ObjectsOnWeb.Remove( obj );
	}

	/// <summary>
	/// Insects on the web of the given type; string.Empty counts every insect.
	/// </summary>
	public int GetNumInsectsOnWeb( string insect_type_id )
	{
		int count = 0;
		foreach( GameObject2D obj in m_ObjectsOnWeb )
		{
			Insect insect = obj as Insect;
			if( insect != null && (insect_type_id == string.Empty || insect.insect_type_id == insect_type_id) )
				count++;
		}
		return count;
	}

	public void GetClosestPointsAndOffsets( Vector3 position, out int webAnchorIndexA, out Vector3 webAnchorOffsetA, out int webAnchorIndexB, out Vector3 webAnchorOffsetB )
	{
		m_Renderer.GetClosestPointsAndOffsets( position, out webAnchorIndexA, out webAnchorOffsetA, out webAnchorIndexB, out webAnchorOffsetB );
	}

	public Vector3 GetWebSpiralPointPosition( int idx )
	{
		return m_Renderer.GetWebSpiralPointPosition( idx );
	}

	public Vector2 LocalToGamePosition( Vector2 local )
	{
		return TSMath.Vector3_To_Vector2( transform.TransformPoint( TSMath.Vector2_To_Vector3( local ) ) );
	}

	public Vector2 LocalToGameDirection( Vector2 localDir )
	{
		return TSMath.Vector3_To_Vector2( transform.TransformDirection( TSMath.Vector2_To_Vector3( localDir ) ) );
	}

	public Vector2 GameToLocalPosition( Vector2 game )
	{
		return TSMath.Vector3_To_Vector2( transform.InverseTransformPoint( TSMath.Vector2_To_Vector3( game ) ) );
	}

	public Vector2 GameToLocalDirection( Vector2 gameDir )
	{
		return TSMath.Vector3_To_Vector2( transform.InverseTransformDirection( TSMath.Vector2_To_Vector3( gameDir ) ) );
	}

	/// <summary>
	/// Takes the web away at once: its threads and the container forget it, the spiders on it fall
	/// and the trapped insects are told. bBreak plays the break (the web sags and fades) and breaks
	/// the threads anchored on it; without it the web just vanishes, as when it is replaced.
	/// bBreakOwnThreads also breaks the threads it is made of, as when an insect tears it.
	/// </summary>
	public void DestroyWeb( bool bBreak, bool bBreakOwnThreads )
	{
		if( m_bIsBreaking )
			return;
		m_bIsBreaking = true;

		// SilkThread.BreakThread loops until this web has left its list.
		foreach( SilkThread thread in m_Threads )
		{
			thread.RemoveConnectedWeb( this );
		}

		// Copied first: a spider that falls leaves the list.
		GameObject2D[] objectsOnWeb = m_ObjectsOnWeb.ToArray();

		m_Owner.NotifyWebDestroyed( this );

		foreach( GameObject2D obj in objectsOnWeb )
		{
			Spider spider = obj as Spider;
			if( spider != null )
			{
				if( spider.CurrentSpiderWeb == this )
					spider.InitFall( false, Vector2.zero );
				if( spider.AnchoredSpiderWeb == this )
					spider.AnchoredSpiderWeb = null;
				continue;
			}

			InsectBehavior behavior = obj.GetCurrentBehavior() as InsectBehavior;
			if( behavior != null )
				behavior.NotifyWebBroken( this );
		}

		if( bBreak )
		{
			BreakThreads( m_AnchoredThreads );
			if( bBreakOwnThreads )
				BreakThreads( m_Threads );

			m_Renderer.BreakWeb( Poly.GamePlane );
			Destroy( gameObject, m_Renderer.fadeBackgroundOnBreakTime );
		}
		else
		{
			Destroy( gameObject );
		}
	}

	void BreakThreads( List<SilkThread> threads )
	{
		// A thread that has already broken has left the container, but is not destroyed before
		// the end of the frame.
		List<SilkThread> liveThreads = SilkThreadContainer.Singleton.GetAllSilkThreads();
		foreach( SilkThread thread in threads.ToArray() )
		{
			if( liveThreads.Contains( thread ) )
				thread.BreakThread();
		}
	}
}
