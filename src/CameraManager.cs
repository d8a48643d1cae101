/*
 * Runs one camera. It keeps a list of CameraBehavior components and, when one reports itself
 * active, disables every other registered one. It chooses camera properties from three sources:
 * the current game plane's defaults, the shift areas the camera is in, or an explicit override. It
 * turns target positions into clamped camera positions set back CurrentDistance from the plane. In
 * coop levels the player-one manager enables a CoopCameraManager, and per-player lookups go
 * through it. Each LateUpdate rebuilds the transform from BasePosition plus the rock and shake
 * offsets.
 */
using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("Camera/Camera Manager")]
public class CameraManager : MonoBehaviour
{
    [HideInInspector]
    public CoopCameraManager coop_camera_manager;

    public CameraBehavior current_behavior;
    public CameraBehavior initial_behavior;

    /// <summary>
    /// Taken from the current game plane in UpdatePropertiesForGamePlane and null until then.
    /// GetCurrentCameraProperties falls back to it.
    /// </summary>
    private CameraProperties m_DefaultProps;
    private CameraProperties m_LevelCompleteProps;
    /// <summary>
    /// Set by SetCameraPropertyOverride. When non-null it wins over both the shift areas and the
    /// defaults in GetCurrentCameraProperties.
    /// </summary>
    private CameraProperties m_OverrideProps;

    private List<CameraBehavior> camera_behaviors = new List<CameraBehavior>();
    /// <summary>
    /// Shift areas currently entered, in entry order and without duplicates.
    /// GetCurrentCameraProperties uses the last entry.
    /// </summary>
    private List<CameraShiftArea> m_OverrideAreas = new List<CameraShiftArea>();

    /// <summary>
    /// Stays at kDefaultDPI unless Screen.dpi reports more than 1; Unity reports 0 when it cannot
    /// tell.
    /// </summary>
    private float m_ScreenDPI = kDefaultDPI;
    private float m_ScreenHeightInches;
    /// <summary>
    /// Screen height in inches divided by kiPhoneHeightInches, capped at kStandaloneZoomFactor.
    /// AdjustDistanceForDevice multiplies distances by it.
    /// </summary>
    private float m_PhysicalSizeFactor;
    private float m_DPIFactor = 1.0f;

    /// <summary>
    /// How far the clamp methods pull the camera back along -Z. Below 0.0001 it counts as unset,
    /// and UpdatePropertiesForGamePlane then fills it.
    /// </summary>
    private float m_CurrentDistance;
    public float PhysicalSizeFactor { get { return m_PhysicalSizeFactor; } }
    public float DPIFactor { get { return m_DPIFactor; } }
    public float CurrentDistance { get { return m_CurrentDistance; } set { m_CurrentDistance = value; } }

    public GameObject CameraShakeProfileRoot;
    protected GamePlaneManager gamePlaneManager;
    /// <summary>
    /// Cleared at the start of each ClampTargetForGamePlane call and set when either axis was moved
    /// by the clamp.
    /// </summary>
    public bool bJustClamped = false; // used by CameraProperties.FreezePredictionMoveRight and FreezePredictionMoveLeft
    /// <summary>
    /// Final multiplier in AdjustDistanceForDevice; at 1 it changes nothing.
    /// </summary>
    private float DEBUG_distance_offset_scalar = 1.0f;
    /// <summary>
    /// Upper cap on PhysicalSizeFactor in UpdateDPI, so large screens do not scale distances past
    /// this value.
    /// </summary>
    public float kStandaloneZoomFactor = 1.0f;

    /// <summary>
    /// UpdateDPI runs first so PhysicalSizeFactor is ready. Behaviors are registered before
    /// AssociateWithSpider so each one receives Player1's spider.
    /// </summary>
    public void Awake()
    {
        // Get DPI and screen size info ....
        UpdateDPI();

        // The editor-placed position, which LateUpdate restores every frame before adding offsets.
        BasePosition = this.transform.position;

        if (initial_behavior != null)
            initial_behavior.enabled = true;

        // Passing true includes behaviors on inactive children, so they can still be disabled and
        // told about spiders.
        CameraBehavior[] behaviors = gameObject.GetComponentsInChildren<CameraBehavior>(true);
        foreach (CameraBehavior behavior in behaviors)
        {
            RegisterCameraBehavior(behavior);
        }

        // Needs MultiPlayerManager.Singleton and its Player1 to exist during Awake.
        AssociateWithSpider(MultiPlayerManager.Singleton.Player1.spider);

        coop_camera_manager = GetComponent<CoopCameraManager>();

        string debug_string = string.Empty;
        debug_string += "***** CAMERA MANAGER INIT *****\n";
        debug_string += "Screen size:  " + Screen.width + " / " + Screen.height + "\n";
        // Expects a scene object tagged tk2dCamera that carries a tk2dCamera component.
        debug_string += "tk2dCamera ZoomFactor:  " + GameObject.FindGameObjectWithTag("tk2dCamera").GetComponent<tk2dCamera>().ZoomFactor + "\n";
        debug_string += "Screen Size Category:  " + CameraProperties.GetScreenSizeCategory() + "\n";
        Debug.Log(debug_string);

        // Zero, so LateUpdate adds no rock offset until something sets one.
        PositionRock = Vector3.zero;
    }

    /// <summary>
    /// Points the follow behavior on this object at the spider. The condition reduces to "target
    /// differs from spider", and nothing happens when there is no follow behavior.
    /// </summary>
    public void RegisterSpider(Spider spider)
    {
        CameraBehavior_FollowSpider behavior = GetComponent<CameraBehavior_FollowSpider>();
        if (behavior)
        {
            if (behavior.target_object == null || (behavior.target_object != null && behavior.target_object != spider))
            {
                behavior.target_object = spider;
            }
        }
    }

    public void RegisterCameraBehavior(CameraBehavior behavior)
    {
        // Duplicates are ignored, so registering twice is harmless.
        if (camera_behaviors.Contains(behavior)) return;

        camera_behaviors.Add(behavior);
    }

    /// <summary>
    /// Each frame this first checks coop, then handles a finished behavior by enabling its
    /// next_behavior or, failing that, the follow behavior. current_behavior is not reassigned
    /// here.
    /// </summary>
    public void Update()
    {
        UpdateCoopCameras();

        // Handle Cinematic camera script completion when in the script behavior
        if (current_behavior != null && current_behavior.IsFinished())
        {
            // Held so the finished behavior's activate_when_done object can be switched on after
            // the handoff.
            CameraBehavior was_script = current_behavior;
            if (current_behavior.next_behavior != null)
            {
                // move to the next camera behavior to follow script complete
                current_behavior.next_behavior.enabled = true;
            }
            else
            {
                // no specific follow behavior, go to spider following
                 CameraBehavior_FollowSpider cb_follow = GetComponent<CameraBehavior_FollowSpider>();
                 if (cb_follow)
                 {
                    cb_follow.enabled = true;
                 }
            }

            if (was_script.activate_when_done != null)
            {
                was_script.activate_when_done.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Falls back to spider following by enabling the follow behavior, whatever is current; does
    /// nothing if there is none.
    /// </summary>
    public void CancelActiveCinematicCamera()
    {
        CameraBehavior_FollowSpider cb_follow = GetComponent<CameraBehavior_FollowSpider>();
        if (cb_follow)
        {
            cb_follow.enabled = true;
        }
    }

    /// <summary>
    /// Example: height 480 at 326 dpi gives 1.472 inches; 1.472 / 1.963 = 0.75, so
    /// PhysicalSizeFactor is 0.75 and DPIFactor is 326 / 163 = 2. A 1536-pixel screen at 264 dpi
    /// gives a ratio of 2.96, which is capped at kStandaloneZoomFactor.
    /// </summary>
    void UpdateDPI()
    {
        float dpi = Screen.dpi;
        if (dpi > 1.0f)
        {
            m_ScreenDPI = dpi;
        }

        m_ScreenHeightInches = Screen.height / m_ScreenDPI;
        m_PhysicalSizeFactor = Mathf.Min(kStandaloneZoomFactor, m_ScreenHeightInches / kiPhoneHeightInches);

        m_DPIFactor = m_ScreenDPI / kDefaultDPI;
    }

    /// <summary>
    /// Records the active behavior and disables every other registered one; behaviors that were
    /// never registered are untouched. If the behavior belongs to a different game plane, the plane
    /// manager switches to it and the properties are refreshed.
    /// </summary>
    public void NotifyCameraBehaviorActive(CameraBehavior _active_behavior)
    {
        // Looked up lazily because GameEngine.Singleton may not be ready during Awake.
        if(gamePlaneManager == null)
            gamePlaneManager = GameEngine.Singleton.GetComponent<GamePlaneManager>();

        current_behavior = _active_behavior;
        foreach (CameraBehavior cam_behavior in camera_behaviors)
        {
            if (cam_behavior != current_behavior)
            {
                cam_behavior.enabled = false;
            }
        }

        if (current_behavior.AssociatedGamePlane != null && current_behavior.AssociatedGamePlane != gamePlaneManager.CurrentGamePlane)
        {
            gamePlaneManager.PrepareForTransition(current_behavior.AssociatedGamePlane, false);
            gamePlaneManager.SetCurrentGamePlane(current_behavior.AssociatedGamePlane, false);

            NotifyGamePlaneChange();
        }
    }

    public CameraProperties GetDefaultCameraProperties() { return m_DefaultProps; }
    /// <summary>
    /// Precedence is override, then the last entered shift area, then the defaults. Example: after
    /// entering A and then B with no override, B's properties are returned. Before any plane is
    /// loaded this can return null.
    /// </summary>
    public CameraProperties GetCurrentCameraProperties()
    {
        CameraProperties props = m_DefaultProps;

        if (m_OverrideAreas.Count > 0)
        {
            // the last area will always be the most constraining
            CameraShiftArea shift_area = m_OverrideAreas[m_OverrideAreas.Count - 1];
            props = shift_area.m_CameraProperties;
        }

        if (m_OverrideProps != null)
        {
            props = m_OverrideProps;
        }

        return props;
    }

    /// <summary>
    /// props refers to the plane's default CameraProperties component itself, so any merge state
    /// builds up on that shared object until ResetMergedCameraProperties is called. With coop off,
    /// only the last shift area is merged.
    /// </summary>
    public CameraProperties GetMergedCameraProperties()
    {
        CameraProperties props = m_DefaultProps;

        if (coop_camera_manager != null && coop_camera_manager.enabled == true)
        {
            // The default case.
            // For each camera properties override, adjust the default or current properties by that amount so both are visible at all times.
            CameraManager C_one = GetCameraManagerForPlayer(1);
            CameraManager C_two = GetCameraManagerForPlayer(2);

            foreach (CameraShiftArea shift_area in C_one.m_OverrideAreas)
            {
                props.MergeCameraProperties(shift_area.m_CameraProperties);
            }
            foreach (CameraShiftArea shift_area in C_two.m_OverrideAreas)
            {
                props.MergeCameraProperties(shift_area.m_CameraProperties);
            }

            return props;
        }
        else
        {
            if (m_OverrideAreas.Count > 0)
            {
                // a bit of an edge case.  The last area will always be the most constraining one to merge, as we aren't doing a coop game.
                CameraShiftArea shift_area = m_OverrideAreas[m_OverrideAreas.Count - 1];
                props.MergeCameraProperties(shift_area.m_CameraProperties);
            }

            return props;
        }
    }

    public void ResetMergedCameraProperties()
    {
        // The same default component that GetMergedCameraProperties merges into.
        CameraProperties props = m_DefaultProps;

        props.ResetMergedCameraProperties();
    }

    void NotifyGamePlaneChange()
    {
        if (coop_camera_manager != null && coop_camera_manager.enabled == true)
            return;  // The coop camera manager will handle this.

        UpdatePropertiesForGamePlane();
    }

    /// <summary>
    /// Loads the current plane's default and level-complete properties. The distance is initialized
    /// only while it is still unset, so later plane changes keep the current distance. Example:
    /// FollowDistance 20 at a factor of 0.75 gives 15, which a MaxCameraDistance of 12 caps to 12.
    /// </summary>
    public void UpdatePropertiesForGamePlane()
    {
        if (gamePlaneManager == null)
            gamePlaneManager = GameEngine.Singleton.GetComponent<GamePlaneManager>();

        GamePlane cur_plane = gamePlaneManager.CurrentGamePlane;
        m_DefaultProps = cur_plane.camera_properties;
        m_LevelCompleteProps = cur_plane.level_complete_properties;

        if (CurrentDistance < 0.0001f)
        {
            CurrentDistance = AdjustDistanceForDevice(m_DefaultProps.FollowDistance);
            CurrentDistance = Mathf.Min(CurrentDistance, m_DefaultProps.MaxCameraDistance);
        }
    }

    public CameraProperties GetLevelCompleteCameraProperties()
    {
        // Unity's null check: falls back to the defaults when the plane has no level-complete
        // properties.
        if (m_LevelCompleteProps)
            return m_LevelCompleteProps;

        return m_DefaultProps;
    }

    /// <summary>
    /// Duplicates are rejected, so a single exit call fully removes an area.
    /// </summary>
    public void NotifyEnterSpecialArea(CameraShiftArea shift_area)
    {
        if (m_OverrideAreas.Contains(shift_area))
            return;

        m_OverrideAreas.Add(shift_area);
    }

    public void NotifyExitSpecialArea(CameraShiftArea shift_area)
    {
        // Removing an area that is not in the list does nothing.
        m_OverrideAreas.Remove(shift_area);
    }

    public void NotifyExitAllSpecialAreas()
    {
        m_OverrideAreas.Clear();
    }

    public void SetCameraPropertyOverride(CameraProperties props) { m_OverrideProps = props; }

    /// <summary>
    /// Shrinks the clamp rectangle by half the visible extent at CurrentDistance, so the view edges
    /// stay inside the bounds. Example: a distance of 10 with a 60 degree FOV gives tan 0.577,
    /// height 11.55 and, at aspect 1.5, width 17.32. With x bounds 0..30 the centre is limited to
    /// 8.66..21.34, so a target x of 25 becomes 21.34 and bJustClamped is set.
    /// </summary>
    public Vector3 ClampTargetForGamePlane(Vector3 target_position, GamePlane game_plane, Vector2 clamp_min, Vector2 clamp_max, bool bNoClampJustAdjustDistance = false)
    {
        bJustClamped = false;

        // Ignores the plane and the bounds; the result is the target's x and y with z =
        // -CurrentDistance.
        if (bNoClampJustAdjustDistance == true)
        {
            // If there is no clamping, all we need to do is adjust our distance and z position appropriately.
            target_position = new Vector3(target_position.x, target_position.y, 0.0f);
            target_position -= Vector3.forward * CurrentDistance;
            return target_position;
        }

        Vector2 target_local_pos = CameraProperties.WorldToLocalPosition(game_plane, target_position);

        float height = 2.0f * CurrentDistance * FOVTangent;
        float width = height * GetComponent<Camera>().aspect;
        float half_width = width * 0.5f;
        float half_height = height * 0.5f;
        float clamp_min_x = clamp_min.x + half_width;
        float clamp_max_x = clamp_max.x - half_width;
        float clamp_min_y = clamp_min.y + half_height;
        float clamp_max_y = clamp_max.y - half_height;
        float clamped_x = Mathf.Clamp(target_local_pos.x, clamp_min_x, clamp_max_x);
        float clamped_y = Mathf.Clamp(target_local_pos.y, clamp_min_y, clamp_max_y);

        // Checked before the centering step below, so a region that is too small still reports
        // clamping when Mathf.Clamp moved the value.
        if (clamped_x != target_local_pos.x)
        {
            bJustClamped = true;
        }
        if (clamped_y != target_local_pos.y)
        {
            bJustClamped = true;
        }
        // Example: x bounds 0..10 with a view 17.32 wide give min 8.66 and max 1.34, so x is set
        // to 5, the region's middle.
        if (clamp_min_x >= clamp_max_x)
        {
            // we'll just position the camera dead center, since the region is too small (think Mars!)
            clamped_x = (clamp_min_x + clamp_max_x) * 0.5f;
        }
        if (clamp_min_y >= clamp_max_y)
        {
            // we'll just position the camera dead center, since the region is too small (think Mars!)
            clamped_y = (clamp_min_y + clamp_max_y) * 0.5f;
        }

        // finish target_position
        Vector2 clamped_local_pos = new Vector2(clamped_x, clamped_y);
        // Converts back to world space; the step after it moves the point CurrentDistance back
        // along -Z.
        target_position = CameraProperties.LocalToWorldPosition(game_plane, clamped_local_pos);

        // we should make sure we actually set our distance ....
        target_position -= Vector3.forward * CurrentDistance;

        return target_position;
    }
    
    // debug ... if we don't want to clamp ....
    public Vector3 AdjustTargetForCurrentDistance(Vector3 target_position, GamePlane game_plane)
    {
        // Same as the clamp path but without any bounds: a round trip through plane-local
        // coordinates, then set back by CurrentDistance.
        Vector2 target_local_pos = CameraProperties.WorldToLocalPosition(game_plane, target_position);
        target_position = CameraProperties.LocalToWorldPosition(game_plane, target_local_pos);

        // we should make sure we actually set our distance ....
        target_position -= Vector3.forward * CurrentDistance;

        return target_position;
    }

    /// <summary>
    /// The doubling and halving through FOVTangent cancel out, so the result is target_distance ×
    /// PhysicalSizeFactor × the scalar; for example 20 × 0.75 = 15.
    /// </summary>
    public float AdjustDistanceForDevice(float target_distance)
    {
        // Calculate height of visible area at given distance with current FOV
        float height = 2.0f * target_distance * FOVTangent;
        float adjusted_height = height * PhysicalSizeFactor;
        target_distance = adjusted_height * 0.5f / FOVTangent;

        target_distance *= DEBUG_distance_offset_scalar;

        return target_distance;
    }

    /// <summary>
    /// Works out to target_distance × letterbox aspect ÷ Camera.main's aspect; for example 10 ×
    /// 2.35 / 1.78 ≈ 13.2. Needs HUDManager.Singleton and its letterbox.
    /// </summary>
    public float AdjustDistanceForLetterbox(float target_distance)
    {
        float cur_aspect = Camera.main.aspect;
        float new_aspect = HUDManager.Singleton.m_Letterbox.target_aspect_ratio;

        float aspect_diff = new_aspect / cur_aspect;
        // Calculate height of visible area at given distance with current FOV
        float fov_tan = FOVTangent;

        float height = 2.0f * target_distance * fov_tan;
        float adjusted_height = height * aspect_diff;
        target_distance = adjusted_height * 0.5f / fov_tan;

        return target_distance;
    }

    /// <summary>
    /// Switches only between follow and free look; with any other behavior current it does nothing.
    /// It is ignored during a BlockFreeLook window.
    /// </summary>
    public void ToggleCameraFreeLook()
    {
        if (Time.time < free_look_blocked_until)
            return;

        CameraBehavior_FreeLook free_look = GetComponent<CameraBehavior_FreeLook>();
        CameraBehavior_FollowSpider follow = GetComponent<CameraBehavior_FollowSpider>();

        if (current_behavior == follow)
        {
            free_look.enabled = true;
        }
        else if (current_behavior == free_look)
        {
            follow.enabled = true;
        }
    }

    /// <summary>
    /// Immediate cancellation enables follow at once; otherwise free look is asked to exit on its
    /// own timing. The check matches the exact type, so subclasses do not count.
    /// </summary>
    public void CancelFreeLook(bool bImmediate)
    {
        if (Time.time < free_look_blocked_until)
            return;

        if (current_behavior.GetType() == typeof(CameraBehavior_FreeLook))
        {
            if (bImmediate)
            {
                CameraBehavior_FollowSpider follow = GetComponent<CameraBehavior_FollowSpider>();
                follow.enabled = true;
            }
            else
            {
                CameraBehavior_FreeLook free_look = GetComponent<CameraBehavior_FreeLook>();
                free_look.ExitBehaviorSoon();
            }
        }
    }

    /// <summary>
    /// Example: block_time 2 at Time.time 10 blocks until 12. The initial -1 never blocks.
    /// </summary>
    public void BlockFreeLook(float block_time) { free_look_blocked_until = Time.time + block_time; }

    public bool DoesCameraBlockSpiderMovement()
    {
        // Requires a current behavior; it is null until one reports active, unless set in the
        // inspector.
        return current_behavior.DoesCameraBlockSpiderMovement();
    }

    public bool IsInFreeLook()
    {
        return current_behavior.GetType() == typeof(CameraBehavior_FreeLook);
    }

    // These are basically constants.
    public float FOVTangent
    {
        get
        {
            // Computed from the Camera's fieldOfView on first read and cached, so later FOV
            // changes are not picked up. Example: 60 degrees gives tan 30 ≈ 0.577.
            if (s_FOVTangent < 0.0001f)
            {
                s_FOVTangent = Mathf.Tan(GetComponent<Camera>().fieldOfView * 0.5f * Mathf.Deg2Rad);
            }

            return s_FOVTangent;
        }
    }

    public float GetCameraDistanceForTargetHeight(float target_height)
    {
        // Inverse of height = 2 × distance × tan. Example: height 11.55 at tan 0.577 gives a
        // distance of 10.
        float calculated_distance = target_height / (2.0f * FOVTangent);
        return calculated_distance;      
    }

    public float GetCameraDistanceForTargetWidth(float target_width)
    {
        // Converts the width to a height using this camera's aspect, then solves for distance.
        float camera_corrected_height = target_width / GetComponent<Camera>().aspect;
        return GetCameraDistanceForTargetHeight(camera_corrected_height);
    }

    /// <summary>
    /// Uses the aspect ratio passed in, not the camera's own.
    /// </summary>
    public float GetCameraWidthForTargetDistance(float target_distance, float target_aspect_ratio)
    {
        float height = 2.0f * target_distance * FOVTangent;
        float width = height * target_aspect_ratio;
        return width;
    }

    public void NotifyIsPlayerTwoCamera()
    {
        // Makes UpdateCoopCameras skip this manager.
        IsPlayerTwoCamera = true;
    }

    public bool IsPlayingCinematic()
    {
        if (current_behavior != null)
        {
            return current_behavior.is_cinematic_camera;
        }
        return false;
    }

    public void AssociateWithSpider(Spider S)
    {
        // Every registered behavior, enabled or not, receives the spider.
        foreach (CameraBehavior cam_behavior in camera_behaviors)
        {
            cam_behavior.NotifySpider(S);
        }
    }

    /// <summary>
    /// Only the player-one manager acts. It enables the coop manager in coop levels and never
    /// disables it here.
    /// </summary>
    void UpdateCoopCameras()
    {
        if (IsPlayerTwoCamera == true) 
            return;  // This update only needs to get done once, by the CameraManager associated with Player 1.
        LevelData curLevel = GameEngine.Singleton.CurrentLevelData;
        if (curLevel == null || curLevel.IsCoopMode() == false)
            return;

        if (coop_camera_manager != null && coop_camera_manager.enabled == false)
            coop_camera_manager.enabled = true;  // We don't need the IsPlayerTwoCamera check here, because classes start with enabled = true.
    }

    public void CopyCameraStuffToCameraTwo()
    {
        CameraManager cameraOne = GetCameraManagerForPlayer(1);
        CameraManager cameraTwo = GetCameraManagerForPlayer(2);
        // Copies only once: when player one has a shake root and player two does not. Profiles on
        // inactive children of camera one are skipped.
        if (cameraOne.CameraShakeProfileRoot != null && cameraTwo.CameraShakeProfileRoot == null)
        {
            GameObject root = new GameObject("CameraShakeProfileRoot COPY");
            root.transform.parent = cameraTwo.transform;
            cameraTwo.CameraShakeProfileRoot = root;

            CameraShakeProfile[] shake_profiles = cameraOne.GetComponentsInChildren<CameraShakeProfile>();
            foreach (CameraShakeProfile profileOne in shake_profiles)
            {
                CameraShakeProfile profileTwo = cameraTwo.CameraShakeProfileRoot.AddComponent<CameraShakeProfile>();
                profileTwo.CopyData(profileOne);
            }
        }
    }

    public CameraManager GetCameraManagerForPlayer(int player_id)
    {
        // Without an enabled coop manager, every player id maps to this manager.
        if (coop_camera_manager == null || coop_camera_manager.enabled == false)
            return this;  // The default case

        return coop_camera_manager.GetCameraManagerForPlayer(player_id);
    }

    public CameraManager GetCameraManagerForSpider(Spider S)
    {
        if (coop_camera_manager == null || coop_camera_manager.enabled == false)
            return this;  // The default case

        return coop_camera_manager.GetCameraManagerForSpider(S);
    }

    public CameraManager GetActiveCameraManagerForSpider(Spider S)
    {
        // Only split screen gives each spider its own camera; otherwise player one's manager is
        // returned.
        if (coop_camera_manager && coop_camera_manager.enabled == true && coop_camera_manager.bIsSplitScreenEnabled == true)
            return GetCameraManagerForSpider(S);

        return GetCameraManagerForPlayer(1);
    }

    void LateUpdate()
    {
        // Rebuilt from BasePosition each frame, so rock and shake offsets never add up across
        // frames.
        this.transform.position = BasePosition;

        Vector3 target_shake = Vector3.zero;
        CameraShakeProfile[] shake_profiles = gameObject.GetComponentsInChildren<CameraShakeProfile>();
        foreach (CameraShakeProfile shake_profile in shake_profiles)
        {
            Vector2 shake_location_offset =  shake_profile.GetShakeLocationOffset();
            // The shake's x and y come from the location offset and its z from the distance
            // offset, summed over every profile.
            target_shake += new Vector3(shake_location_offset.x, shake_location_offset.y, shake_profile.GetShakeDistanceOffset());
        }

        this.transform.position += PositionRock;
        this.transform.position += target_shake;
    }

    public void TriggerShake(ShakeType shake_id, Vector2 initial_direction)
    {
        // Passing true includes inactive children. Every profile with a matching ShakeID is
        // started with the given direction.
        CameraShakeProfile[] shake_profiles = gameObject.GetComponentsInChildren<CameraShakeProfile>(true);
        foreach (CameraShakeProfile shake_profile in shake_profiles)
        {
            if (shake_profile.ShakeID == shake_id)
            {
                shake_profile.SetInitialDirection(initial_direction);
                shake_profile.enabled = true;
            }
        }
    }

    /// <summary>
    /// The first call snaps to the props value; later calls move 20% of the way toward it. Example:
    /// from 0.1 toward 0.3 gives 0.14.
    /// </summary>
    public float GetCurrentFollowInterpAlpha(CameraProperties props, bool UpdateInTk2DTime = false)
    {
        if (current_interp_follow_alpha <= 0.0f)
        {
            current_interp_follow_alpha = props.FollowInterpAlpha;
        }
        else
        {
            current_interp_follow_alpha = Mathf.Lerp(current_interp_follow_alpha, props.FollowInterpAlpha, 0.2f);
        }

        return TSMath.MakeFrameRateIndependent(current_interp_follow_alpha, UpdateInTk2DTime);
    }

    /// <summary>
    /// Same smoothing as the follow alpha, but with its own state.
    /// </summary>
    public float GetCurrentZoomInterpAlpha(CameraProperties props, bool UpdateInTk2DTime = false)
    {
        if (current_interp_zoom_alpha <= 0.0f)
        {
            current_interp_zoom_alpha = props.ZoomInterpAlpha;
        }
        else
        {
            current_interp_zoom_alpha = Mathf.Lerp(current_interp_zoom_alpha, props.ZoomInterpAlpha, 0.2f);
        }

        return TSMath.MakeFrameRateIndependent(current_interp_zoom_alpha, UpdateInTk2DTime);
    }

    void OnDrawGizmosSelected()
    {
        // Skips any camera that does not render this layer. In play mode it draws the clamp
        // rectangle at z 0 from the screen-adjusted bounds as world coordinates.
        if ((Camera.current.cullingMask & (1 << this.gameObject.layer)) == 0)
        {
            // we don't render ourselves to this camera, likely an icon camera
            return;
        }

        if (!Application.isPlaying)
        {
            return;
        }

        Gizmos.color = MoreColors.Banana;

        CameraProperties props = GetCurrentCameraProperties();
        if (props == null)
        {
            return;
        }

        Vector2 pt_min = props.ScreenAdjustedClampMin;
        Vector2 pt_max = props.ScreenAdjustedClampMax;

        Vector3 pt1 = new Vector3(pt_min.x, pt_min.y, 0.0f);
        Vector3 pt2 = new Vector3(pt_min.x, pt_max.y, 0.0f);
        Vector3 pt3 = new Vector3(pt_max.x, pt_max.y, 0.0f);
        Vector3 pt4 = new Vector3(pt_max.x, pt_min.y, 0.0f);

        Gizmos.DrawLine(pt1, pt2);
        Gizmos.DrawLine(pt2, pt3);
        Gizmos.DrawLine(pt3, pt4);
        Gizmos.DrawLine(pt4, pt1);
    }

    private const float kDefaultDPI = 163.0f;
    private const float kiPhoneHeightInches = 1.9631902f;
    /// <summary>
    /// Cache for FOVTangent; zero means it has not been computed yet.
    /// </summary>
    private float s_FOVTangent;
    /// <summary>
    /// Starts at -1 so free look is never blocked before BlockFreeLook is called.
    /// </summary>
    private float free_look_blocked_until = -1.0f;

    public Vector3 BasePosition = Vector3.zero;
    public Vector3 PositionRock = Vector3.zero;
    /// <summary>
    /// -1 marks "no value yet", so the first Get call snaps to the properties value instead of
    /// lerping.
    /// </summary>
    private float current_interp_follow_alpha = -1.0f;
    private float current_interp_zoom_alpha = -1.0f;

    public bool IsPlayerTwoCamera = false;
}
