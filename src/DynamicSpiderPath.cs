using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A surface graph that moves (a wheel, a door...): subclasses move m_MeshesRoot in ApplyMove.
/// While it moves, threads tied to it and to something else break, threads inside it break unless
/// allowed, and points on it report the velocity it gives them. Each of its edges gets a
/// SpiderCrushingRegionTrigger.
/// </summary>
public class DynamicSpiderPath : MonoBehaviour
{
	public enum InternalSilkThreadType
	{
		ALLOW_ALWAYS,
		ALLOW_WHEN_NOT_MOVING,
		ALLOW_WHEN_NOT_MOVING_OR_SPIDER_IN_BOUNDS
	}

	public InternalSilkThreadType allowedInternalSilkThreadType = InternalSilkThreadType.ALLOW_WHEN_NOT_MOVING;
	public GameObject m_MeshesRoot;

	// A spider crushed by this path loses m_LoseSilkThreadOnCrush silk and is sent to this
	// teleporter; between two paths the lower m_TeleporterPriority wins.
	public TeleportSpiderTrigger m_TeleportSpiderWhenNotDead;
	public int m_TeleporterPriority = 0;
	public int m_LoseSilkThreadOnCrush = 1;

	private TSGraph m_Graph;
	private bool m_bIsMoving;
	private List<SilkThread> m_SilkThreads = new List<SilkThread>();
	private List<SilkThread> m_OnMoveBreakableThreads = new List<SilkThread>();
	private Matrix4x4 m_LastMove = Matrix4x4.identity;
	private float m_LastMoveTime;

	public TSGraph Graph
	{
		get { return m_Graph; }
	}

	public bool IsMoving
	{
		get { return m_bIsMoving; }
	}

	// True when a spider is inside the box around the path's nodes.
	public bool HasSpiderInBounds
	{
		get
		{
			TSGraphNode[] nodes = m_Graph.GetAllNodes();
			Bounds bounds = new Bounds( nodes[0].GetPosition2D(), Vector3.zero );
			foreach( TSGraphNode node in nodes )
			{
				bounds.Encapsulate( node.GetPosition2D() );
			}

			foreach( Spider spider in GameEngine.Singleton.CurrentLevelData.AllSpiders )
			{
				if( bounds.Contains( spider.Position2 ) )
					return true;
			}

			return false;
		}
	}

	private Transform MovingTransform
	{
		get { return m_MeshesRoot != null ? m_MeshesRoot.transform : transform; }
	}

	public virtual void Awake()
	{
		m_Graph = GetComponent<TSGraph>();
	}

	protected virtual void Start()
	{
		foreach( TSGraphEdge edge in m_Graph.GetAllEdges() )
		{
			SpiderCollisionGraphEdge collision_edge = edge.GetComponent<SpiderCollisionGraphEdge>();
			if( collision_edge != null )
			{
				GameObject region = new GameObject( "CrushingRegion" );
				region.AddComponent<SpiderCrushingRegionTrigger>().SetupEdge( collision_edge );
			}
		}
	}

	void Update()
	{
		Matrix4x4 before = MovingTransform.localToWorldMatrix;
		m_bIsMoving = ApplyMove( Time.deltaTime );
		m_LastMove = MovingTransform.localToWorldMatrix * before.inverse;
		m_LastMoveTime = Time.deltaTime;

		if( m_bIsMoving )
		{
			BreakThreads( m_OnMoveBreakableThreads, false );

			if( allowedInternalSilkThreadType == InternalSilkThreadType.ALLOW_WHEN_NOT_MOVING
				|| ( allowedInternalSilkThreadType == InternalSilkThreadType.ALLOW_WHEN_NOT_MOVING_OR_SPIDER_IN_BOUNDS && !HasSpiderInBounds ) )
			{
				BreakThreads( m_SilkThreads, true );
			}
		}
	}

	// Moves the path for this frame; returns true if it moved.
	public virtual bool ApplyMove( float deltaTime )
	{
		return false;
	}

	public Vector2 GetVelocityAtGamePoint( Vector2 point )
	{
		if( !m_bIsMoving || m_LastMoveTime <= 0f )
			return Vector2.zero;

		Vector2 previous = m_LastMove.inverse.MultiplyPoint3x4( point );
		return ( point - previous ) / m_LastMoveTime;
	}

	public void AddSilkThread( SilkThread thread )
	{
		m_SilkThreads.Add( thread );
	}

	public void AddOnMoveBreakableThread( SilkThread thread )
	{
		m_OnMoveBreakableThreads.Add( thread );
	}

	// Threads remove nothing from these lists when they break elsewhere, so destroyed ones are
	// dropped here too.
	private void BreakThreads( List<SilkThread> threads, bool bInternalOnly )
	{
		for( int i = threads.Count - 1; i >= 0; --i )
		{
			SilkThread thread = threads[i];
			if( thread == null )
			{
				threads.RemoveAt( i );
			}
			else if( !bInternalOnly || ( thread.StartDynamicPath == this && thread.EndDynamicPath == this ) )
			{
				threads.RemoveAt( i );
				thread.BreakThread();
			}
		}
	}
}
