using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The level's own data, on the object tagged "GameLevel": its HUD state, rank thresholds and game
/// mode, the spiders and edible insects in it, its play time, and the area around the camera in
/// which things stay active (LOD).
/// </summary>
public class LevelData : MonoBehaviour
{
    public HUDState HUDStateForLevel = HUDState.HUD_InGame_Standard;
    public bool ShouldShowHUD = true;
    public RankConditions LevelRankConditions = new RankConditions();

    /// <summary>
    /// Size of the LOD area, centred on the main camera, in world units.
    /// </summary>
    public float LODAreaWidth = 30.0f;
    public float LODAreaHeight = 20.0f;
    public float CameraWideLODAreaWidth = 20.0f;

    private List<Spider> m_AllSpiders = new List<Spider>();
    private List<Insect> m_EdibleInsects = new List<Insect>();
    private HashSet<GamePlane> m_VisitedGamePlanes = new HashSet<GamePlane>();
    private float m_LevelTime = 0.0f;
    private bool m_bLevelComplete = false;

    /// <summary>
    /// The mode on this object, unless a mode carried over from the previous level replaces it
    /// (GameMode.OnLevelWasLoaded).
    /// </summary>
    public GameMode CurrentGameMode { get; set; }

    public List<Spider> AllSpiders { get { return m_AllSpiders; } }

    /// <summary>
    /// Seconds of game time since the level started, until it completes.
    /// </summary>
    public float LevelTime { get { return m_LevelTime; } }

    void Awake()
    {
        // Set before any spider's Start reads the mode's silk counts.
        CurrentGameMode = GetComponent<GameMode>();
    }

    void Start()
    {
        if (CurrentGameMode != null)
        {
            CurrentGameMode.InitLevelData(this);
        }
    }

    void Update()
    {
        if (!m_bLevelComplete)
        {
            m_LevelTime += Time.deltaTime;
        }
    }

    public bool IsCoopMode()
    {
        return m_AllSpiders.Count > 1;
    }

    public bool IsLevelComplete()
    {
        return m_bLevelComplete;
    }

    /// <summary>
    /// Called when the level is completed or left. Runs once: settles the final score and adds the
    /// play time to the current save slot.
    /// </summary>
    public void NotifyLevelComplete()
    {
        if (m_bLevelComplete)
        {
            return;
        }
        m_bLevelComplete = true;

        if (CurrentGameMode != null)
        {
            CurrentGameMode.CalculateFinalLevelScore();
        }

        SaveManager.Singleton.CurrentSession.TotalGameTime += m_LevelTime;
    }

    /// <summary>
    /// Drops every reference to the level's objects before the level unloads.
    /// </summary>
    public void Clear()
    {
        m_AllSpiders.Clear();
        m_EdibleInsects.Clear();
        m_VisitedGamePlanes.Clear();
    }

    #region Spiders

    public void RegisterSpider(Spider spider)
    {
        if (!m_AllSpiders.Contains(spider))
        {
            m_AllSpiders.Add(spider);
        }
    }

    public void UnregisterSpider(Spider spider)
    {
        m_AllSpiders.Remove(spider);
    }

    /// <summary>
    /// The first visit of a plane marked for tracking goes to analytics.
    /// </summary>
    public void NotifySpiderVisitedGamePlane(GamePlane plane)
    {
        if (m_VisitedGamePlanes.Add(plane) && plane.trackAnalyticsVisitedPlane)
        {
            Metrics.SendEvent("SpiderVisitedGamePlane:" + plane.GetLevelQualifiedPlaneName());
        }
    }

    #endregion

    #region Insects

    public void AddToEdibleList(Insect insect)
    {
        if (!m_EdibleInsects.Contains(insect))
        {
            m_EdibleInsects.Add(insect);
        }
    }

    public void RemoveFromEdibleList(Insect insect)
    {
        m_EdibleInsects.Remove(insect);
    }

    public List<Insect> GetAllEdibleInsects()
    {
        return m_EdibleInsects;
    }

    /// <summary>
    /// When the last insect of the level is gone, the level is clear.
    /// </summary>
    public void NotifyInsectDestroyed(Insect insect)
    {
        if (CurrentGameMode == null)
        {
            return;
        }

        foreach (Insect other in FindObjectsOfType<Insect>())
        {
            if (other != insect)
            {
                return;
            }
        }
        CurrentGameMode.NotifyLevelClear();
    }

    #endregion

    #region LOD

    public bool IsOutsideCameraWideLODArea(float x)
    {
        return Mathf.Abs(x - Camera.main.transform.position.x) > CameraWideLODAreaWidth * 0.5f;
    }

    public bool IsOutsideLODArea(Vector3 position)
    {
        Vector3 centre = Camera.main.transform.position;
        return Mathf.Abs(position.x - centre.x) > LODAreaWidth * 0.5f
            || Mathf.Abs(position.y - centre.y) > LODAreaHeight * 0.5f;
    }

    /// <summary>
    /// A box is outside only when no part of it is inside.
    /// </summary>
    public bool IsOutsideLODArea(BoxCollider2D box)
    {
        Bounds bounds = box.bounds;
        Vector3 centre = Camera.main.transform.position;
        return bounds.max.x < centre.x - LODAreaWidth * 0.5f || bounds.min.x > centre.x + LODAreaWidth * 0.5f
            || bounds.max.y < centre.y - LODAreaHeight * 0.5f || bounds.min.y > centre.y + LODAreaHeight * 0.5f;
    }

    #endregion

    /// <summary>
    /// "h:mm:ss" with hours, else "m:ss".
    /// </summary>
    public static string TimeToFormattedString(float seconds, bool bShowHours)
    {
        int total_seconds = (int)seconds;
        if (bShowHours)
        {
            return string.Format("{0}:{1:00}:{2:00}", total_seconds / 3600, (total_seconds / 60) % 60, total_seconds % 60);
        }
        return string.Format("{0}:{1:00}", total_seconds / 60, total_seconds % 60);
    }
}
