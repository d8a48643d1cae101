using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Sits on the GameEngine object. Finds the rooms (GamePlanes) of the loaded level, puts each
/// GameObject2D on the plane it lies in and keeps the current plane: only that one is shown, and
/// the HUD and the cameras are told of every change.
/// </summary>
public class GamePlaneManager : MonoBehaviour
{
    private List<GamePlane> m_GamePlanes = new List<GamePlane>();
    private GamePlane m_CurrentGamePlane;
    private bool m_bIsTransitioningToNewPlane = false;

    public GamePlane CurrentGamePlane { get { return m_CurrentGamePlane; } }
    public bool IsTransitioningToNewPlane { get { return m_bIsTransitioningToNewPlane; } }

    public IEnumerable<GamePlane> GamePlanes
    {
        get
        {
            FindGamePlanes();
            return m_GamePlanes;
        }
    }

    void Start()
    {
        SetupLevel();
    }

    void OnLevelWasLoaded(int level)
    {
        SetupLevel();
    }

    /// <summary>
    /// Runs before the level's Start calls. The plane holding the spider (else the first plane)
    /// becomes current. Spiders register themselves in Init; every other GameObject2D is placed
    /// here, before the other planes are hidden so that their objects are still found and hide
    /// with them.
    /// </summary>
    void SetupLevel()
    {
        m_CurrentGamePlane = null;
        m_bIsTransitioningToNewPlane = false;
        FindGamePlanes();
        if (m_GamePlanes.Count == 0)
            return;

        GamePlane start_plane = null;
        GameObject spider = GameObject.FindGameObjectWithTag("Spider");
        if (spider != null)
            start_plane = GetPlaneByWorldTransform(spider.transform);
        if (start_plane == null)
            start_plane = m_GamePlanes[0];
        SetCurrentGamePlane(start_plane, false);

        foreach (GameObject2D go2D in FindObjectsOfType<GameObject2D>())
        {
            if (!(go2D is Spider))
                RegisterGameObject2DWithGamePlane(go2D, false);
        }
        foreach (GamePlane plane in m_GamePlanes)
        {
            if (plane != start_plane)
                plane.NotifyIsCurrent(false);
        }
    }

    /// <summary>
    /// The list outlives the level: it is rebuilt when empty or once a level load has destroyed its
    /// planes. Hidden planes are inactive and could not be found again, so it is not rebuilt
    /// otherwise. Bounding boxes are taken while the planes are still active.
    /// </summary>
    void FindGamePlanes()
    {
        if (m_GamePlanes.Count > 0 && !m_GamePlanes.Exists(plane => plane == null))
            return;

        m_GamePlanes.Clear();
        m_GamePlanes.AddRange(FindObjectsOfType<GamePlane>());
        foreach (GamePlane plane in m_GamePlanes)
            plane.CalculateBoundingBox();
    }

    /// <summary>
    /// The plane the transform is parented under, else the plane its position lies in.
    /// </summary>
    public GamePlane GetPlaneByWorldTransform(Transform world_transform)
    {
        FindGamePlanes();
        foreach (GamePlane plane in m_GamePlanes)
        {
            if (world_transform.IsChildOf(plane.transform))
                return plane;
        }
        return GetPlaneByWorldLocation(world_transform.position);
    }

    /// <summary>
    /// The current plane when its bounding box holds the location, else the first plane that
    /// does; null outside every plane.
    /// </summary>
    public GamePlane GetPlaneByWorldLocation(Vector3 location)
    {
        FindGamePlanes();
        if (m_CurrentGamePlane != null && BoxContains(m_CurrentGamePlane, location))
            return m_CurrentGamePlane;
        foreach (GamePlane plane in m_GamePlanes)
        {
            if (BoxContains(plane, location))
                return plane;
        }
        return null;
    }

    bool BoxContains(GamePlane plane, Vector3 location)
    {
        return location.x >= plane.m_PlaneBoxMin.x && location.y >= plane.m_PlaneBoxMin.y &&
            location.x <= plane.m_PlaneBoxMax.x && location.y <= plane.m_PlaneBoxMax.y;
    }

    /// <summary>
    /// Puts obj on its plane: the one already set on it, else the one it lies in, else the current
    /// plane. With bMakeCurrent that plane becomes the current one.
    /// </summary>
    public void RegisterGameObject2DWithGamePlane(GameObject2D obj, bool bMakeCurrent)
    {
        GamePlane plane = obj.CurrentGamePlane;
        if (plane == null)
            plane = GetPlaneByWorldTransform(obj.transform);
        if (plane == null)
            plane = m_CurrentGamePlane;

        obj.SetCurrentGamePlane(plane);

        if (bMakeCurrent && plane != m_CurrentGamePlane)
        {
            PrepareForTransition(plane, false);
            SetCurrentGamePlane(plane, false);
        }
    }

    /// <summary>
    /// Starts a change of plane; IsTransitioningToNewPlane holds until SetCurrentGamePlane. With
    /// bWithSpiders the spiders are moving to the new plane and keep still and hidden meanwhile.
    /// </summary>
    public void PrepareForTransition(GamePlane newPlane, bool bWithSpiders)
    {
        m_bIsTransitioningToNewPlane = true;
        if (bWithSpiders)
        {
            foreach (Spider spider in GameEngine.Singleton.CurrentLevelData.AllSpiders)
                spider.NotifyGamePlaneTransition(true);
        }
    }

    /// <summary>
    /// Ends the transition and makes newPlane current: the old plane is hidden, the new one shown,
    /// the HUD told and every camera reloads its properties from the new plane. When the spiders
    /// came along (bWithSpiders), the camera areas of the old room no longer hold them.
    /// </summary>
    public void SetCurrentGamePlane(GamePlane newPlane, bool bWithSpiders)
    {
        m_bIsTransitioningToNewPlane = false;
        CameraManager[] camera_managers = FindObjectsOfType<CameraManager>();
        if (bWithSpiders)
        {
            foreach (Spider spider in GameEngine.Singleton.CurrentLevelData.AllSpiders)
                spider.NotifyGamePlaneTransition(false);
            foreach (CameraManager camera_manager in camera_managers)
                camera_manager.NotifyExitAllSpecialAreas();
        }

        if (newPlane == m_CurrentGamePlane)
            return;

        GamePlane old_plane = m_CurrentGamePlane;
        m_CurrentGamePlane = newPlane;
        if (old_plane != null)
            old_plane.NotifyIsCurrent(false);
        newPlane.NotifyIsCurrent(true);

        HUDManager.Singleton.NotifyGamePlaneChanged(newPlane);
        if (GameEngine.GetCurrentSceneType() == SceneType.GAME_LEVEL)
            HUDManager.Singleton.InGameHUD.m_GamePlaneCompass.SetCompassDirection(newPlane.compass_direction, false);
        foreach (CameraManager camera_manager in camera_managers)
            camera_manager.UpdatePropertiesForGamePlane();
    }

    public void NotifyMemoryWarningReceived()
    {
        Debug.Log("GamePlaneManager / memory warning: collecting garbage");
        System.GC.Collect();
    }
}
