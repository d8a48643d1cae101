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
