/*
 * Holds one playable plane of a level: it owns the spider-path graphs, shows or hides itself and
 * its related GameObjects when it becomes current, and answers collision queries against level
 * geometry. Line, circle and point queries go through Physics2D, and ConvertHit2D turns each
 * RaycastHit2D into a TSPlaneEdgeHitInfo plus an edge-type byte read from the hit edge's
 * SpiderCollisionGraphEdge; tsLineCheck instead intersects every spider-path edge directly. Start
 * fills a coarse grid map from cells to graph edges, with this class acting as the Vector2
 * comparer so keys match by grid cell. Awake must run first, because it sets the inverse cell size
 * that every grid lookup multiplies by. Editor helpers add and remove spider paths, and a bounding
 * box over child graph nodes supports containment tests.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;

/// <summary>
/// Implements IEqualityComparer&lt;Vector2&gt; so that collisionGridEdgeMap can hash and compare
/// keys by the grid cell they fall in rather than by exact coordinates.
/// </summary>
public class GamePlane : TSPlane, IEqualityComparer<Vector2>
{
    /// <summary>
    /// Only LineCheckAll reads these two flags. When both are true, the Box2D branch wins because
    /// it is tested first; when both are false, the per-graph intersection branch runs.
    /// </summary>
    private bool USE_BOX2D_PHYSICS = true; // Configuration instead of precompilation directive switching
    private bool USE_UNITY_PHYSICS = false; // Configuration instead of precompilation directive switching
    public CameraProperties camera_properties = null;
    public CameraProperties level_complete_properties = null;
    [NonSerialized]
    private float COLLISION_GRID_CELL_SIZE = 128f;
    /// <summary>
    /// World-space width of one grid cell: 128 scaled by PixelsToWorldSpace when a GameEngine
    /// singleton exists, otherwise 128 units. For example, a factor of 0.01 would give cells 1.28
    /// units wide.
    /// </summary>
    private float CollisionGridGranularity { get { return COLLISION_GRID_CELL_SIZE * (GameEngine.Singleton ? GameEngine.Singleton.PixelsToWorldSpace : 1); } }
    /// <summary>
    /// Union of the non-null AssociatedObjects entries and every object passed to
    /// RegisterGameObjectOnPlane; NotifyIsCurrent toggles all of them when
    /// m_UpdateAssociatedObjectsOnNotify is set.
    /// </summary>
    private HashSet<GameObject> m_AllAssociatedObjects = new HashSet<GameObject>();
    private List<GameObject2D> m_GameObject2DList = new List<GameObject2D>();
    [HideInInspector]
    public HashSet<GameObject2D> m_Insects = new HashSet<GameObject2D>();
    /// <summary>
    /// Builds a new array on every read, so callers can hold or iterate it while objects are
    /// registered or unregistered.
    /// </summary>
    public GameObject2D[] GameObject2DList { get { return m_GameObject2DList.ToArray(); } }
    public List<TSGraph> m_SpiderPaths = null;
    // Unity GameObject spawns which will be associated with the plane
    public GameObject[] AssociatedObjects = null;
    // Unity GameObjects which will be activated or deactivated with the plane
    public bool m_UpdateAssociatedObjectsOnNotify = false;
    public bool trackAnalyticsVisitedPlane = false;

    // local private persistent optimization cache caluclated data structures
    float m_CollisionGridGranularityInv = -1;
    /// <summary>
    /// Keys are cell-centre points, and values are the edges whose start-to-end cell rectangle
    /// covers that cell. The map is created lazily by whichever of UpdatAllCachedEdgeLines or
    /// SetEdgeCachedAlongLine runs first.
    /// </summary>
    private Dictionary<Vector2, HashSet<TSGraphEdge>> collisionGridEdgeMap = null;

    public bool show_game_plane_name = true;
    // UGUI spider triggers
    private List<TeleportSpiderTrigger> m_GamePlaneSpiderTriggers = new List<TeleportSpiderTrigger>();
    /// <summary>
    /// Returns the live list rather than a copy, so changes made by callers affect this plane.
    /// </summary>
    public List<TeleportSpiderTrigger> GamePlaneSpiderTriggers { get { return m_GamePlaneSpiderTriggers; } }

    /// <summary>
    /// Guards the copy of AssociatedObjects into m_AllAssociatedObjects so that Awake and
    /// NotifyIsCurrent, whichever runs first, perform it once.
    /// </summary>
    bool m_bAddedLevelAssociatedObjects = false;
    public GameObject[] HideObjectsWhenActive; //objects to hide when active

    // Gets a list of sprites that should be loaded even when the associated gameobjects are inactive
    public List<GameObject> SpritesToLoadEvenWhenInactive = new List<GameObject>();
    public TSGraph defaultGraph = null;
    public bool is_top_down_plane = false;
    public bool is_world_map_plane = false;
    public float override_level_complete_camera_time = 0f;
    public CompassDirection compass_direction = CompassDirection.None;
    public SetMusicPlaylist CustomMusicPlaylist = null;
    [HideInInspector]
    public bool bHasShownNameOnUI = false;
    public List<TopDownFallZone> FallZones = new List<TopDownFallZone>();
    public bool ForceMemoryCleanupWhenActive = false;
    /// <summary>
    /// Filled by CalculateBoundingBox and read by BoundingBoxContains; being public, they are
    /// serialized, so stored values stay in use until the box is recalculated.
    /// </summary>
    public Vector2 m_PlaneBoxMin;
    public Vector2 m_PlaneBoxMax;




    void Awake()
    {
        // Every later GetGridCell call multiplies by this inverse. Until this line runs the field
        // holds -1, so grid lookups are only meaningful after Awake.
        m_CollisionGridGranularityInv = 1f / CollisionGridGranularity;
        // Unity skips Awake on objects that start inactive, which is why NotifyIsCurrent repeats
        // this copy behind the same flag.
        if (!m_bAddedLevelAssociatedObjects)
        {
            m_bAddedLevelAssociatedObjects = true;
            // AssociatedObjects is iterated directly, so it must be assigned; null entries inside
            // it are skipped.
            foreach (GameObject associatedObject in AssociatedObjects)
            {
                if (associatedObject != null)
                    m_AllAssociatedObjects.Add(associatedObject);
            }
        }

        // Guarantees every plane has a CameraProperties component, adding a fresh one when none
        // was assigned in the inspector.
        if (camera_properties == null)
            camera_properties = gameObject.AddComponent<CameraProperties>();
    }

    void Start()
    {
        // Seeds the grid map once the scene has started, using whatever spider paths are listed at
        // that moment.
        UpdatAllCachedEdgeLines();
    }
    void UpdatAllCachedEdgeLines()
    {
        if (collisionGridEdgeMap == null)
            collisionGridEdgeMap = new Dictionary<Vector2, HashSet<TSGraphEdge>>(this);

        // m_SpiderPaths must be non-null here because it is iterated without a check; null edges
        // within a graph are skipped.
        foreach (TSGraph path in m_SpiderPaths)
        {
            foreach (TSGraphEdge edge in path.GetEdges())
            {
                if (edge != null)
                    SetEdgeCachedAlongLine(edge, true);
            }
        }        
    }
    /// <summary>
    /// Adds or removes one edge in every grid cell of the rectangle spanned by its two end nodes.
    /// Adding the same edge twice is harmless because each cell holds a HashSet.
    /// </summary>
    public void SetEdgeCachedAlongLine(TSGraphEdge edge, bool enabled)
    {
        if (collisionGridEdgeMap == null)
            collisionGridEdgeMap = new Dictionary<Vector2, HashSet<TSGraphEdge>>(this);

        // The returned points are cell centres; since the dictionary compares keys by cell, any
        // point in the same cell would find the same entry.
        Vector2[] pointsAlong = GetTestPointsAlongLine(edge.GetStartNode().GetPosition2D(), edge.GetEndNode().GetPosition2D());
        foreach (Vector2 pointAlongLine in pointsAlong)
        {
            if (enabled)
            {
                if (!collisionGridEdgeMap.ContainsKey(pointAlongLine))
                    collisionGridEdgeMap.Add(pointAlongLine, new HashSet<TSGraphEdge>());
                collisionGridEdgeMap[pointAlongLine].Add(edge);
            }
            else
            {
                if (collisionGridEdgeMap.ContainsKey(pointAlongLine))
                {
                    collisionGridEdgeMap[pointAlongLine].Remove(edge);
                    // Drops a cell once its last edge is removed, so lookups find no entry instead
                    // of an empty set.
                    if (collisionGridEdgeMap[pointAlongLine].Count <= 0)
                        collisionGridEdgeMap.Remove(pointAlongLine);
                }
            }
        }
    }

    /// <summary>
    /// Shows this plane when bIsCurrent is true and hides it otherwise; world map planes keep
    /// everything untouched. A plane that becomes current sends the visit metric.
    /// </summary>
    public void NotifyIsCurrent(bool bIsCurrent)
    {
        // Same one-time copy as in Awake, for planes made current before their Awake has run.
        if (!m_bAddedLevelAssociatedObjects)
        {
            m_bAddedLevelAssociatedObjects = true;
            foreach (GameObject associatedObject in AssociatedObjects)
            {
                if (associatedObject != null)
                    m_AllAssociatedObjects.Add(associatedObject);
            }
        }

        // don't hide world map sprites!
        if (!is_world_map_plane)
        {
            // HideObjectsWhenActive must be assigned, since its Length is read directly; each
            // listed object is shown when this plane stops being current and hidden when it
            // becomes current.
            if (HideObjectsWhenActive.Length > 0)
            {
                foreach (GameObject hide_me_object in HideObjectsWhenActive)
                {
                    if (hide_me_object != null)
                    {
                        if (bIsCurrent) { hide_me_object.SetActive(false); }
                        else { hide_me_object.SetActive(true); }
                    }
                }
            }

            // IF WE'RE CLEANING UP MEMORY WHEN NOT ACTIVE - I.E. CURRENT PLANE, THEN WE DEACTIVATE THE GAMEOBJECTS PARENTED TO THIS PLANE OBJECT
            if (m_UpdateAssociatedObjectsOnNotify)
            {
                // This set also contains objects added through RegisterGameObjectOnPlane, so those
                // follow the plane's active state as well.
                foreach (GameObject AssociatedObject in m_AllAssociatedObjects)
                {
                    if (AssociatedObject != null)
                        AssociatedObject.SetActive(bIsCurrent);
                }

            }

            // Passing true includes graphs that are already inactive, so a graph hidden earlier
            // can be found and switched back on.
            TSGraph[] TSGraphs = gameObject.GetComponentsInChildren<TSGraph>(true);
            foreach (TSGraph TSGraph in TSGraphs)
                TSGraph.gameObject.SetActive(bIsCurrent);

            // The plane's own GameObject is toggled last, after its hide list, associated objects
            // and graphs.
            gameObject.SetActive(bIsCurrent);
        }

        // The visit event is sent for any plane that becomes current, world map planes included,
        // since this check sits outside the world-map branch.
        if (bIsCurrent)
            Metrics.SendEvent("GamePlaneVisited:" + GetLevelQualifiedPlaneName());
    }

    public string GetLevelQualifiedPlaneName()
    {
        // Joins the loaded scene name and this object's name with an underscore, for example a
        // scene "Level1" and a plane "Plane3" give "Level1_Plane3".
        return Application.loadedLevelName + "_" + this.name;
    }


    #region "Edit Functions to be used in Editor"

    public void AddSpiderPath()
    {
        // Clones the defaultGraph template, which must be assigned because its result is used
        // without a null check.
        TSGraph spider_path = UnityEngine.Object.Instantiate(defaultGraph) as TSGraph;
        spider_path.UpdateGraphVersion(false);
        spider_path.transform.parent = transform;
        spider_path.transform.localPosition = Vector3.zero;
        spider_path.transform.localRotation = Quaternion.identity;
        if (m_SpiderPaths == null) m_SpiderPaths = new List<TSGraph>();
        // The suffix is the count before adding, so the first path is named "Spider Path 0", the
        // second "Spider Path 1", and so on.
        spider_path.gameObject.name = "Spider Path " + m_SpiderPaths.Count;
        // The plane link is set before the graph joins the list, and the lookup hash is rebuilt
        // before the version is marked updated.
        spider_path.SetAssociatedPlane(this, true);
        m_SpiderPaths.Add(spider_path);
        spider_path.BuildLookupHash();
        spider_path.MarkVersionUpdated();
    }
    public void RemoveSpiderPath(int path)
    {
        // DestroyImmediate removes the object at once, which suits editor use. An out-of-range
        // index throws before anything is removed from the list.
        if (m_SpiderPaths[path] != null) UnityEngine.Object.DestroyImmediate(m_SpiderPaths[path].gameObject);
        m_SpiderPaths.RemoveAt(path);
    }
    public void ClearSpiderPaths()
    {
        // Destroys each graph's GameObject immediately, then empties the list, so after this call
        // the plane owns no spider paths.
        foreach (TSGraph spider_path in m_SpiderPaths)
            UnityEngine.Object.DestroyImmediate(spider_path.gameObject);
        if (m_SpiderPaths == null) m_SpiderPaths = new List<TSGraph>();
        m_SpiderPaths.Clear();
    }
    #endregion

    /// <summary>
    /// Adding the same object twice leaves the HashSets unchanged, but m_GameObject2DList is a
    /// List, so the component would be listed twice.
    /// </summary>
    public void RegisterGameObjectOnPlane(GameObject objectToAdd)
    {
        m_AllAssociatedObjects.Add(objectToAdd);
        GameObject2D go2D = objectToAdd.GetComponent<GameObject2D>();
        if (go2D)
        {
            if (go2D is Insect) { m_Insects.Add(go2D); }
            m_GameObject2DList.Add(go2D);
        }
    }
    /// <summary>
    /// Removes one occurrence from m_GameObject2DList, matching a single earlier registration.
    /// </summary>
    public void UnregisterGameObjectFromPlane(GameObject objectToRemove)
    {
        m_AllAssociatedObjects.Remove(objectToRemove);
        GameObject2D go2D = objectToRemove.GetComponent<GameObject2D>();
        if (go2D)
        {
            if (go2D is Insect) { m_Insects.Remove(go2D); }
            m_GameObject2DList.Remove(go2D);
        }
    }

    void OnDrawGizmosSelected()
    {
        //Layermask on camera excludes this plane because it hasn't been set active yet need to add a component so we
        //can add a member var for active status when editing the visibility when multiple gameobjects are active.
        if ((Camera.current.cullingMask & (1 << this.gameObject.layer)) == 0) { return; }
    }

    /// <summary>
    /// Converts a plane position to 3D with TSMath and projects it through the main camera; the
    /// implicit conversion to Vector2 drops the depth component.
    /// </summary>
    public Vector2 GameLocationToScreen(Vector2 position)
    {
        Vector3 position_3d = TSMath.Vector2_To_Vector3(position);
        Vector2 screen_position = Camera.main.WorldToScreenPoint(position_3d);
        return screen_position;
    }

    public Vector3 ScreenPointToWorldLocation(Vector2 screen_point)
    {
        // The plane has normal -forward and passes through the origin, so it is the z = 0 plane
        // that the game layer lies on.
        Plane GamePlane = new Plane(-Vector3.forward, Vector3.zero);
        Ray GamePlane_CameraRay = Camera.main.ScreenPointToRay(screen_point);
        float distance;
        // Plane.Raycast returns false when the ray is parallel to the plane or points away from
        // it, and that case falls through to the zero result.
        if (GamePlane.Raycast(GamePlane_CameraRay, out distance))
        {
            Vector3 GamePlane_CameraPosition = GamePlane_CameraRay.GetPoint(distance);
            return GamePlane_CameraPosition;
        }
        else
        {
            Debug.Log(String.Format("ERROR: Ray cast did not work for screen point {0} \nReturning Vector(0,0)", screen_point));
            return Vector3.zero;
        }
    }
    /// <summary>
    /// Convenience overload that casts from Camera.main.
    /// </summary>
    public Vector2 ScreenPointToGameLocation(Vector2 screen_point, bool bDebug = false)
    {
        return ScreenPointToGameLocation(screen_point, Camera.main, bDebug);
    }
    /// <summary>
    /// Same z = 0 plane intersection as ScreenPointToWorldLocation, but it returns the hit as a 2D
    /// game location through TSMath and can log every intermediate value.
    /// </summary>
    public Vector2 ScreenPointToGameLocation(Vector2 screen_point, Camera castCamera, bool bDebug = false)
    {
        Plane GamePlane = new Plane(-Vector3.forward, Vector3.zero);
        Ray GamePlane_CameraRay = castCamera.ScreenPointToRay(screen_point);
        float distance;
        if (GamePlane.Raycast(GamePlane_CameraRay, out distance))
        {
            if (bDebug)
            {
                string debug_string = "ScreenPointToGameLocation\n";
                debug_string += "        -- castCamera: " + castCamera + "\n";
                debug_string += "        -- ray: " + GamePlane_CameraRay + "\n";
                debug_string += "        -- screen_point: " + screen_point + "\n";
                debug_string += "        -- distance: " + distance + "\n";
                debug_string += "        -- ray.GetPoint(distance) result: " + GamePlane_CameraRay.GetPoint(distance) + "\n";
                debug_string += "        -- Vector3 to 2(result): " + TSMath.Vector3_To_Vector2(GamePlane_CameraRay.GetPoint(distance)) + "\n";
                print(debug_string);
            }

            return TSMath.Vector3_To_Vector2(GamePlane_CameraRay.GetPoint(distance));
        }
        else
        {
            Debug.Log(String.Format("Ray cast did not work for screen point {0} \nReturning Vector(0,0)", screen_point));
            return Vector2.zero;
        }
    }
    /// <summary>
    /// Runs a LevelGeometry line check. If that returns 0, it repeats the check with both ends
    /// shifted sideways by second_line_check_offset (0.02 by default) along TSMath.ROTATE_RIGHT of
    /// the direction. A nonzero second result is returned; otherwise the first result is returned,
    /// while hitInfo holds whatever the second probe wrote.
    /// </summary>
    public byte DoubleLineCheck(out TSPlaneEdgeHitInfo hitInfo, Vector2 start, Vector2 end, float collision_depth_offset = 0, CollisionType collision_type_mask = CollisionType.Blocking,
        float second_line_check_offset = 0.02f)
    {
        byte doubleLineCheckEdgeType = box2dLineCheck(out hitInfo, start, end, collision_depth_offset, CollisionType.Blocking, TSCollisionLayers.LevelGeometry);
        if (doubleLineCheckEdgeType == 0)
        {
            Vector2 subjectDirection = (end - start);
            // For a zero-length line Unity normalizes to the zero vector, so the second probe then
            // covers the same span as the first.
            subjectDirection.Normalize();
            Vector2 subjectRight = TSMath.ROTATE_RIGHT(subjectDirection);
            Vector2 fudgeVector = subjectRight * second_line_check_offset;
            Vector2 newStart = start + fudgeVector;
            Vector2 newEnd = end + fudgeVector;
            byte innerType = box2dLineCheck(out hitInfo, newStart, newEnd, collision_depth_offset, CollisionType.Blocking, TSCollisionLayers.LevelGeometry);
            if (innerType != 0)
                return innerType;
        }
        return doubleLineCheckEdgeType;
    }
    // does a line check against the level geometry
    public byte LineCheck(out TSPlaneEdgeHitInfo hitInfo, Vector2 start, Vector2 end, float collision_depth_offset = 0, CollisionType collision_type_mask = CollisionType.Blocking)
    {
        // Forwards to the Physics2D line cast on the LevelGeometry layer.
        return box2dLineCheck(out hitInfo, start, end, collision_depth_offset); // switch between implementations here
    }

    // custom line line check version
    public byte tsLineCheck(out TSPlaneEdgeHitInfo hitInfo, Vector2 start, Vector2 end, float collision_depth_offset = 0, CollisionType collision_type_mask = CollisionType.Blocking)
    {
        // Tests every edge of every spider path with no spatial culling, so cost grows with the
        // total edge count.
        Vector2 direction = (end - start).normalized;
        Vector2 localStart = start;
        // push the start away from the likely previous surface to give us some "start" buffer - i.e. same as depth check in c# implementations
        if (Mathf.Abs(collision_depth_offset) > 0.0001f)
            localStart += direction * collision_depth_offset;

        float closest = float.PositiveInfinity;
        LineSegment subject = new LineSegment(localStart, end);

        bool found_intersection = false;
        byte edgeType = 0;
        TSPlaneEdgeHitInfo resultingHit = null;
        // Builds the cell map when it does not exist yet, as when this runs in the editor before
        // Start.
        if (collisionGridEdgeMap == null) // debug / when in editor
            UpdatAllCachedEdgeLines();

        foreach (TSGraph path in m_SpiderPaths)
        {
            // Do spider path check
            foreach (TSGraphEdge edge in path.GetEdges())
            {
                LineSegment segment = new LineSegment(edge.GetStartNode().GetPosition2D(), edge.GetEndNode().GetPosition2D());
                Vector2 intersection_point;
                if (TSMath.LineSegmentIntersect(segment, subject, out intersection_point))
                {
                    float sqr_dist = (intersection_point - start).sqrMagnitude;
                    // Only edges carrying a SpiderCollisionGraphEdge can become the nearest hit; a
                    // closer intersection on an edge without one does not change closest.
                    if (sqr_dist < closest)
                    {
                        SpiderCollisionGraphEdge collisionEdgeComp = edge.GetComponent<SpiderCollisionGraphEdge>();
                        if (collisionEdgeComp)
                        {
                            closest = sqr_dist;

                            byte newEdgeType = 0;
                            // Sets the low bit for any type other than Normal and then ORs in the
                            // type's own value, so every non-Normal edge yields a nonzero byte.
                            if (collisionEdgeComp.m_CollisionType != CollisionType.Normal)
                                newEdgeType |= (byte)(1);
                            newEdgeType |= (byte)(collisionEdgeComp.m_CollisionType);

                            Vector2 normal = TSMath.Vector3_To_Vector2(edge.Normal);
                            resultingHit = new TSPlaneEdgeHitInfo(edge.GetStartNode().Graph, edge, intersection_point, normal, sqr_dist, Vector2.zero);
                            found_intersection = true;
                            edgeType = newEdgeType;
                        }
                    }
                }
            }
        }

        if (found_intersection)
        {
            hitInfo = resultingHit;
            return edgeType;
        }
        else
        {
            // On a miss the hit point is the start and the direction occupies the normal slot,
            // with zero distance, the same shape that ConvertHit2D uses for misses.
            hitInfo = new TSPlaneEdgeHitInfo(null, null, start, (end - start).normalized, 0, Vector2.zero);
            return 0;
        }
    }

    // Find all intersections along the way from start to end - ignore distance is the distance away from the start that we should start ignoring the results.
    public TSPlaneEdgeHitInfo[] LineCheckAll(Vector2 start, Vector2 end, bool sortByDistanceToStartAscending = false, float ignore_distance = 0)
    {
        List<TSPlaneEdgeHitInfo> hits = new List<TSPlaneEdgeHitInfo>();
        // Uses the Box2D path while USE_BOX2D_PHYSICS is true; the other two branches only run
        // when it is false.
        if (USE_BOX2D_PHYSICS)
        {
            box2dLineCheckAll(hits, start, end, ignore_distance);
        }
        else if (USE_UNITY_PHYSICS)
        {
            Vector3 start_3d = TSMath.Vector2_To_Vector3(start);
            Vector3 end_3d = TSMath.Vector2_To_Vector3(end);
            Vector3 direction_3d = end_3d - start_3d;
            Vector3 direction_3d_normalized = direction_3d.normalized;
            Ray ray = new Ray(start_3d + (direction_3d_normalized * ignore_distance), direction_3d_normalized);
            // Physics.RaycastAll does not order its results, so pass
            // sortByDistanceToStartAscending when nearest-first order matters.
            RaycastHit[] results = Physics.RaycastAll(ray, direction_3d.magnitude);
            for (int i = 0; i < results.Length; i++)
            {
                TSPlaneEdgeHitInfo hit = new TSPlaneEdgeHitInfo(null, null, TSMath.Vector3_To_Vector2(results[i].point), TSMath.Vector3_To_Vector2(results[i].normal), 0, Vector2.zero);
                hits.Add(hit);
            }
        }
        else
        {
            float ignore_dist_sqr = ignore_distance * ignore_distance;
            // This branch reports at most one hit per graph, and keeps it only when it lies
            // strictly beyond ignore_distance from the start.
            foreach (TSGraph path in m_SpiderPaths)
            {
                TSPlaneEdgeHitInfo hitInfo;
                if (path.FindIntersectionAlongPlane(start, end, this, out hitInfo, true))
                {
                    if ((hitInfo.point - start).sqrMagnitude > ignore_dist_sqr)
                        hits.Add(hitInfo);
                }
            }
        }
        // Sorts by squared distance, which gives the same order as true distance without the
        // square roots.
        if (sortByDistanceToStartAscending)
            hits.Sort((TSPlaneEdgeHitInfo x, TSPlaneEdgeHitInfo y) =>
            {
                Vector2 diff = (x.point - start);
                float sqrMag = diff.sqrMagnitude;
                return sqrMag.CompareTo((y.point - start).sqrMagnitude);
            });

        return hits.ToArray();
    }

    /// <summary>
    /// Returns the nearest edge reported by any graph, compared by sqrDistance, or null when
    /// m_SpiderPaths is empty.
    /// </summary>
    public TSPlaneEdgeHitInfo FindClosestEdgeToPoint(Vector2 point)
    {
        float closest = float.PositiveInfinity;
        TSPlaneEdgeHitInfo hit = null;
        foreach (TSGraph graph in m_SpiderPaths)
        {
            TSPlaneEdgeHitInfo subject = graph.FindClosestEdgeAlongPlane(point, this);
            if (subject.sqrDistance < closest)
            {
                closest = subject.sqrDistance;
                hit = subject;
            }
        }
        return hit;
    }

    protected override void OnDrawGizmos()
    {
        //Layermask on camera excludes this plane because it hasn't been set active yet need to add a component so we
        //can add a member var for active status when editing the visibility when multiple gameobjects are active.
        if ((Camera.current.cullingMask & (1 << this.gameObject.layer)) == 0) { return; }
        // Base gizmos are only drawn when the current camera renders this plane's layer; for layer
        // 8 the bit tested is 1 << 8, which is 256.
        base.OnDrawGizmos();

        Gizmos.color = Color.green;
    }

    /// <summary>
    /// Returns the centre of every cell in the rectangle between the start and end cells, not only
    /// the cells the line crosses. With 128-unit cells, (10,10) to (300,10) gives x cells 0 to 2 on
    /// row 0, which are (64,64), (192,64) and (320,64); (0,0) to (300,300) gives nine cells.
    /// </summary>
    private Vector2[] GetTestPointsAlongLine(Vector2 start, Vector2 end)
    {
        int start_grid_x, start_grid_y;
        GetGridCell(start, out start_grid_x, out start_grid_y);
        int end_grid_x, end_grid_y;
        GetGridCell(end, out end_grid_x, out end_grid_y);
        List<Vector2> test_points = new List<Vector2>();
        int min_grid_x = Mathf.Min(start_grid_x, end_grid_x);
        int max_grid_x = Mathf.Max(start_grid_x, end_grid_x);
        int min_grid_y = Mathf.Min(start_grid_y, end_grid_y);
        int max_grid_y = Mathf.Max(start_grid_y, end_grid_y);
        Vector2 center_offset = Vector2.one * CollisionGridGranularity * 0.5f;
        for (int i = min_grid_x; i <= max_grid_x; i++)
        {
            for (int j = min_grid_y; j <= max_grid_y; j++)
            {
                test_points.Add(new Vector2(i, j) * CollisionGridGranularity + center_offset);
            }
        }
        return test_points.ToArray();
    }
    private void GetGridCell(Vector2 vector, out int x, out int y)
    {
        // Flooring, rather than truncation, keeps negative coordinates in the correct cell: with
        // 128-unit cells, (200,-10) maps to cell (1,-1), not (1,0).
        x = Mathf.FloorToInt(vector.x * m_CollisionGridGranularityInv);
        y = Mathf.FloorToInt(vector.y * m_CollisionGridGranularityInv);
    }

    /// <summary>
    /// Two points are equal when they fall in the same grid cell, so (10,10) and (100,120) match
    /// with 128-unit cells.
    /// </summary>
    public bool Equals(Vector2 localVector1, Vector2 localVector2)
    {
        int localVector1X, localVector1Y;
        GetGridCell(localVector1, out localVector1X, out localVector1Y);
        int localVector2X, localVector2Y;
        GetGridCell(localVector2, out localVector2X, out localVector2Y);
        if (localVector1X == localVector2X && localVector1Y == localVector2Y)
            return true;
        return false;
    }

    /// <summary>
    /// Hash built from the cell indices alone, consistent with Equals. For cell (1,-1): 17*23+1 =
    /// 392, then 392*23-1 = 9015.
    /// </summary>
    public int GetHashCode(Vector2 localVector)
    {
        int localVectorX, localVectorY;
        GetGridCell(localVector, out localVectorX, out localVectorY);

        int hash = 17;
        hash = hash * 23 + localVectorX;
        hash = hash * 23 + localVectorY;
        return hash;
    }

    // Cast a circle along the line between start and end and report the first hit.
    public byte CircleCheck(out TSPlaneEdgeHitInfo hitInfo, Vector2 start, Vector2 end, float radius, TSCollisionLayers collision_layers = TSCollisionLayers.LevelGeometry)
    {
        // Turns start and end into a normalized direction and length; when start equals end, the
        // length is 0 and the direction becomes zero.
        Vector2 directionVector = end - start;
        float distance = directionVector.magnitude;
        directionVector.Normalize();
        RaycastHit2D hit = Physics2D.CircleCast(start, radius, directionVector, distance, CollisionLayersToMask(collision_layers));
        return ConvertHit2D(out hitInfo, hit, start, directionVector);
    }
    /// <summary>
    /// Takes direction and distance as given; direction is passed to Physics2D and to the miss
    /// result without being normalized here.
    /// </summary>
    public byte CircleCheck(out TSPlaneEdgeHitInfo hitInfo, Vector2 start, Vector2 direction, float distance, float radius, TSCollisionLayers collision_layers = TSCollisionLayers.LevelGeometry)
    {
        RaycastHit2D hit = Physics2D.CircleCast(start, radius, direction, distance, CollisionLayersToMask(collision_layers));
        return ConvertHit2D(out hitInfo, hit, start, direction);
    }

    /// <summary>
    /// Casts a circle and only accepts a hit whose edge normal is aligned with align_normal_with.
    /// If nothing aligns, the first hit is returned when fallback_on_unaligned_edges is true, otherwise no hit.
    /// </summary>
    public byte CircleCheckAlignedOnly(out TSPlaneEdgeHitInfo hitInfo, Vector2 start, Vector2 direction, float distance, float radius, Vector2 align_normal_with, bool fallback_on_unaligned_edges, TSCollisionLayers collision_layers = TSCollisionLayers.LevelGeometry)
    {
        // raycast_hit_results holds every hit along the cast, nearest first, so all of them are
        // examined.
        RaycastHit2D[] raycast_hit_results = Physics2D.CircleCastAll(start, radius, direction, distance, CollisionLayersToMask(collision_layers));
        int hitCount = raycast_hit_results.Length;
        for (int i = 0; i < hitCount; i++)
        {
            RaycastHit2D hit = raycast_hit_results[i];
            // Hits whose collider has no TSGraphEdge are logged and skipped; they can still be
            // returned by the fallback below.
            TSGraphEdge hitEdge = hit.collider.GetComponent<TSGraphEdge>();
            if (!hitEdge)
                Debug.LogWarning("  CircleCheckAlignedOnly colliding with something without a TSGraphEdge... this shouldn't happen.");
            else
            {
                float dotProduct = Vector2.Dot((Vector2)hitEdge.Normal, align_normal_with);
                // Zero counts as aligned, so a perpendicular edge is accepted. An edge normal of
                // (0,1) against align (1,0) gives 0 and is taken, while against (0,-1) it gives -1
                // and is rejected.
                if (dotProduct >= 0)
                {
                    return ConvertHit2D(out hitInfo, hit, start, direction);
                }
            }
        }

        // The fallback returns the nearest hit of any alignment. If that collider has no
        // TSGraphEdge, ConvertHit2D reports a miss.
        if (fallback_on_unaligned_edges && hitCount > 0)
            return ConvertHit2D(out hitInfo, raycast_hit_results[0], start, direction);

        hitInfo = new TSPlaneEdgeHitInfo(null, null, start, direction, 0, Vector2.zero);
        return 0;
    }
    // Returns the collider overlapping the point (or the circle around it), if any
    public Collider2D PointCheck(Vector2 point, TSCollisionLayers collision_layers = TSCollisionLayers.LevelGeometry)
    {
        // Returns one overlapping collider on the masked layers, or null when the point is clear.
        Collider2D collider2D = Physics2D.OverlapPoint(point, CollisionLayersToMask(collision_layers));
        return collider2D;
    }
    public Collider2D PointCheck(Vector2 point, float radius, TSCollisionLayers collision_layers = TSCollisionLayers.LevelGeometry)
    {
        // Same query as the point overload, widened to a circle of the given radius.
        Collider2D collider2D = Physics2D.OverlapCircle(point, radius, CollisionLayersToMask(collision_layers));
        return collider2D;
    }

    public byte box2dLineCheck(out TSPlaneEdgeHitInfo hitInfo, Vector2 start, Vector2 end,
        float collision_depth_offset = 0, CollisionType collision_type_mask = CollisionType.Blocking, TSCollisionLayers collision_layers = TSCollisionLayers.LevelGeometry)
    {
        // The type mask and depth offset are not read here; only the layer mask filters the cast.
        RaycastHit2D hit = Physics2D.Linecast(start, end, CollisionLayersToMask(collision_layers));
        return ConvertHit2D(out hitInfo, hit, start, (end - start).normalized);
    }

    public byte ConvertHit2D(out TSPlaneEdgeHitInfo hitInfo, RaycastHit2D hit2D, Vector2 start, Vector2 dir)
    {
        // compensate for intersection not being within the collider and just give us a 0 dist
        Vector2 intersectionPoint = Vector2.zero;
        Vector2 intersectionNormal = Vector2.zero;
        Vector2 colliderCenter = Vector2.zero;
        TSGraphEdge hitEdge = null;
        bool isResultOk = false;
        byte edgeHitType = 0;

        // RaycastHit2D converts to true only when it hit a collider, and the collider is checked
        // as well before any field is read.
        if (hit2D && hit2D.collider)
        {
            hitEdge = hit2D.collider.GetComponent<TSGraphEdge>();
            intersectionPoint = hit2D.point;
            intersectionNormal = hit2D.normal;
            colliderCenter = hit2D.centroid;
            isResultOk = true;
        }

        if (isResultOk && hitEdge != null)
        {

            // A hit edge without a SpiderCollisionGraphEdge still fills hitInfo, but the returned
            // type stays 0.
            SpiderCollisionGraphEdge collisionEdgeComp = hitEdge.GetComponent<SpiderCollisionGraphEdge>();
            if (collisionEdgeComp)
            {
                // Same encoding as tsLineCheck: the low bit marks any type other than Normal,
                // combined with the type's own value.
                if (collisionEdgeComp.m_CollisionType != CollisionType.Normal)
                    edgeHitType |= (byte)(1);

                edgeHitType |= (byte)(collisionEdgeComp.m_CollisionType);
            }

            float sqr_dist = (intersectionPoint - start).sqrMagnitude;
            hitInfo = new TSPlaneEdgeHitInfo(hitEdge ? hitEdge.GetStartNode().Graph : null, hitEdge, intersectionPoint, intersectionNormal, sqr_dist, colliderCenter);
            return edgeHitType;
        }

        // Reached both on a miss and on a collider without a TSGraphEdge; in the second case the
        // collider centroid is still passed through.
        hitInfo = new TSPlaneEdgeHitInfo(null, null, start, dir, 0, colliderCenter);
        return 0;
    }

    int CollisionLayersToMask(TSCollisionLayers collision_layers)
    {
        int mask = 0;
        // Each flag ORs in the bit of the layer with that name. If LevelGeometry were layer 8 and
        // Spider layer 9, both flags would give 256 | 512 = 768.
        if (collision_layers.IsSet(TSCollisionLayers.LevelGeometry))
            mask |= (1 << LayerMask.NameToLayer("LevelGeometry"));
        if (collision_layers.IsSet(TSCollisionLayers.Spider))
            mask |= (1 << LayerMask.NameToLayer("Spider"));
        if (collision_layers.IsSet(TSCollisionLayers.DynamicGeometry))
            mask |= (1 << LayerMask.NameToLayer("DynamicGeometry"));
        if (collision_layers.IsSet(TSCollisionLayers.Default))
            mask |= (1 << LayerMask.NameToLayer("Default"));
        return mask;
    }

    /// <summary>
    /// Appends to the caller's list without clearing it. Hits nearer than ignore_distance are
    /// dropped: with 0.5 the threshold is 0.25, so a hit 0.4 away (0.16 squared) is skipped, and a
    /// hit exactly at the threshold is kept.
    /// </summary>
    void box2dLineCheckAll(List<TSPlaneEdgeHitInfo> hits, Vector2 start, Vector2 end, float ignore_distance = 0f, TSCollisionLayers collision_layers = TSCollisionLayers.LevelGeometry)
    {
        float ignore_dist_sqr = ignore_distance * ignore_distance;
        RaycastHit2D[] results = Physics2D.LinecastAll(start, end, CollisionLayersToMask(collision_layers));
        foreach (RaycastHit2D hit in results)
        {
            TSGraphEdge edgeHit = hit.collider.GetComponent<TSGraphEdge>();
            Vector2 normal = hit.normal;
            Vector2 point = hit.point;
            float sqr_dist = (point - start).sqrMagnitude;
            if (sqr_dist >= ignore_dist_sqr)
            {
                // Colliders without a TSGraphEdge are still added, with null graph and edge.
                TSPlaneEdgeHitInfo hit_info = new TSPlaneEdgeHitInfo(edgeHit ? edgeHit.GetStartNode().Graph : null, edgeHit, point, normal, sqr_dist, Vector2.zero);
                hits.Add(hit_info);
            }
        }
    }

    public void CalculateBoundingBox()
    {
        // Without the includeInactive argument, only nodes on active objects are found.
        TSGraphNode[] graphNodesChildren = gameObject.GetComponentsInChildren<TSGraphNode>();
        // Starts inverted, so with no nodes the box stays empty and BoundingBoxContains returns
        // false for every position.
        m_PlaneBoxMin = new Vector2(float.PositiveInfinity, float.PositiveInfinity);
        m_PlaneBoxMax = new Vector2(float.NegativeInfinity, float.NegativeInfinity);
        foreach(TSGraphNode graphNode in graphNodesChildren)
        {
            Vector2 position = TSMath.Vector3_To_Vector2(graphNode.transform.position);
            m_PlaneBoxMin.Set(Mathf.Min(m_PlaneBoxMin.x, position.x), Mathf.Min(m_PlaneBoxMin.y, position.y));
            m_PlaneBoxMax.Set(Mathf.Max(m_PlaneBoxMax.x, position.x), Mathf.Max(m_PlaneBoxMax.y, position.y));
        }
    }

    /// <summary>
    /// Inclusive test against the stored box: a position exactly on an edge or corner counts as
    /// inside. The box must first be set by CalculateBoundingBox or hold serialized values.
    /// </summary>
    public bool BoundingBoxContains(Transform otherTransform)
    {
        Vector2 position = TSMath.Vector3_To_Vector2(otherTransform.position);
        if (position.x >= m_PlaneBoxMin.x && position.y >= m_PlaneBoxMin.y &&
            position.x <= m_PlaneBoxMax.x && position.y <= m_PlaneBoxMax.y )
        {
            return true;
        }

        return false;
    }
}
