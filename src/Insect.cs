/*
 * Insect is a GameObject2D component that places a creature in the level and handles its per-frame
 * upkeep, while the choice of movement goes to its InsectBehavior components through the base
 * class. Awake caches components. Start detects stasis volumes. Init snaps the insect onto ground
 * or a landing point, fixes BaseLocation and HomeLocation, and starts the default behavior unless
 * the insect is in stasis. Each update stops entirely during stasis, runs deferred post-stasis
 * setup once, may stop early for LOD, then applies jitter and push movement, counts down timers
 * and tests for webs. BaseLocation is the shared anchor written by placement and read by jitter,
 * and web hits drain m_Health until TrapOnWeb switches to the trapped behavior.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

public enum InsectTypeID
{
    UNDEFINED,
    GENERIC,
    FLY,
    BEETLE,
    BEETLE_MALE,
    BEETLE_FEMALE,
    BEETLE_DARK,
    BEETLE_LIGHT,
    CATERPILLAR,
    CATERPILLAR_CHRYSALIS,
    DADDY_LONGLEG,
    DRAGONFLY,
    DRAGONFLY_MALE,
    DRAGONFLY_FEMALE,
    EARWIG,
    FIREFLY,
    FIREFLY_MALE,
    FIREFLY_FEMALE,
    IGNORE,
    LADYBUG,
    LOCUST,
    LOCUST_SWARM,
    LOCUST_SWARM_MALE,
    LOCUST_SWARM_FEMALE,
    MOSQUITO,
    MOTH,
    SPIDER,
    WASP,
    WORM,
    ZOMBIE_SPIDER
};

/// <summary>
/// SetInsectPhysics maps each value to Rigidbody2D and Collider2D settings. NO_PHYSICS and
/// RIGID_BODY_KINEMATIC both keep the body kinematic and differ only in whether the collider is a
/// trigger.
/// </summary>
public enum InsectPhysics : int
{
    NO_PHYSICS = 0,
    RIGID_BODY_KINEMATIC = 1,
    RIGID_BODY_FULL_NO_ROTATION = 2,
    RIGID_BODY_FULL_WITH_ROTATION = 3
};

public class Insect : GameObject2D
{
    #region INITIALIZE MEMBERS
    /// <summary>
    /// Key passed to InsectLibrary.Singleton.GetInsectTypeByID in Awake; the result is cached in
    /// insect_type and exposed through InsectType.
    /// </summary>
    public string insect_type_id = "INSECT_XXX";
    /// <summary>
    /// When true, IsLODActive returns true before any other check, so the LOD box and the range
    /// flag are ignored.
    /// </summary>
    public bool LOD_NeverDisable = false;
    /// <summary>
    /// If assigned and its bShouldBeActive is false, IsLODActive reports inactive even while the
    /// insect is in active LOD range.
    /// </summary>
    public LODBox LOD_Box;

    #region WEB COLLISION
    /// <summary>
    /// Seconds between web overlap tests. GetWebCheckTime returns kWebCheckTime here, and an
    /// override can return one of the faster intervals below instead.
    /// </summary>
    protected float kWebCheckTime = 0.2f;
    protected float kWebCheckTimeFast = 0.1f;
    protected float kWebCheckTimeSortaFast = 0.066f;
    protected float kWebCheckTimeVeryFast = 0.033f;
    public float dist_to_spider_sq = float.PositiveInfinity;
    /// <summary>
    /// If left unset, FindNavigationGraph fills it during Init. HomeLocation uses it to resolve
    /// home_graph_node, so without a graph no home node is found.
    /// </summary>
    public TSGraph m_NavigationGraph;
    public ZoneTag WanderZoneTag = ZoneTag.UNDEFINED;
    public LandingPointFilter LandingPointType = LandingPointFilter.ANY;
    /// <summary>
    /// When set, the web hit that would trap the insect (health 1) is ignored if IsCurrentlyInWorld
    /// finds the insect on the wrong side of a plane edge.
    /// </summary>
    public bool bValidateTrappedLocationInWorld = false;

    /// <summary>
    /// Copied from m_Health at the end of Init so that ResetHealth can restore it; it is zero until
    /// Init runs.
    /// </summary>
    protected int m_InitialHealth = 0;
    /// <summary>
    /// Counts web hits rather than damage. Each web check that finds a catching web takes one
    /// point, and reaching zero traps the insect, so a value of 1 traps on the first hit.
    /// </summary>
    public int m_Health = 1;
    // now we have an internal timer affecting immunity
    public bool m_bImmuneToWeb = false; // can we be trapped?
    public bool m_bImmuneToWeakWebs = false; // can we be trapped by weak webs?
    public bool m_bImmuneToWebOnGround = true; // are we immmune to webs if we're on the ground?
    /// <summary>
    /// Reset at the start of each web check and set only when a weak web was found but ignored
    /// because of weak-web immunity.
    /// </summary>
    private bool colliding_with_weak_web = false;
    /// <summary>
    /// Seconds of temporary web immunity granted by FreeFromCurrentWeb.
    /// </summary>
    float m_ImmunityTimePostBreak = 15f;
    /// <summary>
    /// Once a probe finds the insect outside every web, the remaining temporary immunity is cut to
    /// at most this many seconds.
    /// </summary>
    float m_ImmunityTimeOnceClear = 2f;
    /// <summary>
    /// While above zero, ImmuneToWeb reports true whatever m_bImmuneToWeb says.
    /// </summary>
    float m_TempWebImmunityTimer = 0;
    /// <summary>
    /// Seconds until the next web check. It is reset to GetWebCheckTime after each check rather
    /// than accumulated.
    /// </summary>
    protected float m_WebCheckTimer;
    /// <summary>
    /// Interval and countdown for the in-web probe that UpdateWebImmunityTimer runs while long
    /// immunity remains.
    /// </summary>
    float time_between_immunity_web_checks = 0.5f;
    float m_ImmunityWebCheckTimer = 0f;

    public int m_SilkValue;
    public int m_ScoreValue;
    public bool ScoreWithCountdownMultiplier = false;
    /// <summary>
    /// Treated as a diameter in unscaled units. Radius and EdibleRadius halve it and multiply by
    /// the transform's x scale and the engine WorldScalar.
    /// </summary>
    public float m_Size;
    /// <summary>
    /// A value at or below 0.0001 is replaced by m_Size in Init, so GroundRadius matches Radius
    /// unless this is set explicitly.
    /// </summary>
    public float m_GroundSize = 0;
    public AudioGroup SFX_EatenOverride;
    public AudioGroup SFX_AttackWeb;

    /// <summary>
    /// SetVulnerability writes this only when an InsectBehavior_Tackled component is present.
    /// </summary>
    public bool can_be_tackled = false;
    public bool tackle_means_bounce = false;
    public bool web_tackle_means_spider_bounce = false;

    #endregion

    #region CRAWLING / LANDING POINTS
    /// <summary>
    /// Init reads this only when the default behavior is InsectBehavior_Perch and no active orbit
    /// component takes over. It also enables a gizmo line to the chosen point.
    /// </summary>
    public bool use_landing_points = false;

    #endregion

    #region TACKLE
    /// <summary>
    /// ImmuneToTackles stays true until m_TackleImmunityTimer counts down from a positive value
    /// past zero.
    /// </summary>
    protected bool m_bImmuneToTackles = false;
    protected float m_TackleImmunityTimer = 0f;
    #endregion

    #region STATIONARY PHYSICS
    protected float m_TrappedTimestamp = 0f;
    protected Vector2 m_BaseLocation = Vector2.zero; // our pre-jitter location
    // cached anticipated tackle direction
    protected Vector2 m_TackleFinishDirection = Vector2.zero;

    /// <summary>
    /// Filled in Init with every InsectJitter in the hierarchy, inactive children included. The
    /// jitter methods iterate this array, so they rely on Init having run.
    /// </summary>
    private InsectJitter[] m_JitterObjects;
    #endregion

    #region SKELETAL ANIMATION
    /// <summary>
    /// First SkeletonAnimation found under the insect in Awake. StartAnim can swap it for the
    /// skeleton named by an AnimInfo, deactivating the previous one's object.
    /// </summary>
    protected SkeletonAnimation skeletal_animation;
    public SkeletonAnimation InsectBoardSkelly;
    public string anim_id_string = string.Empty;
    public string InsectBoardAnim = "MenuLoop";
    public float InsectBoardAnimRate = 1f;
    public float InsectBoardAnimScale = 1f;
    /// <summary>
    /// Inverts SetFacing's mapping so that a rig drawn facing left is flipped when the insect
    /// should face right, and left alone when it should face left.
    /// </summary>
    public bool bSkeletonFacesLeftByDefault;
    private tk2dSpriteAnimator sprite_animator;
    #endregion

    #region LEVEL LAYOUT

    /// <summary>
    /// Found by tag in Start, and again in FindInsectMarkup if still null. It supplies stasis
    /// volumes, wander zones and landing points.
    /// </summary>
    protected InsectMarkupContainer m_pMarkupContainer;
    /// <summary>
    /// UNDEFINED disables ground snapping in Init and in post-stasis setup. RANDOM picks one of the
    /// four directions anew each time GetFindGroundDirection is called.
    /// </summary>
    public FindGroundDirection find_ground_direction = FindGroundDirection.DOWN;
    /// <summary>
    /// When true, Init skips its own ground snap even if a direction is set.
    /// </summary>
    public bool defer_find_ground_to_behavior = false;

    #endregion

    #region STASIS
    /// <summary>
    /// When true, ground and landing-point placement offsets the insect from the edge along its
    /// normal by GroundRadius, so the body sits on the surface instead of being centred on it.
    /// </summary>
    public bool push_out_from_ground = true;
    /// <summary>
    /// Set by EnterStasis. The insect counts as in stasis only while this volume component is
    /// enabled, and needs_post_stasis_init defers behavior setup until the insect leaves.
    /// </summary>
    InsectStasisVolume stasis_volume = null;
    bool needs_post_stasis_init = false;
    #endregion

    #region HOLD TOUCH TO DESTROY
    /// <summary>
    /// Any positive value makes CanDamageSpider true, which lets NotifySpiderCollision hurt the
    /// spider when no behavior consumes the collision.
    /// </summary>
    [SerializeField]
    private int spider_damage_on_touch = 0;
    public bool is_speed_power_up = false;
    #endregion

    #region OTHER AREA ONLY
    public bool is_top_down_insect = false;

    /// <summary>
    /// Read by IsLODActive and UpdateLOD. When false, a non-physics insect has its collider
    /// disabled and IsLODActive asks the current behavior whether to stay active.
    /// </summary>
    [HideInInspector]
    public bool IsInActiveLODRange = true;

	// REFS TO CONNECTED ACHIEVEMENTS
	public GameObject unlock_achievement = null; // drag the achievement prefab here..
	
    #endregion
    #endregion

    /// <summary>
    /// Recomputed whenever HomeLocation is assigned and a navigation graph exists; otherwise it
    /// keeps its previous value.
    /// </summary>
    protected TSGraphNode home_graph_node;

    /// <summary>
    /// When set, NotifySpawned makes its type the default behavior type.
    /// </summary>
    public InsectBehavior SpawnedBehavior = null;
    public bool bSpawned = false;
    /// <summary>
    /// The object of an OscillateFlareIntensity child. EnterStasis hides it and
    /// DoPostStasisInitialization shows it again.
    /// </summary>
    GameObject FireflyLight = null;
    /// <summary>
    /// Set by FreeFromCurrentWeb. UpdateWebImmunityTimer clears CurrentSpiderWeb during the next
    /// update, and the immunity set at the same time keeps that update's web check from trapping
    /// the insect again.
    /// </summary>
    bool ReleaseFromWebNextFrame = false;

    bool is_stunned = false;
    public bool IsStunned
    {
        get { return is_stunned; }
        set { is_stunned = value; }
    }

    /// <summary>
    /// Snapshot of IsStunned taken in TrapOnWeb.
    /// </summary>
    bool was_stunned_when_trapped = false;
    public bool WasStunnedWhenTrapped
    {
        get { return was_stunned_when_trapped; }
        set { was_stunned_when_trapped = value; }
    }


    // constructor(s)
    public Insect(bool bLevelAlreadyKnowsAboutMe = false)
    {
        m_bImmuneToWeb = false;
        m_TrappedTimestamp = 0;
        m_TackleFinishDirection = Vector2.zero;
        m_bImmuneToTackles = false;
        m_TempWebImmunityTimer = 0;
    }

    #region STATIC MEMBERS
    private static bool s_bSpawnerAboutToSpawn = false;
    #endregion

    // our current physics mode (no physics means use our traversal code,
    //   physics means use unity's physics engine)
    public InsectPhysics CurrentPhysics
    {
        get
        {
            return insect_physics;
        }
        protected set
        {
            insect_physics = value;
        }
    }

    /// <summary>
    /// SetInsectPhysics writes this together with the rigidbody and collider settings; writing
    /// CurrentPhysics directly from a subclass changes only this field.
    /// </summary>
    protected InsectPhysics insect_physics = InsectPhysics.NO_PHYSICS;

    // this insects type (fly, beetle, caterpillar, etc.)
    public InsectTypeData InsectType
    {
        get
        {
            return insect_type;
        }
    }

    InsectTypeData insect_type = null;

    private const float default_insect_z = -0.2f;

    public float DefaultZOffset
    {
        get
        {
            return default_insect_z;
        }
    }

    private float z_offset = default_insect_z; // Insects are a slight layer of depth back by default.
    public override float ZOffset 
    {
        get
        {
            return z_offset;
        }
        set
        {
            z_offset = value;
        }
    }

    // Our current spiderweb (null if we're not on one)
    public SpiderWeb CurrentSpiderWeb
    {
        get
        {
            return m_CurrentSpiderWeb;
        }
        set
        {
            // Unregisters from the old web before registering with the new one, so through this
            // setter the insect is listed on at most one web. Assigning the same web removes it
            // and registers it again.
            if (m_CurrentSpiderWeb)
            {
                m_CurrentSpiderWeb.RemoveGameObjectFromWeb(this);
            }

            if (value)
            {
                value.RegisterGameObjectOnWeb(this);
            }
            m_CurrentSpiderWeb = value;
        }
    }
    private SpiderWeb m_CurrentSpiderWeb = null;

    // Our valid wander zones
    public List<InsectWanderZone> ValidWanderZones
    {
        get
        {
            return m_ValidWanderZones;
        }
    }
    List<InsectWanderZone> m_ValidWanderZones = new List<InsectWanderZone>();

    #region MUTATORS / ACCESSORS
    public bool FacingRight
    {
        get 
        { 
            return facing_right; 
        }
    }
    bool facing_right = true;

    public void ResetHealth()
    {
        m_Health = m_InitialHealth;
    }

    public bool ImmuneToWeb
    {
        get
        {
            // True for permanent immunity or while the temporary timer runs. The setter changes
            // only the permanent flag, so setting false does not end a running timer.
            return m_bImmuneToWeb || m_TempWebImmunityTimer > 0;
        }
        set
        {
            m_bImmuneToWeb = value;
        }
    }

    public bool ImmuneToWeakWebs
    {
        get
        {
            return m_bImmuneToWeakWebs;
        }
    }

    public bool CollidingWithWeakWeb
    {
        get
        {
            return colliding_with_weak_web;
        }
    }

    public bool ImmuneToWebOnGround
    {
        set
        {
            m_bImmuneToWebOnGround = value;
        }

        get
        {
            return m_bImmuneToWebOnGround;
        }
    }

    /// <summary>
    /// Write-only. A value above m_ImmunityTimeOnceClear also arms the in-web probe in
    /// UpdateWebImmunityTimer.
    /// </summary>
    public float TempWebImmunityTimer
    {
        set
        {
            m_TempWebImmunityTimer = value;
        }
    }

    public int SilkValue
    {
        get
        {
            return m_SilkValue;
        }
    }

    public int ScoreValue
    {
        get
        {
            return m_ScoreValue;
        }
    }

    /// <summary>
    /// The squared value is cached by the setter so that FixedUpdate can compare against
    /// sqrMagnitude without a square root. Infinity means no clamp.
    /// </summary>
    float m_MaxPhysicalVelocity = float.PositiveInfinity;
    float m_MaxPhysicalVelocitySq = float.PositiveInfinity;
    public float MaxPhysicalVelocity
    {
        get
        {
            return m_MaxPhysicalVelocity;
        }
        set
        {
            m_MaxPhysicalVelocity = value;
            m_MaxPhysicalVelocitySq = m_MaxPhysicalVelocity * m_MaxPhysicalVelocity;
        }
    }

    public override float GetRadius()
    {
        return Radius;
    }

    /// <summary>
    /// Example: m_Size 40, x scale 1.5 and WorldScalar 1 give 40 * 1.5 * 1 * 0.5 = 30.
    /// </summary>
    public float Radius
    {
        get
        { 
            return this.m_Size * this.transform.localScale.x * GameEngine.Singleton.WorldScalar * 0.5f;
        }
    }

    /// <summary>
    /// Same formula as Radius but using m_GroundSize. Ground and landing-point placement push the
    /// insect off the surface by this distance.
    /// </summary>
    public float GroundRadius
    {
        get
        {
            return this.m_GroundSize * this.transform.localScale.x * GameEngine.Singleton.WorldScalar * 0.5f;
        }
    }

    /// <summary>
    /// Computed the same way as Radius, so the two currently return equal values.
    /// </summary>
    public float EdibleRadius
    {
        get
        {
            return this.m_Size * this.transform.localScale.x * GameEngine.Singleton.WorldScalar * 0.5f;
        }
    }

    public InsectLandingPoint CurrentLandingPoint
    {
        get
        {
            return current_landing_point;
        }

        // Clears the old point's Occupant before claiming the new one, so a point is released when
        // the insect moves elsewhere. Assigning null only releases.
        set
        {
            if (value != current_landing_point && current_landing_point != null)
            {
                current_landing_point.Occupant = null;
            }
            current_landing_point = value;

            if (current_landing_point)
            {
                current_landing_point.Occupant = this;
            }
        }
    }

    InsectLandingPoint current_landing_point = null;

    public bool ImmuneToTackles
    {
        get
        {
            return m_bImmuneToTackles;
        }
    }

    /// <summary>
    /// A positive time makes the immunity expire after that many seconds of updates. With the
    /// default of zero it has no expiry, because UpdateTackleImmunityTimer counts down only while
    /// the timer is above zero.
    /// </summary>
    public void SetImmuneToTackles(float immune_time = 0)
    {
        m_TackleImmunityTimer = immune_time;
        m_bImmuneToTackles = true;
    }

    public Vector2 BaseLocation
    {
        get
        {
            return m_BaseLocation;
        }
        set
        {
            m_BaseLocation = value;
        }
    }

    public Vector2 TackleFinishDirection
    {
        get
        {
            return m_TackleFinishDirection;
        }
        set
        {
            m_TackleFinishDirection = value;
        }
    }

    private bool m_bIs2D = true;
    public bool Is2D
    {
        get { return m_bIs2D; }
    }

    public bool IsSkeletalAnimated
    {
        get
        {
            return skeletal_animation != null;
        }
    }

    public SkeletonAnimation Skeleton
    {
        get
        {
            return skeletal_animation;
        }
    }

    public bool IsSpriteAnimated
    {
        get
        {
            return sprite_animator != null;
        }
    }

    public Vector2 RootMotion
    {
        get
        {
            return skeletal_animation.root_motion;
        }
    }

    public InsectMarkupContainer MarkupContainer
    {
        get
        {
            return m_pMarkupContainer;
        }
    }

    /// <summary>
    /// Disabling the volume component ends stasis for every insect referencing it, taking effect on
    /// each one's next update.
    /// </summary>
    public override bool IsInStasis()
    {
        return (stasis_volume != null) && (stasis_volume.enabled);
    }
    #endregion

    public bool CanDamageSpider
    {
        get
        {
            return spider_damage_on_touch > 0;
        }
    }

    public int SpiderDamageOnTouch
    {
        get
        {
            return spider_damage_on_touch;
        }
    }

    public TSGraphNode HomeGraphNode
    {
        get
        {
            return home_graph_node;
        }
    }

    protected Vector2 home_location = Vector2.zero;
    /// <summary>
    /// Assigning also finds the graph node closest to the location on the current plane. Init
    /// assigns the settled spawn position here.
    /// </summary>
    public Vector2 HomeLocation
    {
        get
        {
            return home_location;
        }
        set
        {
            home_location = value;
            if (m_NavigationGraph)
            {
                home_graph_node = m_NavigationGraph.FindClosestNodeAlongPlane(home_location, CurrentGamePlane);
            }
        }
    }

    #region INIT


    /// <summary>
    /// Writes a static flag shared by every Insect instance, not state of a single insect.
    /// </summary>
    public static void NotifySpawnerAboutToSpawn(bool bSpawnerAboutToSpawn)
    {
        s_bSpawnerAboutToSpawn = bSpawnerAboutToSpawn;
    }

    /// <summary>
    /// Caches the skeleton, sprite animator, type data, rigidbody and collider. These lookups run
    /// before Start and Init, though any of the results can be null.
    /// </summary>
    protected override void Awake()
    {
        skeletal_animation = GetComponentInChildren<SkeletonAnimation>();
        sprite_animator = GetComponentInChildren<tk2dSpriteAnimator>();
        insect_type = InsectLibrary.Singleton.GetInsectTypeByID(insect_type_id);

        my_rigid_body = GetComponent<Rigidbody2D>();
        my_collider = GetComponent<Collider2D>();
    }

    /// <summary>
    /// Checks in priority order: the never-disable flag, then a LOD box veto, then being in LOD
    /// range, then having no behavior, and finally the behavior's LOD_MustStayActive. Example: an
    /// insect out of range whose behavior returns false is inactive.
    /// </summary>
    protected virtual bool IsLODActive()
    {
        if (LOD_NeverDisable)
        {
            return true;
        }

        if (LOD_Box != null && LOD_Box.bShouldBeActive == false)
        {
            return false;
        }

        if (IsInActiveLODRange)
        {
            return true;
        }

        if (GetCurrentBehavior() == null)
        {
            return true;
        }

        return GetCurrentBehavior().LOD_MustStayActive();
    }

    /// <summary>
    /// Returns true when the caller should skip the rest of the update. When active, a non-physics
    /// insect outside LOD range still has its collider disabled, while physics or in-range insects
    /// get it re-enabled.
    /// </summary>
    bool UpdateLOD()
    {
        if (IsLODActive() == false)
        {
            return true;
        }

        if (my_collider != null)
        {
            if (CurrentPhysics == InsectPhysics.NO_PHYSICS && IsInActiveLODRange == false)
            {
                if (my_collider.enabled)
                {
                    my_collider.enabled = false;
                }
            }
            else if (!my_collider.enabled)
            {
                my_collider.enabled = true;
            }
        }

        return false;
    }

    /// <summary>
    /// Finds the markup container, then tests the spawn position against each stasis volume's
    /// colliders and enters the first volume containing it, all before base.Start. Null volume
    /// entries are skipped, and the search stops at the first match.
    /// </summary>
    protected override void Start()
    {
        GameObject markupContainer = GameObject.FindGameObjectWithTag("InsectMarkupContainer");
        if (markupContainer)
        {
            m_pMarkupContainer = markupContainer.GetComponent<InsectMarkupContainer>();
        }

        if (m_pMarkupContainer == null)
        {
            Debug.LogError("This level must have a InsectMarkupContainer!");
        }

        if (m_pMarkupContainer != null && m_pMarkupContainer.stasis_volumes != null)
        {
            foreach (InsectStasisVolume sv in m_pMarkupContainer.stasis_volumes)
            {
                if (sv == null)
                {
                    continue;
                }

                Collider2D[] colliders = sv.GetComponents<Collider2D>();
                foreach (Collider2D c in colliders)
                {
                    if (c.OverlapPoint(Position2) == true)
                    {
                        EnterStasis(sv);
                        break;
                    }
                }

                if (stasis_volume != null)
                {
                    break;
                }
            }
        }

        base.Start();
    }

    public void NotifySpawned()
    {
        bSpawned = true;

        if (SpawnedBehavior != null)
        {
            DefaultBehaviorType = SpawnedBehavior.GetType();
        }
    }

    /// <summary>
    /// Order matters here. The navigation graph and markup are resolved before ground placement,
    /// placement runs before BaseLocation and HomeLocation are fixed, and jitter objects are
    /// collected before the default behavior starts.
    /// </summary>
    protected override void Init()
    {
        if (m_GroundSize <= 0.0001f)
        {
            m_GroundSize = m_Size;
        }
        
        base.Init();

        FindNavigationGraph();

        // Starts as the scene position. Later placement steps overwrite it with the location they
        // chose, and the last one to run wins.
        Vector2 initial_position_change = TSMath.Vector3_To_Vector2(transform.position);

        FindInsectMarkup();
        
        if (!IsInStasis())
        {
            ResetRotation();
        }

        bool should_not_find_ground = false;
        // A perching insect with an active orbit component switches its default behavior to that
        // orbit and stays where placed. Otherwise, with landing points enabled, it snaps to the
        // nearest usable point and skips the ground search if that worked.
        if (DefaultBehaviorType == typeof(InsectBehavior_Perch))
        {
            InsectBehavior_Orbit orbit = gameObject.GetComponent<InsectBehavior_Orbit>();
            if (orbit && orbit.ShouldActivate() == true)
            {
                DefaultBehaviorType = orbit.GetType();
                should_not_find_ground = true;
            }
            else if (use_landing_points == true)
            {
                should_not_find_ground = PositionOnClosestLandingPoint();
                
                if (should_not_find_ground)
                {
                    initial_position_change = BaseLocation;
                }
            }
        }

        // Ground snapping needs no stasis, no earlier placement, a defined direction and no
        // deferral. FindGroundInDirectionImmediately writes BaseLocation when it hits an edge, and
        // that becomes the spawn position.
        if (!IsInStasis() && !should_not_find_ground && find_ground_direction != FindGroundDirection.UNDEFINED && !defer_find_ground_to_behavior)
        {
            Vector2 dir = GetFindGroundDirection();
            FindGroundInDirectionImmediately(dir);
            initial_position_change = BaseLocation;
        }

        // Z is forced to ZOffset so the insect sits on its depth layer regardless of its scene
        // placement.
        transform.position = new Vector3(initial_position_change.x, initial_position_change.y, ZOffset);
        BaseLocation = initial_position_change;

        // A random start within one interval staggers the web tests, so insects initialised
        // together do not all check on the same frame.
        m_WebCheckTimer = UnityEngine.Random.Range(0f, GetWebCheckTime());
        HomeLocation = Position2;

        // With zero health CheckForWebCollision returns at once, so such an insect is never caught
        // by webs.
        if (m_Health <= 0)
        {
            Debug.LogWarning("Health for insect " + this.name + " less than or equal to zero at start. If this is not the expected behavior, set the health to an appropriate value.");
        }

        m_InitialHealth = m_Health;

        // Add jitter components
        m_JitterObjects = this.gameObject.GetComponentsInChildren<InsectJitter>(true);
        // An insect in stasis gets no behavior here; DoPostStasisInitialization assigns one after
        // its volume is disabled.
        if (!IsInStasis() && GetCurrentBehavior() == null)
        {
            // Set our current behavior so we start using it
            SetCurrentBehavior(DefaultBehaviorType);
        }

        // Only a MoveConstraints on the insect itself is used. Without one, IsInMoveConstraints
        // always returns false.
        level_move_constraints = this.gameObject.GetComponent<MoveConstraints>();
    }
    #endregion

    /// <summary>
    /// Returns early when the engine or its level data is gone. Otherwise it removes the insect
    /// from the level's edible list, reports its destruction, clears the audio pool and drops the
    /// AudioSource clip.
    /// </summary>
    void OnDestroy()
    {
        if (GameEngine.Singleton == null)
        {
            return;
        }

        if (GameEngine.Singleton.CurrentLevelData == null)
        {
            return;
        }

        GameEngine.Singleton.CurrentLevelData.RemoveFromEdibleList(this);
        GameEngine.Singleton.CurrentLevelData.NotifyInsectDestroyed(this);
        AudioSourcePool pool = gameObject.GetComponentInChildren<AudioSourcePool>();
        if (pool != null)
        {
            pool.Clear();
        }

        if (gameObject.GetComponent<AudioSource>() != null)
        {
            gameObject.GetComponent<AudioSource>().clip = null;
        }
    }

    #region STASIS
    Vector2 post_stasis_destination = Vector2.zero;
    /// <summary>
    /// Stores the destination for the falling check in DoPostStasisInitialization and passes the
    /// transform to a fly-to-point component if one exists. dest_transform must not be null.
    /// </summary>
    public void SetPostStasisDestination(Transform dest_transform)
    {
        InsectBehavior_FlyToPointPostStasis fly_point = GetComponent<InsectBehavior_FlyToPointPostStasis>();
        if (fly_point)
        {
            fly_point.SetDestination(dest_transform);
        }

        post_stasis_destination = dest_transform.position;
    }

    /// <summary>
    /// Later assignments win. A landing-spot behavior is set first, the default is used only if
    /// nothing is current, and a fly-to-point behavior with a valid destination overrides both.
    /// Crawlers are grounded first and, given a falling component and a nonzero destination,
    /// launched toward that destination.
    /// </summary>
    private void DoPostStasisInitialization()
    {
        if (FireflyLight != null)
        {
            FireflyLight.SetActive(true);
        }

        InsectBehavior_Crawl crawler = GetComponent<InsectBehavior_Crawl>();

        // Find our ground
        if (crawler && find_ground_direction != FindGroundDirection.UNDEFINED)
        {
            Vector2 dir = GetFindGroundDirection();
            FindGroundInDirectionImmediately(dir);
        }

        InsectBehavior_FollowPath followPath = GetComponent<InsectBehavior_FollowPath>();

        // Pathfind to first node
        if (followPath)
        {
            followPath.pathfind_to_first_point = true;
        }

        // If we have a Fly to Landing Spot component, start it
        InsectBehavior_FindLandingSpot landing_spot = GetComponent<InsectBehavior_FindLandingSpot>();
        if (landing_spot)
        {
            SetCurrentBehavior(landing_spot.GetType());
        }

        if (GetCurrentBehavior() == null)
        {
            SetCurrentBehavior(DefaultBehaviorType);
        }

        // If we have a Fly to Point component with a valid destination, start it
        InsectBehavior_FlyToPointPostStasis fly_point_post_stasis = GetComponent<InsectBehavior_FlyToPointPostStasis>();
        if (fly_point_post_stasis && fly_point_post_stasis.HasValidDestination())
        {
            SetCurrentBehavior(fly_point_post_stasis.GetType());
        }
        
        // Check for applying falling code to us
        if (crawler)
        {
            InsectBehavior_Falling falling = GetComponent<InsectBehavior_Falling>();
            if (falling 
                && !TSMath.IsNearlyZero(post_stasis_destination))
            {
                // Example: destination (100, 0) from position (100, 50) gives the direction (0,
                // -1) after normalising.
                Vector2 fall_dir = post_stasis_destination - Position2;
                fall_dir.Normalize();
                falling.ActivateWithJumpDirection_PostStasis(fall_dir);
            }
        }
    }

    /// <summary>
    /// Forces NO_PHYSICS so the rigidbody is kinematic and the collider a trigger while frozen, and
    /// hides a firefly light if one exists. Start calls this before base.Start, so Init already
    /// sees the insect as in stasis.
    /// </summary>
    private void EnterStasis(InsectStasisVolume sv)
    {
        needs_post_stasis_init = true;
        stasis_volume = sv;

        SetInsectPhysics(InsectPhysics.NO_PHYSICS);
        OscillateFlareIntensity oscFlare = gameObject.GetComponentInChildren<OscillateFlareIntensity>();
        if (oscFlare != null)
        {
            FireflyLight = oscFlare.gameObject;
            FireflyLight.SetActive(false);
        }
    }
    #endregion

    #region UPDATE
    float TimeBeforeNextAttack = 0;

    /// <summary>
    /// While in stasis nothing runs, not even the base update. The first update after leaving
    /// stasis runs the deferred setup, then LOD may skip the rest. The web check runs before the
    /// immunity timers tick, so a timer that reaches zero this frame still protects during this
    /// check.
    /// </summary>
    protected override void UpdateGameObject(float deltaTime)
    {
        if (IsInStasis()) { return;  }
        if (needs_post_stasis_init)
        {
            DoPostStasisInitialization();
            needs_post_stasis_init = false;
        }

        if (UpdateLOD()) return;
        
        CalculateActualVelocity(deltaTime);
        base.UpdateGameObject(deltaTime);

        UpdateJitterData(deltaTime);
        ApplyJitter(deltaTime);
        UpdatePushForce(deltaTime);
        UpdateAttackTimers(deltaTime);
        CheckForWebCollision(deltaTime);
        UpdateWebImmunityTimer(deltaTime);
        UpdateTackleImmunityTimer(deltaTime);
	}

    public void FreeFromCurrentWeb()
    {
        ReleaseFromWebNextFrame = true;
        TempWebImmunityTimer = m_ImmunityTimePostBreak;
    }

    #region WEB COLLISION

    /// <summary>
    /// Tests only every GetWebCheckTime seconds. A hit counts only when the insect is not immune,
    /// not protected by ground immunity while on ground, and the web is strong or the insect lacks
    /// weak-web immunity. Example: health 3 inside a strong web with a 0.2 s interval is trapped on
    /// the third check, about 0.4 s after the first.
    /// </summary>
    void CheckForWebCollision(float deltaTime)
    {
        if (m_Health <= 0)
        {
            return;
        }

        m_WebCheckTimer -= deltaTime;

        // A deltaTime longer than the interval still yields one check per update, because the
        // timer is reset rather than reduced by the interval.
        if (m_WebCheckTimer < 0)
        {
            colliding_with_weak_web = false;
            // waiting for the web check timer to expire so we don't test collision with webs every single frame, which is rather expensive
            m_WebCheckTimer = GetWebCheckTime();

            Vector2 pos = Position2;
            bool in_web = false;
            SpiderWeb web = null;

            if (!ImmuneToWeb)
            {
                if (!ImmuneToWebOnGround || !IsOnGround())
                {
                    if (SpiderWebContainer.Singleton != null)
                    {
                        web = SpiderWebContainer.Singleton.CheckForSpiderWeb(pos, CurrentGamePlane);
                        if (web)
                        {
                            if (!ImmuneToWeakWebs || web.StrongWeb == true)
                            {
                                in_web = true;
                            }

                            if (ImmuneToWeakWebs && web.StrongWeb == false)
                            {
                                colliding_with_weak_web = true;
                            }
                        }
                    }
                }
			}

			if (in_web)
			{
                // The in-world test runs only on the hit that would trap. If it fails, the method
                // returns without taking health, and the next check tries again.
                if (m_Health == 1 && bValidateTrappedLocationInWorld)
                {
                    if (!IsCurrentlyInWorld())
                    {
                        return;
                    }
                }

				m_Health--;

				if (m_Health <= 0)
				{
					TrapOnWeb(web, pos);
				}
			}
        }
    }

    /// <summary>
    /// Casts 50-unit lines from the position in each of the four axis directions. If any of them
    /// hits an edge from its back side, the insect is reported as not in the world.
    /// </summary>
    bool IsCurrentlyInWorld()
    {
        Vector2 pos = Position2;
        Vector2 up_pos = Position2 + Vector2.up*50;
        Vector2 down_pos = Position2 + -Vector2.up*50;
        Vector2 right_pos = Position2 + Vector2.right*50;
        Vector2 left_pos = Position2 + -Vector2.right*50;

        // check up edges
        if (TestForWrongSideOfEdge(pos, up_pos))
        {
            return false;
        }

        // check down edges
        if (TestForWrongSideOfEdge(pos, down_pos))
        {
            return false;
        }

        // check right edges
        if (TestForWrongSideOfEdge(pos, right_pos))
        {
            return false;
        }

        // check left edges
        if (TestForWrongSideOfEdge(pos, left_pos))
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Bit 1 of the LineCheck result counts as a hit. A positive dot product between travel
    /// direction and edge normal means the edge faces away from the start. Example: casting up (0,
    /// 1) into an edge with normal (0, 1) gives dot 1, so true; an edge facing the start gives a
    /// negative dot and false.
    /// </summary>
    bool TestForWrongSideOfEdge(Vector2 start, Vector2 end)
    {
        TSPlaneEdgeHitInfo info;
        byte result = CurrentGamePlane.LineCheck(out info, start, end);

        if ((result & 1) != 0)
        {
            Vector2 dir = end - start;
            dir.Normalize();
            float dot = Vector2.Dot(dir, info.edgeNormal);

            if (dot > 0)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// With validation, a point outside the web polygon is moved to the nearest point on its edge
    /// before the web is hit there. Health is zeroed and the position set before CurrentSpiderWeb
    /// registers the insect, and then the trapped behavior starts.
    /// </summary>
    public void TrapOnWeb(SpiderWeb collidingWeb, Vector2 trap_loc, bool bValidateTrapLoc = false)
    {
        if (bValidateTrapLoc)
        {
            Poly2D web_poly = collidingWeb.Poly;
            if (web_poly.Contains(trap_loc) == false)
            {
                Vector2 nearest_pt;
                LineSegment nearest_edge;
                web_poly.GetNearestPointOnPolyEdge(trap_loc, float.PositiveInfinity, out nearest_pt, out nearest_edge);
                trap_loc = nearest_pt;
            }
        }

        if (collidingWeb != null)
        {
            collidingWeb.HitWeb(trap_loc, 1.0f);
        }

		m_Health = 0;
		WasStunnedWhenTrapped = IsStunned;
        transform.position = new Vector3(trap_loc.x, trap_loc.y, ZOffset);

        CurrentSpiderWeb = collidingWeb; // must do this after setting our position since the collider uses it

        SetCurrentBehavior(typeof(InsectBehavior_Trapped));
    }

    /// <summary>
    /// Prefers a pooled source from a child AudioSourcePool and otherwise returns the AudioSource
    /// on the insect itself, which may be null.
    /// </summary>
    protected AudioSource GetAudioSource()
    {
        AudioSourcePool pool = gameObject.GetComponentInChildren<AudioSourcePool>();
        if (pool != null)
        {
            return pool.GetAudioSource();
        }

        return gameObject.GetComponent<AudioSource>();
    }

    /// <summary>
    /// Matches the Spine event by its string form. A "hitweb" event while on a web plays the attack
    /// sound and hits the web at the insect's position.
    /// </summary>
    public void NotifyAnimationEvent(Spine.Event e)
    {
        if (e.ToString() == "hitweb" && CurrentSpiderWeb)
        {
            SFX_AttackWeb.Play(GetAudioSource());
            CurrentSpiderWeb.HitWeb(Position2, 1.0f);
        }
    }

    /// <summary>
    /// The in-web probe runs every half second, and only while more than m_ImmunityTimeOnceClear
    /// seconds remain. Once the insect is clear of webs, the long post-break immunity shrinks to
    /// the short tail. Example: with 15 s set and the web left at 3 s, the next probe cuts about 12
    /// s to 2, so immunity ends about 2 s later.
    /// </summary>
    void UpdateWebImmunityTimer(float deltaTime)
    {
        if (ReleaseFromWebNextFrame)
        {
            ReleaseFromWebNextFrame = false;
            CurrentSpiderWeb = null;
        }

        // free roam web immunity update
        if (m_TempWebImmunityTimer > 0)
        {
            m_TempWebImmunityTimer -= deltaTime;

            if (m_TempWebImmunityTimer > m_ImmunityTimeOnceClear)
            {
                m_ImmunityWebCheckTimer -= deltaTime;

                if (m_ImmunityWebCheckTimer < 0)
                {
                    // Adding the interval instead of assigning it keeps the half-second cadence
                    // when a frame overshoots.
                    m_ImmunityWebCheckTimer += time_between_immunity_web_checks;

                    // check if we're inside a web
                    SpiderWeb web = SpiderWebContainer.Singleton.CheckForSpiderWeb(Position2, CurrentGamePlane);

                    // if we're not inside a web
                    if (web == null)
                    {
                        // free from web immunity soon!
                        m_TempWebImmunityTimer = Mathf.Min(m_TempWebImmunityTimer, m_ImmunityTimeOnceClear);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Clears the flag on the update where a positive countdown reaches zero or below.
    /// </summary>
    void UpdateTackleImmunityTimer(float deltaTime)
    {
        if (m_bImmuneToTackles && m_TackleImmunityTimer > 0)
        {
            m_TackleImmunityTimer -= deltaTime;

            if (m_TackleImmunityTimer <= 0)
            {
                m_bImmuneToTackles = false;
            }
        }
    }

    #endregion

    #region VIRTUAL FUNCTIONS, TO BE IMPLEMENTED BY EACH BEHAVIOR
    // can this type of insect be eaten in its current state (typically, if it's trapped)?
    public virtual bool CanCurrentlyBeEatenIfTrapped()
    {
        return true;
    }
    #endregion

    #region PATROL STUFF
    /// <summary>
    /// Forwards to an InsectPatrolPath on the same object and does nothing without one.
    /// </summary>
    public virtual void SetNextPathNodeTarget()
    {
        InsectPatrolPath patrol = GetComponent<InsectPatrolPath>();
        if (patrol)
        {
            patrol.SetNextPathNodeTarget();
        }
    }

    /// <summary>
    /// Without a patrol component the result is Vector2.zero.
    /// </summary>
    public virtual Vector2 GetCurrentPathNodeLoc()
    {
        InsectPatrolPath patrol = GetComponent<InsectPatrolPath>();
        if (patrol)
        {
            return patrol.GetCurrentPathNodeLoc();
        }

        return Vector2.zero;
    }

    /// <summary>
    /// Here it always advances to the next node and reports success; overrides may make a choice
    /// that can fail.
    /// </summary>
    public virtual bool ChooseOpenPathNode()
    {
        this.SetNextPathNodeTarget();
        return true;
    }

    /// <summary>
    /// Only flags the patrol path to cull nodes under webs, and has no effect without an
    /// InsectPatrolPath.
    /// </summary>
    public void MarkPathForSmartPatrol()
    {
        InsectPatrolPath patrol = GetComponent<InsectPatrolPath>();
        if (patrol)
        {
            patrol.CullNodesUnderWebs = true;
        }
    }

    /// <summary>
    /// An existing patrol component just receives the new graph. Otherwise one is added as one-way,
    /// and the insect at once switches its default and current behavior to path following. A null
    /// graph changes nothing.
    /// </summary>
    public void SetInsectPatrolPath(TSGraph path_graph)
    {
        if (path_graph == null)
        {
            return;
        }

        InsectPatrolPath patrol = GetComponent<InsectPatrolPath>();
        if (patrol)
        {
            patrol.m_PatrolPath = path_graph;
        }
        else
        {
            patrol = this.gameObject.AddComponent<InsectPatrolPath>();
            patrol.m_PatrolPath = path_graph;
            patrol.follow_path_type = FollowPathType.ONE_WAY;

            DefaultBehaviorType = typeof(InsectBehavior_FollowPath);
            SetCurrentBehavior(DefaultBehaviorType);
        }
    }

    #endregion

    /// <summary>
    /// Read each time the web check timer resets and once in Init for the random stagger.
    /// </summary>
    public virtual float GetWebCheckTime()
    {
        return kWebCheckTime;
    }

    public void SetTrappedTimestamp()
    {
        m_TrappedTimestamp = GameEngine.CurrentSimTime;
    }

    public float GetTrappedTimestamp()
    {
        return m_TrappedTimestamp;
    }

    #endregion

    /// <summary>
    /// Faces right when the target is level with or right of the insect (dot with +x at least 0),
    /// and left otherwise. A positive within_dist limits this to targets inside that distance,
    /// compared squared. Example: within_dist 10 and a target 12 units away leaves facing
    /// unchanged.
    /// </summary>
    public void OrientToFaceLocation(Vector2 loc, float within_dist = 0)
    {
        if (!Is2D)
        {
            return;
        }

        if (within_dist > 0.0001f)
        {
            float distSq = (loc - Position2).SqrMagnitude();
            float cutoffSq = Mathf.Pow(within_dist, 2);

            if (distSq > cutoffSq)
            {
                return;
            }
        }

        Vector2 something = new Vector2(1,0);
        Vector2 toTarget = loc - Position2;
        toTarget.Normalize();

        float result = Vector2.Dot(something, toTarget);

        if (result < 0)
        {
            SetFacing(false);
        }
        else
        {
            SetFacing(true);
        }

    }

    /// <summary>
    /// Stores the facing first. Skeletal insects flip the Spine skeleton, with
    /// bSkeletonFacesLeftByDefault swapping the direction. Others mirror the first tk2dSprite found
    /// by setting the sign of its x scale while keeping its size.
    /// </summary>
    public void SetFacing(bool bFacingRight)
    {
        facing_right = bFacingRight;

        if (Is2D)
        {
            if (IsSkeletalAnimated)
            {
                if (skeletal_animation.skeleton != null)
                {
                    if (bFacingRight == false)
                    {
                        if (bSkeletonFacesLeftByDefault)
                        {
                            MakeSkeletonFaceRight();
                        }
                        else
                        {
                            MakeSkeletonFaceLeft();
                        }
                    }
                    else
                    {
                        if (bSkeletonFacesLeftByDefault)
                        {
                            MakeSkeletonFaceLeft();
                        }
                        else
                        {
                            MakeSkeletonFaceRight();
                        }
                    }
                }
            }
            else
            {
                tk2dSprite mySprite = GetComponentInChildren<tk2dSprite>();
                if (mySprite != null)
                {
                    if (bFacingRight == false)
                    {
                        mySprite.scale = new Vector3(Mathf.Abs(mySprite.scale.x) * -1, mySprite.scale.y, mySprite.scale.z);
                    }
                    else
                    {
                        mySprite.scale = new Vector3(Mathf.Abs(mySprite.scale.x), mySprite.scale.y, mySprite.scale.z);
                    }
                }
            }
        }
    }

    /// <summary>
    /// FlipX is changed, and normals forced to update, only on an actual flip. The z scale is made
    /// positive on every call.
    /// </summary>
    private void MakeSkeletonFaceRight()
    {
        if (skeletal_animation.skeleton.FlipX)
        {
            // Force an update of the mesh normals this frame, otherwise we'll have weird lighting during the transformation
            skeletal_animation.forceUpdateNormals = true;
            skeletal_animation.skeleton.FlipX = false;
        }

        transform.localScale = new Vector3(transform.localScale.x, transform.localScale.y, Mathf.Abs(transform.localScale.z));
    }

    private void MakeSkeletonFaceLeft()
    {
        if (!skeletal_animation.skeleton.FlipX)
        {
            // Force an update of the mesh normals this frame, otherwise we'll have weird lighting during the transformation
            skeletal_animation.forceUpdateNormals = true;
            skeletal_animation.skeleton.FlipX = true;
        }

        // Left-facing skeletons get a negative z scale of the same size, the opposite of
        // MakeSkeletonFaceRight.
        transform.localScale = new Vector3(transform.localScale.x, transform.localScale.y, Mathf.Abs(transform.localScale.z) * -1f);
    }

    /// <summary>
    /// Banking is capped at max_bank_angle degrees and scaled by speed, which
    /// TSMath.LinearNormalize maps from the range [bank_min_speed, bank_max_speed] onto [0, 1].
    /// </summary>
    public float max_bank_angle = 20;
    public float bank_interp_alpha = 0.2f;
    public float bank_min_speed = 50;
    public float bank_max_speed = 150;
    float current_bank_angle = 0;

    /// <summary>
    /// Takes the signed angle from straight up to the velocity in degrees, adds 180 when facing
    /// left, clamps it and scales it by speed. bank_interp_alpha applies per call, not per second.
    /// Example: current 0, target 20 and alpha 0.2 give 4, then 7.2 on the next call.
    /// </summary>
    public void UpdateBankIntoTurns(float deltaTime)
    {
        Vector2 velocity = ActualVelocity;

        Vector2 vel_dir = velocity.normalized;
        float angle = TSMath.GetSignedAngleBetween(Vector2.up, vel_dir) * 180 / Mathf.PI;
        if (FacingRight == false)
        {
            angle += 180;
        }

        float target_bank = Mathf.Clamp(angle, -max_bank_angle, max_bank_angle);

        float vel_magnitude = velocity.magnitude;
        float bank_multiplier = TSMath.LinearNormalize(vel_magnitude, bank_min_speed, bank_max_speed, 0, 1);

        target_bank *= bank_multiplier;

        current_bank_angle = Mathf.Lerp(current_bank_angle, target_bank, bank_interp_alpha);

        SetRotation(current_bank_angle);
    }

    #region JITTER
    /// <summary>
    /// Runs each update before ApplyJitter so the positions ApplyJitter reads are current.
    /// </summary>
    void UpdateJitterData(float deltaTime)
    {
        foreach (InsectJitter j in m_JitterObjects)
        {
            j.UpdateJitter(deltaTime);
        }
    }

    /// <summary>
    /// Does nothing when the object has no Rigidbody2D or the mode is unchanged; in the first case
    /// CurrentPhysics keeps its old value. Only FULL_NO_ROTATION zeroes the velocity, only
    /// FULL_WITH_ROTATION sets gravity scale to 1, and the collider is a trigger only in
    /// NO_PHYSICS.
    /// </summary>
    public void SetInsectPhysics(InsectPhysics new_physics)
    {
        if (gameObject.GetComponent<Rigidbody2D>() == null)
        {
            return;
        }

        if (CurrentPhysics == new_physics)
        {
            return;
        }

        CurrentPhysics = new_physics;

        switch(CurrentPhysics)
        {
            case(InsectPhysics.NO_PHYSICS):
	                gameObject.GetComponent<Rigidbody2D>().isKinematic = true;
                    gameObject.GetComponent<Collider2D>().isTrigger = true;
            break;
            
            case(InsectPhysics.RIGID_BODY_KINEMATIC):
                    gameObject.GetComponent<Rigidbody2D>().isKinematic = true;
                    gameObject.GetComponent<Collider2D>().isTrigger = false;
            break;
            
            case (InsectPhysics.RIGID_BODY_FULL_NO_ROTATION):
                gameObject.GetComponent<Rigidbody2D>().velocity = Vector2.zero;
                gameObject.GetComponent<Rigidbody2D>().isKinematic = false;
                gameObject.GetComponent<Rigidbody2D>().fixedAngle = true;
                gameObject.GetComponent<Collider2D>().isTrigger = false;
            break;
            
            case (InsectPhysics.RIGID_BODY_FULL_WITH_ROTATION):
                    gameObject.GetComponent<Rigidbody2D>().isKinematic = false;
                    gameObject.GetComponent<Rigidbody2D>().fixedAngle = false;
                    gameObject.GetComponent<Rigidbody2D>().gravityScale = 1;
                    gameObject.GetComponent<Collider2D>().isTrigger = false;
            break;
        };
    }

    public bool IsUsingRigidBodyPhysics()
    {
        return CurrentPhysics == InsectPhysics.RIGID_BODY_KINEMATIC
         || CurrentPhysics == InsectPhysics.RIGID_BODY_FULL_NO_ROTATION
         || CurrentPhysics == InsectPhysics.RIGID_BODY_FULL_WITH_ROTATION;
    }

    /// <summary>
    /// Last jitter sample taken in physics mode. While it is near zero no force is applied, so the
    /// first physics frame only records a sample.
    /// </summary>
    Vector2 prev_jitter_pos = Vector2.zero;
    public float jitter_force_scalar = 1.0f;
    /// <summary>
    /// Physics modes turn the change in jitter since the last frame into a rigidbody force, held
    /// off for a while after a push, and then copy the rigidbody position into BaseLocation.
    /// Non-physics mode places the transform at the jittered BaseLocation directly.
    /// </summary>
    void ApplyJitter(float deltaTime)
    {
        if (CurrentPhysics == InsectPhysics.RIGID_BODY_FULL_NO_ROTATION ||
            CurrentPhysics == InsectPhysics.RIGID_BODY_FULL_WITH_ROTATION ||
            CurrentPhysics == InsectPhysics.RIGID_BODY_KINEMATIC)
        {
            // Sampled with a zero base, so only the change between frames is used as a force.
            Vector2 jitter_pos = CalculateJitterPosition(Vector2.zero);

            // for now, let's make jitter pos a force
            if (!TSMath.IsNearlyZero(prev_jitter_pos))
            {
                if (block_jitter_timer <= 0)
                {
                    Vector2 diff = jitter_pos - prev_jitter_pos;
                    gameObject.GetComponent<Rigidbody2D>().AddForce(diff * jitter_force_scalar);
                }
                else
                {
                    block_jitter_timer -= deltaTime;
                }
            }

            prev_jitter_pos = jitter_pos;
            BaseLocation = transform.position;
        }
        else
        {
            Vector2 new_pos = CalculateJitterPosition(BaseLocation);
            Vector3 v_new_pos = new Vector3(new_pos.x, new_pos.y, ZOffset);
            transform.position = v_new_pos;
        }
    }

    /// <summary>
    /// Moves only if a straight line to the target crosses no plane edge, and returns the change in
    /// Position2, either the full move or nothing.
    /// </summary>
    Vector2 TryMove(Vector2 move_delta)
    {
        Vector2 old_pos = Position2;
        Vector2 new_pos = old_pos + move_delta;

        TSPlaneEdgeHitInfo hit_info;
        this.CurrentGamePlane.LineCheck(out hit_info, old_pos, new_pos);

        // Don't move if we'll be jittering into geometry
        if (!hit_info.WasHit)
        {
            transform.position = new Vector3(new_pos.x, new_pos.y, ZOffset);
        }

        return Position2 - old_pos;
    }

    /// <summary>
    /// BaseLocation is captured only when no jitter was active, so turning jitter on again
    /// mid-jitter keeps the original anchor instead of a displaced point.
    /// </summary>
    public void TurnOnJitter()
    {
        // Store off our initial position ? (non-physics only)
        bool was_jittering = IsJitterEnabled();
        if (!was_jittering)
        {
            BaseLocation = Position2;
        }

        // Start updating each jitter component
        foreach (InsectJitter j in m_JitterObjects)
        {
            j.enabled = true;
        }
    }

    /// <summary>
    /// Only disables the components. TurnOffJitterImmediate also re-anchors BaseLocation and calls
    /// DisableImmediately on each one.
    /// </summary>
    public void TurnOffJitter()
    {
        foreach (InsectJitter j in m_JitterObjects)
        {
            j.enabled = false;
        }
    }

    public void TurnOffJitterImmediate()
    {
        BaseLocation = Position2;
        TurnOffJitter(); // stop updating each jitter component
        foreach (InsectJitter j in m_JitterObjects)
        {
            j.DisableImmediately(); // disable them now
        }
    }

    /// <summary>
    /// True if any component reports active, and false for an empty array.
    /// </summary>
    public bool IsJitterEnabled()
    {
        bool isJittering = false;
        foreach (InsectJitter j in m_JitterObjects)
        {
            if (j.IsActive())
            {
                isJittering = true;
            }
        }

        return isJittering;
    }

    /// <summary>
    /// Averages each component's position for the given base. Example: components returning (10, 0)
    /// and (12, 2) give (11, 1). With no components the base is returned unchanged.
    /// </summary>
    public Vector2 CalculateJitterPosition(Vector2 base_location)
    {
        Vector2 jitteredDelta = Vector2.zero;

        int count = 0;
        foreach (InsectJitter j in m_JitterObjects)
        {
            count++;
            jitteredDelta += j.GetCurrentJitterPosition(base_location);
        }

        if (count == 0)
        {
            return base_location;
        }

        Vector2 delta = jitteredDelta / count;
        return delta;
    }

    public float spider_push_force_scalar = 1.0f;
    /// <summary>
    /// Scales the push, records it in last_force and notifies the current behavior, which must
    /// exist. Full-physics insects also receive the force on their rigidbody, suspend jitter forces
    /// for 1 s, play a 0.5 s knockback animation when one is set, and play the knockback sound.
    /// </summary>
    public void ApplyPushForce(Vector2 force, float magnitude)
    {
        Vector2 final = force * (magnitude * spider_push_force_scalar);
        last_force = final;
        InsectBehavior curBehavior = GetCurrentBehavior() as InsectBehavior;
        curBehavior.NotifySpiderPush(final);

        if (CurrentPhysics == InsectPhysics.RIGID_BODY_FULL_NO_ROTATION ||
            CurrentPhysics == InsectPhysics.RIGID_BODY_FULL_WITH_ROTATION)
        {
            gameObject.GetComponent<Rigidbody2D>().AddForce(final);

            block_jitter_timer = 1;

            if (ANIM_Knockback.HasData())
            {
                knockback_anim_timer = 0.5f;
                // The animation playing before the knockback is kept so that UpdatePushForce can
                // restart it when the timer runs out.
                ANIM_PostKnockback = ANIM_Current;
                StartAnim(ANIM_Knockback);
            }

            knockback_audio.Play(GetAudioSource());
        }
    }

    /// <summary>
    /// Speed change per second applied to the push. It is negative so that adding deltaTime times
    /// it slows the push.
    /// </summary>
    public float push_force_deceleration = -1500;

    Vector2 push_force = Vector2.zero;
    [HideInInspector]
    public Vector2 last_force = Vector2.zero;
    float block_jitter_timer = 0;

    public AnimInfo ANIM_Knockback;
    AnimInfo ANIM_PostKnockback;
    float knockback_anim_timer = 0;
    public AudioGroup knockback_audio;


    /// <summary>
    /// When the knockback timer runs out, the previous animation restarts unless the insect is
    /// trapped or has no behavior. Any push then loses speed linearly and moves through TryMove.
    /// Example: speed 300 with deceleration -1500 at 1/60 s becomes 275 and moves about 4.6 units.
    /// </summary>
    public void UpdatePushForce(float deltaTime)
    {
        // Go back to previous behavior after knockback finishes
        if (knockback_anim_timer > 0)
        {
            knockback_anim_timer -= deltaTime;
            if (knockback_anim_timer <= 0 && GetCurrentBehavior() != null &&
                GetCurrentBehavior().GetType() != typeof(InsectBehavior_Trapped))
            {
                StartAnim(ANIM_PostKnockback);
            }
        }

        // early out if we're not being pushed
        if (TSMath.IsNearlyZero(push_force))
        {
            return;
        }

        // f = m * a. get our current velocity
        //   the direction we're traveling in is the direction of the force.
        //   the magnitude of our current velocity is the value of the force.
        float current_frame_force = push_force.magnitude;
                    
        float new_force = 0;
        {
            new_force = current_frame_force + (deltaTime * push_force_deceleration);
            // Clamped so the push slows to a stop rather than reversing.
            new_force = Mathf.Max(new_force, 0);
        }

        push_force.Normalize();
        push_force *= new_force;

        Vector2 push_delta = push_force * deltaTime;
        Vector2 push_delta_actual = TryMove(push_delta);
    }

    #endregion

    public virtual bool ShouldFacePathDirection()
    {
        return true;
    }

    #region ANIMATION
    AnimInfo ANIM_Current;
    /// <summary>
    /// Switches to the AnimInfo's skeleton, deactivating the old one's object, before checking the
    /// animation name, so a missing animation still leaves the new skeleton active. ANIM_Current
    /// changes only when playback starts.
    /// </summary>
    public void StartAnim(AnimInfo anim_info)
    {
        if (anim_info.HasData() == false)
        {
            Debug.LogWarning("StartAnim called with an empty anim_info.", this);
            return;
        }

        if (anim_info.Skeleton != this.skeletal_animation)
        {
            skeletal_animation.gameObject.SetActive(false);
            skeletal_animation = anim_info.Skeleton;
            skeletal_animation.gameObject.SetActive(true);
        }

        if (skeletal_animation.HasAnim(anim_info.AnimName) == false)
        {
            Debug.Log("  ANIMATION NOT FOUND :  " + anim_info.AnimName, this.gameObject);
            return;
        }

        ANIM_Current = anim_info;
        ANIM_Current.Skeleton.PlayAnim(ANIM_Current.AnimName, ANIM_Current.bLooping, ANIM_Current.AnimRate);
    }

    public void SetCurrentAnimRateScalar(float scalar)
    {
        ANIM_Current.timeScaleModifier = scalar;
        skeletal_animation.timeScale = ANIM_Current.AnimRate;
    }

    /// <summary>
    /// Like IsAnimPlaying and IsCurrentAnimFinished, this does nothing (or reports false) for an
    /// insect without a skeleton.
    /// </summary>
    public void QueueAnim(string anim_id, bool bLooping, float delay = 0)
    {
        if (Is2D == false || IsSkeletalAnimated == false)
        {
            return;
        }

        skeletal_animation.QueueAnim(anim_id, bLooping, delay);
    }

    public bool IsAnimPlaying(string anim_id)
    {
        if (Is2D == false || IsSkeletalAnimated == false)
        {
            return false;
        }
        return skeletal_animation.IsAnimPlaying(anim_id);
    }

    public bool IsCurrentAnimFinished()
    {
        if (Is2D == false || IsSkeletalAnimated == false)
        {
            return false;
        }
        return skeletal_animation.IsCurrentAnimFinished();
    }
    #endregion

    #region ROTATION
    /// <summary>
    /// RotationDegrees is stored even without a game plane; the transform is rotated about the z
    /// axis only when a plane exists.
    /// </summary>
    public void SetRotation(float degrees)
    {
        RotationDegrees = degrees;

        if (CurrentGamePlane != null)
        {
            Quaternion local = Quaternion.identity;
            Quaternion rotation = Quaternion.AngleAxis(RotationDegrees, Vector3.forward);
            transform.rotation = rotation * local;
        }
    }

    public float GetRotation()
    {
        return RotationDegrees;
    }

    public void ResetRotation()
    {
        SetRotation(0);
    }

    /// <summary>
    /// Faces along the x sign of the fall direction, then takes a perpendicular, flips it if it
    /// points downward and uses it as the surface normal.
    /// </summary>
    public void AlignWithFallDirection(Vector2 fwd_vector)
    {
        SetFacing(fwd_vector.x > 0 ? true : false);

        Vector2 down_vec = TSMath.RotateVector(fwd_vector, 90);
        if (Vector2.Dot(down_vec, -Vector2.up) > 0)
        {
            down_vec *= -1;
        }

        SetRotationByNormal(down_vec);
    }
    #endregion

    #region PATHING
    /// <summary>
    /// Removes leading points so that the path starts at the last point of the first run of points
    /// the insect can see from where it stands. Point 0 is never tested. Example: points 1 and 2
    /// reachable but 3 not, so points 0 and 1 are removed.
    /// </summary>
    public void CullPathStart(List<Vector2> path_to_smooth)
    {
        int last_allowed_node = 0;
        for (int i = 1; i < path_to_smooth.Count; ++i)
        {
            bool is_node_reachable = IsNodeReachable(path_to_smooth[i]);
            if (is_node_reachable)
            {
                last_allowed_node = i;
            }
            else
            {
                break;
            }
        }

        if (last_allowed_node >= 1)
        {
            path_to_smooth.RemoveRange(0, last_allowed_node);
        }
    }

    /// <summary>
    /// Reachable means the straight line from the current position crosses no plane edge (bit 1 of
    /// the result is clear).
    /// </summary>
    public bool IsNodeReachable(Vector2 node)
    {
        TSPlaneEdgeHitInfo hit_info = new TSPlaneEdgeHitInfo();
        byte line_result = CurrentGamePlane.LineCheck(out hit_info, this.Position2, node);
        bool did_we_hit_a_surface = (line_result & 1) != 0;
        return !did_we_hit_a_surface;
    }
    #endregion

    #region ACCESSORS

    public TSGraphEdge TackledIntoEdge
    {
        get
        {
            return tackled_into_edge;
        }
    }
    #endregion

    #region GIZMOS

    /// <summary>
    /// Draws body and ground radii and the base location. Outside play mode it also draws the
    /// 500-unit ground search ray, the closest landing point and the tagged wander zones.
    /// </summary>
    public void OnDrawGizmosSelected()
    {
        // Our culling mask doesn't include us, so get out of here!
        if ((Camera.current.cullingMask & (1 << this.gameObject.layer)) == 0)
        {
            return;
        }

        Gizmos.color = Color.blue;
        float size = m_Size * (0.5f) * transform.localScale.x * 0.0019f * 357.0f;
        Gizmos.DrawWireSphere(transform.position, size);

        Gizmos.color = Color.cyan;
        Gizmos.DrawWireSphere(this.BaseLocation, 8.0f);

        if (m_GroundSize != m_Size && m_GroundSize > 0.0001f)
        {
            Gizmos.color = Color.yellow;
            float ground_size = m_GroundSize * (0.5f) * transform.localScale.x * 0.0019f * 357.0f;
            Gizmos.DrawWireSphere(transform.position, ground_size);
        }

        if (Application.isPlaying) { return;  }
        if (find_ground_direction != FindGroundDirection.UNDEFINED && CurrentGamePlane != null)
        {
            Gizmos.color = Color.blue;
            TSPlaneEdgeHitInfo hitInfo;
            Vector2 pos = TSMath.Vector3_To_Vector2(transform.position);
            Vector2 dest = pos + GetFindGroundDirection() * 500;
            byte linecheck_result = CurrentGamePlane.tsLineCheck(out hitInfo, pos, dest);
            if ((linecheck_result & 1) != 0)
            {
                Gizmos.DrawLine(pos, hitInfo.point);
            }
            else
            {
                Gizmos.DrawLine(pos, dest);
            }
        }

        InsectMarkupContainer container = null;
        GameObject pContainer = GameObject.FindGameObjectWithTag("InsectMarkupContainer");
        if (pContainer != null)
            container = pContainer.GetComponent<InsectMarkupContainer>();

        if (use_landing_points && container)
        {
            Vector2 insect_pos = TSMath.Vector3_To_Vector2(transform.position);

            InsectLandingPoint ip = container.FindClosestLandingPoint(insect_pos, 0, float.PositiveInfinity, true, ValidWanderZones, LandingPointType);
            if (ip)
            {
                Vector2 ip_pos = ip.transform.position;
                Gizmos.color = Color.blue;
                Gizmos.DrawLine(insect_pos, ip_pos);
            }
        }

        if (container && WanderZoneTag != ZoneTag.UNDEFINED)
        {
            var bushes = container.GetWanderZonesWithTag(WanderZoneTag);
            foreach (InsectWanderZone bush in bushes)
            {
                Gizmos.color = new Color(1, 1, 1, 0.25f);
                bush.DrawGizmoCube();
            }
        }

    }
    #endregion

    /// <summary>
    /// Searches only when no graph is assigned. Among graphs tagged InsectNavGraph whose root plane
    /// is the current plane, it picks the one whose nearest node is closest, keeping the first on
    /// ties. If none match, the field stays null.
    /// </summary>
    public void FindNavigationGraph()
    {
        if (m_NavigationGraph == null)
        {
			TSGraph closest = null;
			float curClosestDistSq = float.PositiveInfinity;
            GameObject[] graphs = GameObject.FindGameObjectsWithTag("InsectNavGraph");
            foreach (GameObject curGraph in graphs)
            {
                TSGraph graphComponent = curGraph.GetComponent<TSGraph>();
                if (graphComponent != null)
                {
					if (graphComponent.root.AssociatedPlane == CurrentGamePlane)
					{
						TSGraphNode closestNode = graphComponent.FindClosestNodeAlongPlane(Position2, CurrentGamePlane);
						float nodeDistSq = (closestNode.GetPosition2D() - Position2).sqrMagnitude;
						if (nodeDistSq < curClosestDistSq)
						{
							curClosestDistSq = nodeDistSq;
							closest = graphComponent;
						}
					}
                }
            }

			m_NavigationGraph = closest;
        }
    }

    /// <summary>
    /// With a wander tag, matching non-null zones are appended to the existing list. Without a tag,
    /// the list is replaced by the zones found at the current position.
    /// </summary>
    public void FindInsectMarkup()
    {
        if (m_pMarkupContainer == null)
        {
            GameObject markupContainer = GameObject.FindGameObjectWithTag("InsectMarkupContainer");
            if (markupContainer)
            {
                m_pMarkupContainer = markupContainer.GetComponent<InsectMarkupContainer>();
            }
        }

        if (m_pMarkupContainer != null)
        {
            // handle wander zone finding
            if (WanderZoneTag != ZoneTag.UNDEFINED)
            {
                var markupObjects = m_pMarkupContainer.GetWanderZonesWithTag(WanderZoneTag);
                foreach (InsectWanderZone zone in markupObjects)
                {
                    if (zone != null)
                    {
                        m_ValidWanderZones.Add(zone);
                    }
                }
            }
            else
            {
                Vector2 curPosition = (Vector2)transform.position;
                m_ValidWanderZones = m_pMarkupContainer.FindAllWanderZones(curPosition);
            }
        }
    }

    /// <summary>
    /// The current behavior gets the first chance, then every other behavior in list order, and the
    /// first to return true consumes the collision. Only if none does can the insect hurt the
    /// spider: this needs positive touch damage, the insect not trapped and a behavior that allows
    /// it.
    /// </summary>
    public void NotifySpiderCollision(Spider spider)
    {
        if (GetCurrentBehavior() == null)
        {
            return;
        }

        InsectBehavior curBehavior = GetCurrentBehavior() as InsectBehavior;
        // gives our current behavior first dibs.  currently used to bypass webs when tackling
        if (curBehavior.NotifySpiderCollision(spider) == true)
        {
            return;
        }

        for (int i = 0; i < Behaviors.Count; ++i)
        {
            InsectBehavior behavior = Behaviors[i] as InsectBehavior;
            // skip current, we've done the cur_behavior check before this.
            if (behavior == curBehavior)
            {
                continue;
            }

            // was this behavior interrupted?
            if (behavior.NotifySpiderCollision(spider) == true)
            {
                return;
            }
        }

        InsectBehavior behavior_cur = GetCurrentBehavior() as InsectBehavior;
        // default behavior of hurting things if we're hurty
        if (CanDamageSpider && !IsTrapped() && behavior_cur != null && behavior_cur.CanDamageSpider)
        {
            spider.TakeDamageFromInsect(this, this.ActualVelocity);
            curBehavior.NotifyDamagedSpider();
        }
    }
    #region SURFACE STUFF

    public enum FindGroundDirection
    {
        UNDEFINED = 0,
        DOWN,       // moths
        LEFT,
        UP,
        RIGHT,
        RANDOM
    };

    /// <summary>
    /// RANDOM resolves to one of the four directions with equal chance on each call, so repeated
    /// calls can disagree. UNDEFINED and any other value fall back to down.
    /// </summary>
    public Vector2 GetFindGroundDirection()
    {
        FindGroundDirection dir = find_ground_direction;
        if (find_ground_direction == FindGroundDirection.RANDOM)
        {
            int randomDir = UnityEngine.Random.Range(0, 4);

            switch (randomDir)
            {
                case 0:
                    dir = FindGroundDirection.DOWN;
                    break;
                case 1:
                    dir = FindGroundDirection.LEFT;
                    break;
                case 2:
                    dir = FindGroundDirection.UP;
                    break;
                case 3:
                    dir = FindGroundDirection.RIGHT;
                    break;
            }
        }

        switch (dir)
        {
            case FindGroundDirection.UP:
                return Vector2.up;

            case FindGroundDirection.DOWN:
                return -Vector2.up;
            
            case FindGroundDirection.RIGHT:
                return Vector2.right;

            case FindGroundDirection.LEFT:
                return -Vector2.right;

            default:
                return -Vector2.up;
        }
    }
    
    /// <summary>
    /// Rotates so that the insect's up matches the surface normal. The angle from Vector2.up comes
    /// back in radians and is converted to degrees.
    /// </summary>
    public void SetRotationByNormal(Vector2 normal)
    {
        float angle = TSMath.GetSignedAngleBetween(Vector2.up, normal) * 180.0f / Mathf.PI;
        SetRotation(angle);
    }

    /// <summary>
    /// Measured from Vector2.right; a left-facing insect adds 180 degrees.
    /// </summary>
    public void SetRotationByDirection(Vector2 direction)
    {
        direction.Normalize();

        float angle = TSMath.GetSignedAngleBetween(Vector2.right, direction) * 180.0f / Mathf.PI;
        if (this.FacingRight)
        {
            SetRotation(angle);
        }
        else
        {
            SetRotation(angle + 180.0f);
        }
    }

    /// <summary>
    /// On ground means having a current graph edge, which landing-point and ground placement both
    /// set.
    /// </summary>
    public bool IsOnGround()
    {
        return CurrentGraphEdge != null;
    }

    /// <summary>
    /// Compares exact behavior types, so a subclass of either trapped behavior does not count.
    /// </summary>
    public bool IsTrapped()
    {
        if (GetCurrentBehavior() == null)
        {
            return false;
        }

        return (GetCurrentBehavior().GetType() == typeof(InsectBehavior_Trapped) ||
                GetCurrentBehavior().GetType() == typeof(InsectBehavior_TopDownTrapped));
    }

    /// <summary>
    /// Returns true only when a landing point with a graph edge was found and used. A point without
    /// an edge, or a missing container, logs a warning and returns false, so Init falls back to the
    /// ground search.
    /// </summary>
    private bool PositionOnClosestLandingPoint()
    {
        Vector2 pos = transform.position;

        if (m_pMarkupContainer)
        {
            InsectLandingPoint ip = m_pMarkupContainer.FindClosestLandingPoint(pos, 0, float.PositiveInfinity, true, ValidWanderZones, LandingPointType);
            if (ip != null)
            {
                if (ip.graph_edge != null)
                {
                    PositionOnLandingPoint(ip);
                    return true;
                }
                else
                {
                    Debug.LogWarning("WARNING:  Trying to position an insect at an InsectLandingPoint that has no graph edge associated with it! " + ip);
                }
            }
        }
        else
        {
            Debug.LogWarning("WARNING:  Insect wants to use landing points, but there is no InsectMarkupContainer!");
        }

        return false;
    }

    /// <summary>
    /// Uses CurrentGraphEdge's normal, so the edge must be assigned first, as
    /// PositionOnLandingPoint does.
    /// </summary>
    public Vector2 GetLandingPointDestination(Vector2 point_on_edge)
    {
        if (push_out_from_ground)
        {
            Vector2 radial_normal = CurrentGraphEdge.Normal * GroundRadius;
            return point_on_edge + radial_normal;
        }
        else
        {
            return point_on_edge;
        }
    }

    /// <summary>
    /// Claims the point, adopts its edge, then places the insect on that edge and rotates it to the
    /// edge normal.
    /// </summary>
    public void PositionOnLandingPoint(InsectLandingPoint landing_point)
    {
        CurrentLandingPoint = landing_point;
        CurrentGraphEdge = CurrentLandingPoint.graph_edge;

        BaseLocation = GetLandingPointDestination(landing_point.transform.position);
        transform.position = new Vector3(BaseLocation.x, BaseLocation.y, ZOffset);
        SetRotationByNormal(CurrentGraphEdge.Normal);
    }

    /// <summary>
    /// Projects the hit point onto the edge and offsets it by GroundRadius along the hit normal.
    /// Example: a hit at (0, 0) on a floor with normal (0, 1) and GroundRadius 12 places the base
    /// at (0, 12).
    /// </summary>
    public void PositionOnGraphEdge(TSPlaneEdgeHitInfo hitInfo)
    {
        CurrentGraphEdge = hitInfo.edge;
        Vector2 point_on_edge = CurrentGraphEdge.GetClosestPointAlongPlane(hitInfo.point, CurrentGamePlane);
        if (push_out_from_ground)
        {
            Vector2 radial_normal = hitInfo.edgeNormal * GroundRadius;
            BaseLocation = point_on_edge + radial_normal;
        }
        else
        {
            BaseLocation = point_on_edge;
        }

        // setup our location along the edge
        transform.position = new Vector3(BaseLocation.x, BaseLocation.y, ZOffset);

        // orient us to the normal of the edge
        SetRotationByNormal(hitInfo.edgeNormal);
    }

    /// <summary>
    /// Casts 5000 units; with no hit the insect stays where it is.
    /// </summary>
    public void FindGroundInDirectionImmediately(Vector2 dir)
    {
        TSPlaneEdgeHitInfo hitInfo;
        Vector2 pos = TSMath.Vector3_To_Vector2(transform.position);
        byte linecheck_result = CurrentGamePlane.LineCheck(out hitInfo, pos, pos + dir * 5000);
        if ((linecheck_result & 1) != 0)
        {
            PositionOnGraphEdge(hitInfo);
        }
    }
    #endregion

    TSGraphEdge tackled_into_edge = null;
    /// <summary>
    /// tackled_into_edge is stored first in every case. The current behavior, which must exist, may
    /// claim the tackle by returning true; otherwise metrics record it and the spider eats the
    /// insect.
    /// </summary>
    public void NotifyTackleFinished(Spider tackling_spider, TSGraphEdge tackle_edge)
    {
        tackled_into_edge = tackle_edge;
        InsectBehavior curBehavior = (GetCurrentBehavior() as InsectBehavior);

        if (curBehavior.NotifyTackleFinished(tackling_spider) == true)
        {
            return;
        }

        Metrics.Singleton.NotifyInsectEatenByTackle(this, tackling_spider.RemainingSilkThreads);
        tackling_spider.EatInsect(this, InsectEatenType.EATEN_BY_TACKLE);
    }

    /// <summary>
    /// Sets touch activation on an Eaten behavior and can_be_tackled when a Tackled behavior
    /// exists; each is skipped when its component is absent.
    /// </summary>
    public void SetVulnerability(bool bIsVulnerable)
    {
        //old web tackling
        InsectBehavior_Eaten web_weak = GetComponent<InsectBehavior_Eaten>();
        if (web_weak != null)
        {
            if (bIsVulnerable)
            {
                web_weak.activate_on_spider_touch = true;
            }
            else
            {
                web_weak.activate_on_spider_touch = false;
            }
        }

        //now with bodytackle!
        InsectBehavior_Tackled tackled = GetComponent<InsectBehavior_Tackled>();
        if (tackled != null)
        {
            can_be_tackled = bIsVulnerable;
        }
    }

    ActivateOnInsectEaten NotifyWhenEaten = null;
    /// <summary>
    /// Holds a single listener, so registering again replaces the previous one.
    /// </summary>
    public void RegisterForEatenNotification(ActivateOnInsectEaten to_notify)
    {
        NotifyWhenEaten = to_notify;
    }

    public void SendEatenNotifications()
    {
        if (NotifyWhenEaten != null)
        {
            NotifyWhenEaten.NotifyInsectEaten();
        }
    }

    #region COMPONENTS

    private Collider2D my_collider = null;
    private Rigidbody2D my_rigid_body = null;

    #endregion

    #region MOVE CONSTRAINTS
    private MoveConstraints level_move_constraints = null;
    #endregion

    #region BOUNCING

    public InsectBehavior PostBounceTackleBehavior = null;
    #endregion

    // HACK:  physics sends us to fixed update dangerously!  limit the speed a bit in our processing loop.
    void FixedUpdate()
    {
        // Only dynamic rigidbodies are clamped. The velocity keeps its direction and is scaled to
        // MaxPhysicalVelocity. Example: max 200 and velocity (300, 400) become (120, 160).
        if (my_rigid_body == null)
            return;
        if (my_rigid_body.isKinematic)
            return;

        if (my_rigid_body.velocity.sqrMagnitude > m_MaxPhysicalVelocitySq)
        {
            my_rigid_body.velocity = my_rigid_body.velocity.normalized * m_MaxPhysicalVelocity;
        }
    }

    public bool HasActiveMoveConstraints()
    {
        return IsInMoveConstraints(Position2);
    }

    public bool IsInMoveConstraints(Vector2 point)
    {
        if (level_move_constraints == null)
        {
            return false;
        }

        return level_move_constraints.IsPointInMoveConstraints(point);
    }

    bool in_water_pool = false;
    public bool InTopDownWaterPool
    {
        get
        {
            return in_water_pool;
        }
    }

    /// <summary>
    /// Water-pool state depends on the name of the other collider's shared physics material.
    /// </summary>
    private void OnTriggerEnter2D(Collider2D other)
    {
        if (other.sharedMaterial && other.sharedMaterial.name == "TopDownWaterPoolMaterial")
        {
            in_water_pool = true;
        }
    }

    private void OnTriggerExit2D(Collider2D other)
    {
        if (other.sharedMaterial && other.sharedMaterial.name == "TopDownWaterPoolMaterial")
        {
            in_water_pool = false;
        }
    }

    /// <summary>
    /// False while the attack cooldown is above 0.0001 s. Otherwise the current behavior decides,
    /// and it must exist.
    /// </summary>
    public bool CanAttack
    {
        get
        {
            if (TimeBeforeNextAttack > 0.0001f)
            {
                return false;
            }

            InsectBehavior curBehavior = GetCurrentBehavior() as InsectBehavior;
            return curBehavior.CanAttack;
        }
    }

    /// <summary>
    /// UpdateAttackTimers counts this down each update. It may end slightly below zero, which
    /// CanAttack treats as ready.
    /// </summary>
    public void SetTimeBeforeNextAttack(float time_before)
    {
        TimeBeforeNextAttack = time_before;
    }

    /// <summary>
    /// Only enables the configured behavior component; it does not make it the current behavior.
    /// </summary>
    public void ActivateBounceTackleBehavior(Spider tackling_spider)
    {
        if (PostBounceTackleBehavior != null)
        {
            PostBounceTackleBehavior.enabled = true;
        }
    }


    /// <summary>
    /// Reaching the end of a path switches the insect to InsectBehavior_Die.
    /// </summary>
    public void NotifyPathComplete()
    {
        SetCurrentBehavior(typeof(InsectBehavior_Die));
    }

    /// <summary>
    /// Actor location maps to BaseLocation, the pre-jitter anchor, not the rendered position;
    /// setting it does not move the transform.
    /// </summary>
    public override void SetActorLocation(Vector2 loc)
    {
        BaseLocation = loc;
    }

    public override Vector2 GetActorLocation()
    {
        return BaseLocation;
    }

    void UpdateAttackTimers(float deltaTime)
    {
        if (TimeBeforeNextAttack > 0)
        {
            TimeBeforeNextAttack -= deltaTime;
        }
    }
}
