using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Holds every live SpiderWeb and finds the web at a point or across a line; the last enabled
/// instance becomes the shared Singleton, which is null while none is enabled.
/// </summary>
public class SpiderWebContainer : MonoBehaviour
{
	static SpiderWebContainer s_pSingleton = null;
	public static SpiderWebContainer Singleton { get { return s_pSingleton; } }

	List<SpiderWeb> spider_webs = new List<SpiderWeb>();

	void OnEnable()
	{
		if( s_pSingleton != null )
		{
			Debug.LogWarning("  WARNING:  redundant spider web container?");
		}
		s_pSingleton = this;
	}

	void OnDisable()
	{
		spider_webs.Clear();
		s_pSingleton = null;
	}

	public void AddSpiderWeb( SpiderWeb web )
	{
		spider_webs.Add( web );
	}

	public void RemoveSpiderWeb( SpiderWeb web )
	{
		spider_webs.Remove( web );
	}

	public List<SpiderWeb> GetAllSpiderWebs()
	{
		return spider_webs;
	}

	/// <summary>
	/// The web on the plane that holds pos, or whose edge lies within radius of it. Newer webs are
	/// searched first, since a web spun over another lies on top of it.
	/// </summary>
	public SpiderWeb CheckForSpiderWeb( Vector2 pos, GamePlane plane, float radius = 0f )
	{
		for( int i = spider_webs.Count - 1; i >= 0; --i )
		{
			Poly2D poly = spider_webs[i].Poly;
			if( poly.GamePlane != plane )
				continue;

			Vector2 nearest;
			LineSegment edge;
			if( poly.Contains( pos ) || (radius > 0f && poly.GetNearestPointOnPolyEdge( pos, radius, out nearest, out edge )) )
				return spider_webs[i];
		}
		return null;
	}

	/// <summary>
	/// The web on the plane whose edge the line from start to end crosses nearest to start, with
	/// that crossing point.
	/// </summary>
	public SpiderWeb CheckForSpiderWeb( Vector2 start, Vector2 end, GamePlane plane, out Vector2 hitLocation )
	{
		SpiderWeb hitWeb = null;
		hitLocation = Vector2.zero;
		float closestSqDist = float.PositiveInfinity;
		LineSegment line = new LineSegment( start, end );
		for( int i = spider_webs.Count - 1; i >= 0; --i )
		{
			Poly2D poly = spider_webs[i].Poly;
			if( poly.GamePlane != plane )
				continue;

			Vector2 hit;
			if( poly.CollidesWith( line, out hit ) && (hit - start).sqrMagnitude < closestSqDist )
			{
				closestSqDist = (hit - start).sqrMagnitude;
				hitLocation = hit;
				hitWeb = spider_webs[i];
			}
		}
		return hitWeb;
	}
}
