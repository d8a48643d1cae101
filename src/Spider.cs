using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

#if UNITY_EDITOR
using UnityEditor;
#endif

public class Spider : GameObject2D
{
	public bool bIsWorldMapSpider = false;
	
	public bool m_bRightClickToWalk = false;
	
// SOUND
//=======
	private AudioSourcePool m_AudioSourcePool;
	
	public AudioGroup SFX_Landing;
	public AudioGroup SFX_LandingWithThread;
	public AudioGroup SFX_LandingOnWeb;
	public AudioGroup SFX_WalkingOntoWeb;
	public AudioGroup SFX_AnchorBegin;
	public AudioGroup SFX_AnchorEnd;
	public AudioGroup SFX_AnchorSlip;
	public AudioGroup SFX_EatBug;
	public AudioGroup SFX_JumpLight;
	public AudioGroup SFX_JumpStrong;
	public AudioGroup SFX_TopDownJumpLight;
	public AudioGroup SFX_TopDownJumpStrong;
	public AudioGroup SFX_SlipperySlide;
	public AudioGroup SFX_DeathCollision;
	public AudioGroup SFX_ThreadBegin;
	public AudioGroup SFX_ThreadPreSnap;
	public AudioGroup SFX_TopDownFootstepWater;
	public bool m_bSwipeAnywhereToJump = true;
	
	public bool CanSwipeAnywhereToJump
	{
		get
		{
			if( m_bSwipeAnywhereToJump == false )
				return false;
			
			CameraBehavior cam_b
				= camera_manager.current_behavior;
			
			if( cam_b.GetType() == typeof(CameraBehavior_FreeLook) )
				return false;
			
			return true;
		}
	}
	
	public AudioSource m_AudioSource
	{
		get
		{
			if( m_AudioSourcePool == null )
				m_AudioSourcePool = gameObject.GetComponentInChildren<AudioSourcePool>();
			
			return m_AudioSourcePool.GetAudioSource(false);
		}
	}

	public AudioGroup SFX_TookDamage;
	public AudioGroup SFX_DamageByCrushing;
	public AudioGroup SFX_DamageByElectrocution;
	public AudioGroup SFX_DamageByDrowning;
	public AudioGroup SFX_DamageByAcid;
	public AudioGroup SFX_DamageByFalling;
	public AudioGroup SFX_DamageByFire;
	
	public AudioGroup SFX_Death;
	public AudioGroup SFX_DeathByCrushing;
	public AudioGroup SFX_DeathByElectrocution;
	public AudioGroup SFX_DeathByDrowning;
	public AudioGroup SFX_DeathByAcid;
	public AudioGroup SFX_DeathByFalling;
	public AudioGroup SFX_DeathByFire;
	public AudioGroup SFX_DeathByOldAge;
	public float TimeBeforeSFXRespawn = 0.5f;
	public AudioGroup SFX_Respawn;
	public AudioGroup SFX_HighFive;
	public AudioGroup SFX_SpiderHitsSpider;
	
	public UnityEngine.GameObject DeathThemePrefab;
	
	public CardinalDirection InitialFacing = CardinalDirection.RIGHT;
	
	public CardinalDirection find_ground_dir = CardinalDirection.DOWN;
	
	public Vector2 InitialFallDirection = Vector2.zero;
	

// Silk Thread
//	 temporarily allocate these between players
//=============================================
	private bool m_bJumpEnabled = true;
	private bool m_bWalkEnabled = true;
	private bool m_bThreadEnabled = true;

// Silk Thread
//=============
	public SilkThread m_SilkThreadPrefab;
	private UnityEngine.GameObject	m_SilkThreadParent;

// Spider Web
//============
	public SpiderWeb m_SpiderWebPrefab;
	private UnityEngine.GameObject m_SpiderWebParent;

// stats stuff
//=============
	bool m_bAnchored;

// Orientation
//=============
	private Vector2 m_ForwardVector;
	private Vector2 m_NormalVector;
	public float top_down_radius = 14f;
	public float radius = 24f;
	private Vector2 m_FallingVelocity;
	private SpiderInput m_SpiderInput;
	private int m_RemainingSilkThreads;
	private int m_BugsEatenThisCrawl;
	private bool m_bFacingRight;
	private UnityEngine.Vector3[] m_PreviousScales = new UnityEngine.Vector3[10];
	
	private bool	m_bHasInfiniteThread = false;
	
	public bool IsAnchored
	{
		get { return m_bAnchored; }
	}
	
	public bool IsJumpEnabled
	{
		get { return m_bJumpEnabled; }
		set { m_bJumpEnabled = value; }
	}
	
	public bool IsWalkEnabled
	{
		get { return m_bWalkEnabled; }
		set { m_bWalkEnabled = value; }
	}
	
	public bool IsThreadEnabled
	{
		get { return m_bThreadEnabled; }
		set { m_bThreadEnabled = value; }
	}
	
	public Vector2 ForwardVector
	{
		get { return m_ForwardVector; }
	}
	
	public Vector2 NormalVector
	{
		get { return m_NormalVector; }
	}

	
	public Vector3 NormalVector3
	{
		get { return (Vector3)m_NormalVector; }
	}
	
	public Vector2 FallingVelocity
	{
		get { return m_FallingVelocity; }
		set { m_FallingVelocity = value; }
	}
	
	public SpiderInput SpiderInput { get { return m_SpiderInput; } }
	
	public int RemainingSilkThreads
	{
		get
		{
			return m_RemainingSilkThreads;
		}
		protected set
		{
			m_RemainingSilkThreads = value;
		}
	}
	
	public int BugsEatenThisCrawl
	{
		get { return m_BugsEatenThisCrawl; }
	}
	
	public bool HasInfiniteThread
	{
		get { return m_bHasInfiniteThread; }
		set { m_bHasInfiniteThread = value; }
	}

	public float Radius
	{
		get
		{
			if( IsTopDown() )
				return top_down_radius;
			
			return radius;
		}
	}
	public override float GetRadius ()
	{
		return Radius;
	}
	
	public Vector2 WorldSize
	{
		get { return new Vector2( this.Radius*2, this.Radius*2 ); }
	}
	
	public float WalkOffset
	{
		get { return Radius; }
	}
	
	public bool IsInAir
	{
		get { return GetCurrentBehavior().GetBehaviorType() == typeof(SpiderBehavior_Falling) ||
			GetCurrentBehavior().GetBehaviorType() == typeof(SpiderBehavior_SpinningSilk); }
	}
	
	public bool IsTopDownJumping
	{
		get { return GetCurrentBehavior().GetBehaviorType() == typeof(SpiderBehavior_TopDownJump); }
	}
	
	public bool IsOnGround
	{
		get { return GetCurrentBehavior().GetBehaviorType() == typeof(SpiderBehavior_Walking); }
	}

	private SpiderWeb m_CurrentSpiderWeb;

	public bool IsOnSpiderWeb
	{
		get
		{
			return m_CurrentSpiderWeb != null;
		}
	}
	
	public SpiderWeb CurrentSpiderWeb
	{
		get 
		{ 
			return m_CurrentSpiderWeb; 
		}
		set 
		{ 
			if( m_CurrentSpiderWeb )
			{
				m_CurrentSpiderWeb.RemoveGameObjectFromWeb(this);
			}
			
			if( value )
				value.RegisterGameObjectOnWeb(this);
			
			m_CurrentSpiderWeb = value;
		}
	}
	
	private bool	m_bShouldSlip;
	public bool ShouldSlip
	{ 
		get { return m_bShouldSlip; }
		set { m_bShouldSlip = value; }
	}

	private bool	m_bSlipping;
	public bool IsSlipping
	{ 
		get { return m_bSlipping; }
		set { m_bSlipping = value; }
	}
	
	private float m_SlipperySurfaceDot;
	
	private bool m_bFindFloor;
	
	private SpiderWeb m_pAnchoredSpiderWeb;

	private TSGraphEdge		m_AnchoredGraphEdge;
	public SpiderWeb AnchoredSpiderWeb
	{
		get {return m_pAnchoredSpiderWeb;}
		set {m_pAnchoredSpiderWeb = value;}
	}
	public TSGraphEdge AnchoredGraphEdge
	{
		get {return m_AnchoredGraphEdge;}
		set {m_AnchoredGraphEdge = value;}
	}

	public bool IsTeleporting
	{
		get { return m_Teleporting; }
	}
	
	private PCUIManager _pcuimanager;

	public PCUIManager PCUI
	{
		get { return _pcuimanager; }
	}

	private MeshRenderer[] m_SpiderMeshRenderers;
	private bool m_SpiderShowing;
	
	public bool IsVisible
	{
		get { return m_SpiderShowing; }
	}

	bool m_Teleporting;
	

	bool in_water_pool = false;
	public bool InTopDownWaterPool
	{
		get { return in_water_pool; }
	}
	
	void OnTriggerStay2D( Collider2D other )
	{
		CheckCollisionForTackle(other.gameObject);
	}
	
	public int PlayerNumber = 1;
	
	public bool IsPlayerOne
	{
		get { return this.PlayerNumber == 1; }
	}
	
	public bool IsPlayerTwo
	{
		get { return this.PlayerNumber == 2; }
	}
	
	private bool m_bIsGamePlaneTransitionHappening = false;
	public void NotifyGamePlaneTransition(bool bIsTransitioning)
	{
		m_bIsGamePlaneTransitionHappening = bIsTransitioning;
	}

	// Use this for initialization
	protected override void Init ()
	{

		// Register with the initial game plane
		// Well, everything should be waiting to be
		// part of a gameplane to init
		if (CurrentGamePlane == null)
		{
			GamePlaneManager gameplaneManager = GameEngine.Singleton.gameObject.GetComponent<GamePlaneManager>();
			gameplaneManager.RegisterGameObject2DWithGamePlane(this, true);
		}
		
		InitSpiderSkin();

		GameObject camera = GameObject.FindWithTag( "MainCamera" );
		CameraManager cameraManager = camera.GetComponent<CameraManager>();
		cameraManager.RegisterSpider(this);
		
		LevelData level_data = GameEngine.Singleton.CurrentLevelData;
		level_data.RegisterSpider( this );
		
		m_SpiderMeshRenderers = this.GetComponentsInChildren<MeshRenderer>( true );
		m_SpiderShowing = true;

		// set defaults
		m_bAnchored = false;
		m_ForwardVector = new Vector2( 1, 0);
		m_NormalVector = new Vector2( 0, 1 );
		m_bFacingRight = true;
		m_bShouldSlip = false;
		m_bSlipping = false;
		m_SlipperySurfaceDot = Mathf.Cos( Mathf.Deg2Rad *  (180 - GameEngine.Singleton.SlipperySlideAngle) );
		m_bFindFloor = true;

		if(level_data.CurrentGameMode != null)
		{
			m_RemainingSilkThreads = Mathf.Min(level_data.CurrentGameMode.SilkThreadsAtStart, level_data.CurrentGameMode.MaxSilkCount);
		}
		if(level_data.IsCoopMode())
		{
			foreach (Spider spider in level_data.AllSpiders)
			{
				spider.RemainingSilkThreads = Mathf.Min(level_data.CurrentGameMode.MPSilkThreadsAtStart,
														level_data.CurrentGameMode.MaxSilkCount);
				
				HUDManager.Singleton.NotifySilkCountChanged( spider, 0, false );	
			}
		}
		
		GameObject pcui_master = GameObject.FindGameObjectWithTag( "PCUIMaster" );
		if( pcui_master != null )
		{
			_pcuimanager = pcui_master.GetComponent<PCUIManager>();
		}
		
		// must be called last
		base.Init();
		
		Vector2 gravity = GameEngine.Singleton.Gravity.normalized;
		SetOrientationByNormal( gravity );
		
		m_FallingVelocity = Vector2.zero;
		
		MarkNotJumping();
		
		HUDManager.Singleton.NotifySilkCountChanged( this, 0, false );
		
		PositionOnCurrentGamePlane( find_ground_dir, InitialFacing );
		
		// this would be more ideal in Awake, but some cinematics discovery stuff happens in Start
		if( StartCinematicBehavior != null )
		{
			StartCinematicBehavior.enabled = true;
			StartCinematicBehavior = null;
		}
		
		// this should really be in UI code somewhere, but we don't want to introduce a dependency
		// from stuff registering for the gameplane delegate into the HUDManager yet
		if( GameEngine.GetCurrentSceneType() == SceneType.GAME_LEVEL )
			HUDManager.Singleton.InGameHUD.m_GamePlaneCompass.SetCompassDirection( CurrentGamePlane.compass_direction, true );
		
		if( PCUI != null )
		{
			if( !PCUI.jump_arc.HasRegisteredSpider() )
			{
				PCUI.jump_arc.RegisterSpider( this );
				m_pJumpArc = PCUI.jump_arc;
			}
			else if( !PCUI.jump_arc_P2.HasRegisteredSpider() )
			{
				PCUI.jump_arc_P2.RegisterSpider( this );
				m_pJumpArc = PCUI.jump_arc_P2;
			}
		}
	}
	
	void OnEnable()
	{
		if( Initialized && GameEngine.Singleton.CurrentLevelData )
			GameEngine.Singleton.CurrentLevelData.RegisterSpider( this );
	}
	
	void OnDisable()
	{
		if( GameEngine.s_bLevelLoading
			|| GameEngine.s_bAppShuttingDown
			|| Application.isLoadingLevel )
			return;
		
		if( GameEngine.Singleton.CurrentLevelData )
			GameEngine.Singleton.CurrentLevelData.UnregisterSpider( this );
	}
	
	void InitSpiderSkin()
	{
		SpiderSkinInfo info = SpiderSkinDatabase.Singleton.GetSpiderSkinForPlayer( PlayerNumber );
		Metrics.SendEvent( "SpiderSkin:" + info.skin_id );
		
		SKELETON_Side.skeletonDataAsset = info.GetSkelAsset_Side( );
		SKELETON_Side.initialSkinName = info.side_skin_name;
		SKELETON_Side.Initialize();
		
		SKELETON_Top.skeletonDataAsset = info.GetSkelAsset_Top( );
		SKELETON_Top.initialSkinName = info.top_skin_name;
		SKELETON_Top.Initialize();
	}
	
	public void SwitchSkin_Next( bool unlocked_skins_only )
	{
		SpiderSkinDatabase.Singleton.SetSkinID_Next( PlayerNumber, unlocked_skins_only );
		
		InitSpiderSkin();
	}
	
	public void SwitchSkin_Prev( bool unlocked_skins_only  )
	{
		SpiderSkinDatabase.Singleton.SetSkinID_Prev( PlayerNumber, unlocked_skins_only );
		
		InitSpiderSkin();
	}
	
	UIJumpArc m_pJumpArc;
	public void ShowJumpArc()
	{
		if( m_pJumpArc )
			m_pJumpArc.Show();
	}
	
	public void HideJumpArc()
	{
		if( m_pJumpArc )
			m_pJumpArc.Hide();
	}
	
	public SpiderJumpBlur jump_blur;
	protected SkeletonAnimation skeletal_animation;
	public bool IsSkeletal
	{ get { return skeletal_animation != null; } }
	protected SkeletonAnimation[] all_skeletons;
	public SkeletonAnimation SKELETON_Side;
	public SkeletonAnimation SKELETON_Top;
	private AnimInfo ANIM_Current;
	public AnimInfo ANIM_Default;
	public AnimInfo ANIM_TacklePose;
	private float no_rebounce_timer = 0f;
	
	protected override void Awake()
	{
		base.Awake();
		skeletal_animation = GetComponentInChildren<SkeletonAnimation>();
		all_skeletons = GetComponentsInChildren<SkeletonAnimation>( true );
		m_SpiderInput = GetComponent<SpiderInput>();
		
		m_SpiderWebParent = GetSpiderWebParent();
		m_SilkThreadParent = GetSilkThreadParent();
	}
	
	public Vector3[] PreviousScales
	{
		get { return m_PreviousScales; }
	}
	
	private CameraManager m_CameraManager;
	
	public CameraManager camera_manager
	{
		get
		{
			if( m_CameraManager == null )
			{
				GameObject camera = GameObject.FindWithTag( "MainCamera" );
				m_CameraManager = camera.GetComponent<CameraManager>();
			}
			
			return m_CameraManager;
		}
	}
	
	private static float camera_scale_factor = -1f;
	public static float CameraScaleFactor
	{
		get
		{
			if( camera_scale_factor < 0f )
			{
				GameObject camera = GameObject.FindWithTag( "MainCamera" );
				CameraManager cameraManager = camera.GetComponent<CameraManager>();
				
				if( cameraManager != null )
				{
					camera_scale_factor = cameraManager.DPIFactor;
				}
				else
				{
					print( "  WARNING:  CheckScreenLocationDistance called with no camera manager to query for DPI" );
				}
			}
			
			return camera_scale_factor;
		}
	}
	
	public static bool CheckScreenLocationDistance( Vector2 A, Vector2 B, float distance_threshold )
	{
		distance_threshold *= CameraScaleFactor;
		bool isLocationNearSpider = ( A - B ).sqrMagnitude < distance_threshold * distance_threshold;
		
		return isLocationNearSpider;
	}
	
	public bool IsScreenLocationOnSpider( Vector2 screen_loc )
	{
		Vector2 spider_screen_loc = CurrentGamePlane.GameLocationToScreen( Position2 );
		
		return CheckScreenLocationDistance( screen_loc, spider_screen_loc, spider_single_tap_distance );
	}

	
	private bool bForceRotation = false;
	public bool ForceRotation
	{
		set
		{
			bForceRotation = value;
		}
	}
	
	float spider_single_tap_distance = 85f;
	
	// Update is called once per frame:
	protected override void UpdateGameObject (float deltaTime) 
	{
		m_bJustLanded = false;
		
		if( m_Teleporting )
			return;
		
		if( HUDManager.Singleton.IsInLevelCompleteMode()
			|| m_bIsGamePlaneTransitionHappening )
		{
			ShowSpider( false );
			return;
		}
		
		ShowSpider( true );
		CalculateActualVelocity(deltaTime);
		
		// store last n scales
		for( int i = PreviousScales.Length - 1; i > 0; --i )
			PreviousScales[ i ] = PreviousScales[ i - 1 ];
		
		PreviousScales[ 0 ] = new Vector3( WorldSize.x * transform.localScale.x,
											WorldSize.y * transform.localScale.y,
											Mathf.Abs( transform.localScale.z ) );
		
		// update the game object
		base.UpdateGameObject( deltaTime );
		
		// update the rotation
		UpdateRotation(deltaTime);
		
		UpdateTimers( deltaTime );
		UpdatePowerUps( deltaTime );
		
		if( PCUI )
		{
			PCUI.SetSpiderLocation( this.transform.position );
		}
		
		// normally delegate would handle this, but maybe we don't have a delegate for initializing anymore?
		SetPositionZ();
	}
	
	private void UpdateTimers( float deltaTime )
	{
		if( no_rebounce_timer > 0f )
			no_rebounce_timer -= deltaTime;
	}
	
	
	// for animation hack
	public void CancelRebounceTimer()
	{ no_rebounce_timer = 0f; }
	
	
	private const float kImmunityTimePostDamage = 1f;
	
	float trail_time = 0.6f;
	
	void UpdateRotation (float deltaTime)
	{
		float angleInDegrees;
		if (IsTopDown())
		{
			angleInDegrees = TSMath.GetSignedAngleBetween(Vector2.up, m_ForwardVector)*Mathf.Rad2Deg;
		} 
		else 
		{
			angleInDegrees = TSMath.GetSignedAngleBetween(Vector2.up, m_NormalVector)*Mathf.Rad2Deg;
		}
	
		if( bForceRotation )
		{
			this.RotationDegrees = angleInDegrees;
			bForceRotation = false;
		}
		else
		{
			this.RotationDegrees = Mathf.LerpAngle( RotationDegrees, angleInDegrees, Time.deltaTime * 30.0f );
		}
		
		Quaternion offsetQuat = Quaternion.identity;
		Quaternion rotationQuat = Quaternion.AngleAxis( RotationDegrees, Vector3.forward );
		transform.rotation = rotationQuat * offsetQuat;
	}

	// orientation
	//================
	
	public void SetOrientationByNormal( Vector2 normal_vector )
	{
		SetOrientation( CalculateForwardVectorFromNormal( normal_vector ), normal_vector );
	}

	public void SetOrientation( Vector2 forward_vector, Vector2 normal_vector )
	{
		m_NormalVector = normal_vector;
		m_ForwardVector = forward_vector;
	}
	
	public void SetAnchored( bool bAnchored, bool bFromSingleClick )
	{
		if( m_bAnchored == false
			&& bAnchored == true
			&& m_RemainingSilkThreads > 0 )
		{
			m_bAnchored = true;
			SFX_AnchorBegin.Play( m_AudioSource );
		}
		else
		if( m_bAnchored == true
			&& bAnchored == false )
		{
			m_bAnchored = false;
			
			if( bFromSingleClick )
			{
				SFX_AnchorEnd.Play( m_AudioSource );
			}
		}
	}
	

	public void SetFacing( bool bFacingRight )
	{
		if( m_bFacingRight != bFacingRight )
		{
			SetOrientation( -(this.ForwardVector), this.NormalVector );
		}
		
		m_bFacingRight = bFacingRight;

		// temporary until we have large FOV cams
		if( m_bFacingRight == false )
		{
			foreach( SkeletonAnimation anim in all_skeletons )
			{
				if( anim.skeleton.FlipX == false )
				{
					anim.forceUpdateNormals = true;
					anim.skeleton.FlipX = true;
				}
			}
			
			transform.localScale = new Vector3( transform.localScale.x, transform.localScale.y, Mathf.Abs( transform.localScale.z ) * -1f );
		}
		else
		{
			foreach( SkeletonAnimation anim in all_skeletons )
			{
				if( anim.skeleton.FlipX )
				{
					anim.forceUpdateNormals = true;
					anim.skeleton.FlipX = false;
				}
			}
			
			transform.localScale = new Vector3( transform.localScale.x, transform.localScale.y, Mathf.Abs( transform.localScale.z ) );
		}
	}
	
	// This function converts the normal vector into the forward vector depending on which way
	// the spider is facing because we always travel 90 degrees one way or the other
	public Vector2 CalculateForwardVectorFromNormal( Vector2 normal )
	{
		Vector2 forwardVector;
		if( m_bFacingRight )
		{
			forwardVector = TSMath.RotateVector( normal, -90 );
		}
		else
		{
			forwardVector = TSMath.RotateVector( normal, 90 );
		}
		
		return forwardVector;
	}
	
	private bool	m_bEnteredWalkFromWeb = false;
	
	public bool EnteredWalkFromWeb
	{
		get { return m_bEnteredWalkFromWeb; }
		set	{ m_bEnteredWalkFromWeb = value; }
	}

	public void EnterWalkingBehavior( bool bFindFloor, bool bFromWeb = false )
	{
		m_bFindFloor = bFindFloor;
		EnteredWalkFromWeb = bFromWeb;
		this.SetCurrentBehavior(typeof(SpiderBehavior_Walking));
	}
	
	public byte FindFloor( out TSPlaneEdgeHitInfo floor_info, Vector2 start_loc )
	{
		byte collType;
		
		if( m_bFindFloor || CurrentGraphEdge == null )
		{
			
			float dist_to_check = 100f * GameEngine.Singleton.MetersToWorldSpace;
			Vector2 dir_to_check = -NormalVector;
			
			Vector2 target_loc = start_loc + (dir_to_check * dist_to_check);
		
			// Send a raycast down to check collision
			collType = CurrentGamePlane.LineCheck( out floor_info, start_loc, target_loc, 0f, CollisionType.Blocking );
			
			CurrentGraphEdge = floor_info.edge;
		}
		else
		{
			floor_info = new TSPlaneEdgeHitInfo( CurrentGraphEdge.Graph,
													CurrentGraphEdge , 
													Position2, 
													(Vector2)CurrentGraphEdge.Normal,
													0.0f, new Vector2() );
			
			SpiderCollisionGraphEdge sgraphedge = CurrentGraphEdge.GetComponent<SpiderCollisionGraphEdge>();
			collType = (byte)((byte)sgraphedge.m_CollisionType | (byte)CollisionResultType.BLOCKED);
		}
		
		m_bFindFloor = false;
		
		return collType;
	}
	
	public void AlignWithFallDirection( Vector2 fwd_vector )
	{
		SetFacing( fwd_vector.x > 0 ? true : false );
		
		Vector2 norm_vector = TSMath.RotateVector( fwd_vector, 90f );
		if( Vector2.Dot( norm_vector, -Vector2.up ) > 0 )
			norm_vector *= -1f;
		SetOrientation( fwd_vector, norm_vector );
	}
	
	public Vector2 CalculateInitialFallingVelocity()
	{
		return m_SpiderInput.m_JumpInputDirection * m_SpiderInput.m_JumpInputSpeed;
	}
	
	// if we are jumping from a dynamic path, add the moving velocity to the jump,
	// so if we jump in the direction of the motion we will go faster than normal
	public void AddDynamicPathVelocityToInitialJump()
	{
		if( CurrentGraphEdge )
		{
			DynamicSpiderPath dynamic_path = CurrentGraphEdge.GetStartNode().Graph.GetComponent<DynamicSpiderPath>();
			
			if( dynamic_path )
			{
				Vector2 delta = dynamic_path.GetVelocityAtGamePoint( Position2 );
				FallingVelocity += delta;
				
				// and some patch stuff to make the game less ugly:
				transform.position = Position2 + ( delta * Time.deltaTime * 2f );
			}
		}
	}
	
	public GameObject GetSilkThreadParent() 
	{
		GameObject parent = GameObject.FindGameObjectWithTag( "SilkThreadParent" );
		if( parent == null )
		{
			parent = new GameObject();
			parent.name = "SILK THREAD PARENT";
			parent.tag = "SilkThreadParent";
			parent.AddComponent<SilkThreadContainer>();
		}
		
		return parent;
	}
	
	public SilkThread AddNewTopDownSilkThread(Vector2 anchor)
	{
		if (m_SilkThreadParent == null)
		{
			m_SilkThreadParent = GetSilkThreadParent();
		}
		
		SilkThread newThread = (SilkThread) GameObject.Instantiate(m_SilkThreadPrefab);
		newThread.InitializeTopDownSilkThread( this, anchor );
		newThread.transform.parent = m_SilkThreadParent.transform;
		
		SilkThreadContainer.Singleton.AddSilkThread(newThread);
 
		return newThread;
	}
	
	public SilkThread AddNewSilkThread(	Vector2 anchor, 
										Vector2 anchor_real, 
										bool	bStartsOnWeb,
										Spider  threadOwner )
	{
		
		if (m_SilkThreadParent == null)
		{
			m_SilkThreadParent = GetSilkThreadParent();
		}
		
		SilkThread newThread = (SilkThread) GameObject.Instantiate(m_SilkThreadPrefab);
		SpiderCollisionGraphEdge collisionGraphEdge = null;
		if (threadOwner.CurrentGraphEdge != null)
		{
			collisionGraphEdge = threadOwner.CurrentGraphEdge.GetComponent<SpiderCollisionGraphEdge>();
		}
		newThread.InitializeSilkThread( threadOwner, anchor, anchor_real, bStartsOnWeb, threadOwner.AnchoredSpiderWeb, collisionGraphEdge);
		newThread.transform.parent = m_SilkThreadParent.transform;
		
		SilkThreadContainer.Singleton.AddSilkThread(newThread);
 
		return newThread;
	}
	
	public SilkThread AddNewSilkThread(	Vector2 anchor, 
										Vector2 anchor_real, 
										DynamicSpiderPath anchorDynamicPath, 
										Vector2 target, 
										Vector2 target_real, 
										DynamicSpiderPath targetDynamicSpiderPath, 
										Spider threadOwner )
	{
		if (m_SilkThreadParent == null)
		{
			m_SilkThreadParent = GetSilkThreadParent();
		}
		
		SilkThread newThread = (SilkThread) GameObject.Instantiate( m_SilkThreadPrefab );
		SpiderCollisionGraphEdge collisionGraphEdge = null;
		if (threadOwner.CurrentGraphEdge != null)
		{
			collisionGraphEdge = threadOwner.CurrentGraphEdge.GetComponent<SpiderCollisionGraphEdge>();
		}
		
		newThread.InitializeSilkThread(	threadOwner, 
										anchor, 
										anchor_real, 
										anchorDynamicPath, 
										target,
										target_real, 
										targetDynamicSpiderPath, 
										collisionGraphEdge );
		newThread.transform.parent = m_SilkThreadParent.transform;
		
		SilkThreadContainer.Singleton.AddSilkThread(newThread);
 
		return newThread;
	}

	public void RemoveSilkThread(SilkThread thread)
	{
		if( GetCurrentBehavior() )
		{
			GetCurrentBehavior().NotifySilkThreadBroken( thread );
		}
		
		// first time through we need to cache the tagged object
		if (m_SilkThreadParent == null)
		{
			m_SilkThreadParent = GetSilkThreadParent();
		}
		
		SilkThreadContainer.Singleton.RemoveSilkThread(thread);
	}

	public void AddSilkThreadResource(int silk)
	{
		if( m_bHasInfiniteThread )
			return;
		
		int old_silk = m_RemainingSilkThreads;
		
		m_RemainingSilkThreads += silk;
		m_RemainingSilkThreads = Mathf.Min(GameEngine.Singleton.CurrentLevelData.CurrentGameMode.MaxSilkCount, m_RemainingSilkThreads);
		int net_silk_change = m_RemainingSilkThreads - old_silk;
		
		if( net_silk_change != 0 )
			HUDManager.Singleton.NotifySilkCountChanged( this, net_silk_change, true );
	}
	
	public void RemoveSilkThreadResource(int silk, bool show_animated_text)
	{
		if( m_bHasInfiniteThread )
			return;
		
		if( silk == 0 )
			return;
		
		int old_silk = m_RemainingSilkThreads;
		
		m_RemainingSilkThreads -= silk;
		m_RemainingSilkThreads = Mathf.Max(0, m_RemainingSilkThreads);
		int net_silk_change = m_RemainingSilkThreads - old_silk;
		
		if( net_silk_change != 0 )
			HUDManager.Singleton.NotifySilkCountChanged( this, net_silk_change, show_animated_text );
	}
		
	public GameObject GetSpiderWebParent()
	{
		GameObject parent = GameObject.FindGameObjectWithTag( "SpiderWebParent" );
		if( parent == null )
		{
			parent = new GameObject();
			parent.name = "SPIDER WEB PARENT";
			parent.tag = "SpiderWebParent";
			parent.AddComponent<SpiderWebContainer>();
		}
		
		return parent;
	}
	
	public SpiderWeb AddNewSpiderWeb(Poly2D poly,
									 int num_virtual_threads,
										bool bIsSharedWeb,
									 	DynamicSpiderPath dynamicSpiderPath,
									 	SilkThread[] associatedThreads)
	{
		if( m_SpiderWebParent == null )
		{
			m_SpiderWebParent = GetSpiderWebParent();
		}
		
		SpiderWeb newWeb = (SpiderWeb) GameObject.Instantiate( m_SpiderWebPrefab );
		newWeb.InitializeSpiderWeb( poly, num_virtual_threads, this, dynamicSpiderPath, associatedThreads, m_SpiderWebParent );
		
		SpiderWebContainer.Singleton.AddSpiderWeb( newWeb );
		
		int num_threads = newWeb.Poly.NumVerts - num_virtual_threads;
		if( num_threads > 2 )
		{
			float web_area = newWeb.Poly.Area;
			Metrics.Singleton.NotifyWebCreated( web_area, num_threads );
		}
		
		return newWeb;
	}
	
	public void RemoveSpiderWeb( SpiderWeb web, bool bIsBeingReplaced )
	{
		if( bIsBeingReplaced )
		{
			web.DestroyWeb( false, false );
		}
		else
		{
			web.DestroyWeb( true, false );
		}
	}
	
	public void NotifyWebDestroyed(SpiderWeb web)
	{
		if( CurrentSpiderWeb == web )
		{
			this.InitFall( false, Vector2.zero );
		}
		
		Metrics.Singleton.NotifyWebBroken();
		SpiderWebContainer.Singleton.RemoveSpiderWeb( web );
	}

	public void EatInsect( Insect insectToEat, InsectEatenType eaten_type )
	{
		if( insectToEat.SFX_EatenOverride.m_clipList.Length > 0 )
		{
			insectToEat.SFX_EatenOverride.Play( m_AudioSource );
		}
		else
		{
			SFX_EatBug.Play( m_AudioSource );
		}

		AddSilkThreadResource( insectToEat.SilkValue );
		
		if( insectToEat.is_speed_power_up )
			ActivateSpeedPowerUp();
		//doing this here since HUD Manager alerts when a new bug is eaten
		if( IsOnSpiderWeb )
		{
			m_BugsEatenThisCrawl++;
		}
		ScoreType score_type = (eaten_type == InsectEatenType.EATEN_ON_WEB) ? ScoreType.WEB_INSECT_EATEN : ScoreType.NON_WEB_INSECT_EATEN;
		GameEngine.Singleton.CurrentLevelData.CurrentGameMode.NotifyInsectEaten( this, insectToEat, m_BugsEatenThisCrawl, score_type );
		
		Metrics.Singleton.NotifyInsectEaten( insectToEat );
		
		Metrics.Singleton.NotifyMultiplierChange();
		
		if( insectToEat.unlock_achievement != null )
		{
			BrasaVik.AchievementsManager.Singleton.UnlockAchievement( insectToEat.unlock_achievement );
		}
		
		insectToEat.SendEatenNotifications();
		
		Destroy( insectToEat.gameObject );
	}
	
	
	
	void ActivateSpeedPowerUp()
	{
		if( m_SpeedPowerUpTimer > 0f )
			m_SpeedPowerUpTimer += 10f;
		else
			m_SpeedPowerUpTimer = 10f;
		
		trails_deactivating = false;
		
		TurnOnPowerUpEffects();
	}
	
	void DeactivateSpeedPowerUp( bool bImmediate )
	{
		if( power_up_trails.gameObject.activeSelf
			&& trails_deactivating == false )
		{
			trails_deactivating = true;
			m_SpeedPowerUpTimer = 0f;
			
			// trails
			if( power_up_trails )
			{
				if( bImmediate )
				{
					power_up_trails.time = 0f;
					power_up_trails.gameObject.SetActive( false );
				}
				else
				{
					trail_time_interp.Setup( power_up_trails.time, 0f, trail_time, INTERP.Linear );
				}
			}
		}
	}
	
	void TurnOnPowerUpEffects()
	{
		// trails
		if( power_up_trails )
		{
			power_up_trails.gameObject.SetActive( true );
			
			trail_time_interp.Setup( 0f, trail_time, trail_time, INTERP.Linear );
		}
	}
	
	public void TurnOffPowerUpEffects()
	{
		if( power_up_trails.gameObject.activeSelf )
		{
			// trails
			if( power_up_trails )
			{
				if( trail_time <= 0f )
				{
					trail_time = power_up_trails.time;
				}
				
				power_up_trails.time = 0f;
				power_up_trails.gameObject.SetActive( false );
				
				turn_power_up_back_on_time = Time.time + 0.25f;
			}
		}
	}
	
	public float turn_power_up_back_on_time;
	
	private float m_SpeedPowerUpTimer = -1f;
	public UnityEngine.TrailRenderer power_up_trails;
	SmoothInterpolator1D
		trail_time_interp = new SmoothInterpolator1D();
	
	bool trails_deactivating = false;
	
	void UpdatePowerUps( float deltaTime )
	{
		if( m_SpeedPowerUpTimer > 0f )
		{
			if( power_up_trails != null
				&& !power_up_trails.gameObject.activeSelf
				&& !trails_deactivating )
			{
				if( Time.time < turn_power_up_back_on_time )
					return;
				
				TurnOnPowerUpEffects();
			}
			
			if( power_up_trails != null
				&& power_up_trails.gameObject.activeSelf )
			{
				trail_time_interp.Interpolate( deltaTime );
				power_up_trails.time = trail_time_interp.GetValue();
			}
			
			m_SpeedPowerUpTimer -= deltaTime;
			
			if( m_SpeedPowerUpTimer <= 0f )
			{
				DeactivateSpeedPowerUp( false );
			}
		}
		else
			if( power_up_trails != null
				&& power_up_trails.gameObject.activeSelf )
			{
				bool done = trail_time_interp.Interpolate( deltaTime );
				power_up_trails.time = trail_time_interp.GetValue();
			
			if( done )
				power_up_trails.gameObject.SetActive( false );
			}
	}
	
	public bool IsSpeedPowerUpActive()
	{
		return m_SpeedPowerUpTimer > 0f; 
	}

	public void ResetBugsEatenThisCrawl()
	{
		if (m_BugsEatenThisCrawl > 0)
		{
			m_BugsEatenThisCrawl = 0;
		}
		
		if( bIsWorldMapSpider )
			return;
		
		GameEngine.Singleton.CurrentLevelData.CurrentGameMode.ResetWebMultiplier( this );
	}
	
	public Vector2 FindAnchorLocation ( Vector2 floor_location, Vector2 anchor_direction, GamePlane gamePlane, float force_embed_dist = 0f, TSGraphEdge ignore_edge = null)
	{
		float embedAmount = (WorldSize.x)/2;
		
		if (force_embed_dist > 0)
		{
			Vector2 end_anchor = floor_location + anchor_direction *(embedAmount + force_embed_dist);
			return end_anchor;
		}

		
		Vector2 start = floor_location + anchor_direction * GameEngine.Singleton.ThreadEmbedMinOffset;
		Vector2 end = start + anchor_direction * GameEngine.Singleton.ThreadEmbedMaxOffset;
		
		// do a check from the start of our embed point but extent it max embed amount into the floor
		TSPlaneEdgeHitInfo[] hitInfos = CurrentGamePlane.LineCheckAll( start, end, true );

		foreach (TSPlaneEdgeHitInfo info in hitInfos)
		{
			if (info.edge == CurrentGraphEdge)
				continue;
			
			if( info.edge == ignore_edge )
				continue;
			
			return info.point;
		}
		
		return end;
	}

	public void InvalidateTouch()
	{
		if ( m_SpiderInput != null)
		{
			// prevent the input from processing this click as a new
			// fling
			m_SpiderInput.m_bTouchActive = false;
		}
	}

	public override void SetCurrentGamePlane(GamePlane newPlane, Transform entryPoint = null)	
	{
		base.SetCurrentGamePlane(newPlane, entryPoint);
		
		if( GameEngine.Singleton.CurrentLevelData != null )
		{
			m_GamePlaneTimeStamp = GameEngine.Singleton.CurrentLevelData.LevelTime;
		}
		
		if( jump_blur )
			jump_blur.TurnOffBlurImmediate();
		
		GameEngine.Singleton.CurrentLevelData.NotifySpiderVisitedGamePlane( newPlane );
	}
	
	public override void SetCurrentGamePlane ( GamePlane newPlane, Vector2 entryPosition )
	{
		base.SetCurrentGamePlane(newPlane, entryPosition);
		
		if( GameEngine.Singleton.CurrentLevelData != null )
		{
			m_GamePlaneTimeStamp = GameEngine.Singleton.CurrentLevelData.LevelTime;
		}
		
		if( jump_blur )
			jump_blur.TurnOffBlurImmediate();
		
		GameEngine.Singleton.CurrentLevelData.NotifySpiderVisitedGamePlane( newPlane );
	}
	
	// timestamp is used for short duration invincibility on new planes
	private float m_GamePlaneTimeStamp;
	public float GetTimeOnCurrentGamePlane()
	{
		if( GameEngine.Singleton.CurrentLevelData != null )
		{
			return GameEngine.Singleton.CurrentLevelData.LevelTime - m_GamePlaneTimeStamp;
		}
		else
			return 0;
	}
	
	public void NotifyEnteredTeleporter()
	{
		SpiderBehavior_SpinningSilk silk = GetCurrentBehavior() as SpiderBehavior_SpinningSilk;
		if( silk != null )
		{
			silk.AbandonThread( true );
		}
		
		TurnOffPowerUpEffects();
		
		m_Teleporting = true;
		simplify_movement_volumes.Clear();
	}
	
	public void NotifyExitedTeleporter()
	{
		m_Teleporting = false;
	}
	
	public void RandomlyOffsetPosition( float offset )
	{
		float random_angle = UnityEngine.Random.Range( 0f, 360f );
		Vector2 normal = TSMath.DegreesToVector2( random_angle );
		
		// the normal of the edge will be slightly different
		// on top and bottom position, and that's generally fine.
		Vector2 bottom_pos = Position2;
		Vector2 top_pos = bottom_pos + normal * offset;
		TSPlaneEdgeHitInfo hit;
		byte collType = CurrentGamePlane.LineCheck( out hit, bottom_pos, top_pos );		
		
		if( ( collType & (byte)CollisionResultType.BLOCKED ) != 0 )
		{
			transform.position = hit.point + ( (Vector2)hit.edgeNormal * Radius );
		}
		else
		{
			Vector2 dir = bottom_pos - top_pos;
			dir.Normalize();
			
			transform.position = top_pos + ( dir * Radius );
		}
	}
	
	public void PositionOnCurrentGamePlane( Vector2 place_direction, CardinalDirection facing )
	{
		FallingVelocity = Vector2.zero;
		MarkNotJumping();
		
		if( CurrentGamePlane.is_top_down_plane )
		{
			SetCurrentBehavior(typeof(SpiderBehavior_TopDownCrawl));
			SetOrientation( place_direction, TSMath.RotateVector( place_direction, -90 ) );
		}
		else
		{
			if( TSMath.IsNearlyZero( place_direction ) )
			{
				InitFall( false, InitialFallDirection );
				return;
			}
			
			// shoot a ray from the minus distance in the fall direction
			// and place us on the first surface we hit... if we didn't hit
			// anything we will leave the spider frozen in the air

			Vector2 from = Position2;
			Vector2 offset = place_direction * 1000.0f;
			Vector2 to = from + offset;
			TSPlaneEdgeHitInfo hitInfo;
			
			byte result = CurrentGamePlane.LineCheck( out hitInfo, from, to, 0f, CollisionType.Blocking );

			if ( ( result & (byte)CollisionResultType.BLOCKED ) != 0)
			{
				// stick us to the location
				Vector2 loc = hitInfo.point;
				transform.position = loc;
				SetOrientationByNormal( hitInfo.edgeNormal );
				
				// store the last known safe position for the edge case emergency zone
				// where the normal check fails and we fall off the map
				LastKnownSafeGroundPosition = Position2;
				LastKnownSafeNormal = hitInfo.edgeNormal;
				
				this.CurrentGraphEdge = hitInfo.edge;

				this.EnterWalkingBehavior( false );
				
				SpiderBehavior_Walking walk_b = GetCurrentBehavior() as SpiderBehavior_Walking;
				if( walk_b )
				{
					walk_b.ResetMoveDirection();
					walk_b.Init();
				}
			}
			else
			{
				// leave the spider frozen in the air
				InitFall( false, Vector2.zero );
			}
			
			// we may get a override in the direction we will face,
			// this rather simple enum is used for levels that we know will work in 
			// this fashion
			if (facing == CardinalDirection.RIGHT)
				SetFacing(true);
			else if (facing == CardinalDirection.LEFT)
				SetFacing(false);
		}
	}
	
	public void PositionOnGround( Vector3 destination, Vector2 find_ground_dir, CardinalDirection facing )
	{
		transform.position = destination;
		PositionOnCurrentGamePlane( find_ground_dir, facing );
	}
	
	public void PositionOnCurrentGamePlane( CardinalDirection place_direction, CardinalDirection facing )
	{
		PositionOnCurrentGamePlane( CardinalDirectionHelper.GetDir( place_direction ), facing );
	}
	
	public void InitFall( bool bIsSlipping, Vector2 fall_velocity )
	{
		m_JumpPhase = JumpPhase.FALLING_NOT_JUMPING;
		
		this.IsSlipping = bIsSlipping;
		
		FallingVelocity = fall_velocity;
		
		
		this.SetCurrentBehavior(typeof(SpiderBehavior_Falling));
	}
	
	public bool CanWalkOnSlipperySurface( Vector2 surface_normal )
	{
		float dot = Vector2.Dot( -Vector2.up, surface_normal );
		if( dot < m_SlipperySurfaceDot )
			return true;
		
		return false;
	}
	
	public float GetMouseClickJumpSpeedDistThresh()
	{
		CameraProperties cam_props = null;
		CameraManager camera_manager = Camera.main.GetComponent<CameraManager>();
		if( camera_manager != null )
		{
			cam_props = camera_manager.GetCurrentCameraProperties();
		}
		
		float cam_dist = cam_props.FollowDistance;
		float height = (2.0f * cam_dist) * (Mathf.Tan(Camera.main.fieldOfView * 0.5f * Mathf.Deg2Rad));
		
		// dist threshold will be 1/3 of the total screen height
		float cam_dist_threshholdt = height * 0.333f;
		
		return cam_dist_threshholdt;
	}
	
	public enum DamageType
	{
		DEFAULT,
		CRUSHED,
		ELECTROCUTED,
		DROWNED,
		ACID,
		FALLING,
		OLDAGE,
		FIRE,
	}
	
	private DamageType	m_DeathType;
	
	public DamageType DeathType
	{
		get { return m_DeathType; }
	}
	
	public bool IsDead()
	{
		if( GetCurrentBehavior() && GetCurrentBehavior().GetBehaviorType() == typeof(SpiderBehavior_Death) )
		{
			return true;
		}
		
		return false;
	}
	
	public void Die( DamageType death_type )
	{
		if( IsDead() )
			return;
		
		m_DeathType = death_type;
		
		switch( death_type )
		{
	    case DamageType.DEFAULT:
			SFX_Death.Play( m_AudioSource );
			
			Metrics.Singleton.TrackStat( "DIED_DEFAULT", true );
			break;
	    case DamageType.DROWNED:
			SFX_DeathByDrowning.Play( m_AudioSource );
			
			Metrics.Singleton.TrackStat( "DIED_DROWNED", true );
			break;
	    case DamageType.ELECTROCUTED:
			SFX_DeathByElectrocution.Play( m_AudioSource );
			
			Metrics.Singleton.TrackStat( "DIED_ELECTROCUTION", true );
			break;
	    case DamageType.CRUSHED:
			SFX_DeathByCrushing.Play( m_AudioSource );
			
			Metrics.Singleton.TrackStat( "DIED_CRUSHED", true );
			break;
	    case DamageType.ACID:
			SFX_DeathByAcid.Play( m_AudioSource );
			
			Metrics.Singleton.TrackStat( "DIED_ACID", true );
			break;
	    case DamageType.FALLING:
			SFX_DeathByFalling.Play( m_AudioSource );
			
			Metrics.Singleton.TrackStat( "DIED_FALLING", true );
			break;
		case DamageType.OLDAGE:
			SFX_DeathByOldAge.Play( m_AudioSource );
			
			Metrics.Singleton.TrackStat( "DIED_OLDAGE", true );
			break;
		case DamageType.FIRE:
			SFX_DeathByFire.Play( m_AudioSource );
			
			Metrics.Singleton.TrackStat( "DIED_FIRE", true );
			break;
		}
		
		PlayDamageVisualEffects( death_type );
		
		Metrics.SendEvent( "SpiderDeath:" + Application.loadedLevelName + ":" + death_type );
		
		SetCurrentBehavior(typeof(SpiderBehavior_Death));
		
		HUDManager.Singleton.SetHUDState( HUDState.HUD_InGame_Dying, false, false );
		
		if( death_type != DamageType.OLDAGE )
			UnityEngine.GameObject.Instantiate( DeathThemePrefab );
		
		GameEngine.Singleton.CurrentLevelData.CurrentGameMode.GameOver( death_type );
	}
	
	public void StartAnim( AnimInfo anim_info )
	{
		if( anim_info.Skeleton != skeletal_animation )
		{
			skeletal_animation.gameObject.SetActive( false );
			skeletal_animation = anim_info.Skeleton;
			skeletal_animation.forceUpdateNormals = true;
			skeletal_animation.gameObject.SetActive( true );
		}
		
		
		if( anim_info.HasData() == false
			|| skeletal_animation == null
			|| skeletal_animation.HasAnim( anim_info.AnimName ) == false )
		{
			if( anim_info == ANIM_Default )
				return;
			
			print( "  ANIMATION NOT FOUND :  " + anim_info.AnimName );
			StartAnim( ANIM_Default );
			return;
		}
		
		ANIM_Current = anim_info;
		
		if( ANIM_Current.Skeleton != skeletal_animation )
		{
			skeletal_animation.gameObject.SetActive( false );
			skeletal_animation = ANIM_Current.Skeleton;
			skeletal_animation.gameObject.SetActive( true );
		
		}
		
		// reset the modifier which can be used to adjust the speed of the current anim
		ANIM_Current.timeScaleModifier = 1f;
		
		ANIM_Current.Skeleton.PlayAnim( ANIM_Current.AnimName, ANIM_Current.bLooping, ANIM_Current.AnimRate, true );
	}
	
	public void SetCurrentAnimRateScalar( float scalar )
	{
		ANIM_Current.timeScaleModifier = scalar;
		
		skeletal_animation.timeScale = ANIM_Current.AnimRate;
	}
	
	public bool IsPlayingAnim( AnimInfo anim_info )
	{
		return skeletal_animation.IsAnimPlaying( anim_info.AnimName );
	}
	
	public bool IsCurrentAnimFinished()
	{
		return skeletal_animation.IsCurrentAnimFinished();
	}


	public override bool RegisterToGamePlane()
	{
		return false;
	}

	private bool bWasTackling;

	public bool UpdateTackle (Vector2 start, Vector2 end)
	{
		bool potential_finish = false;
		if( current_tackle_targets.Count > 0 )
		{
			potential_finish = UpdateTackleTargetLocations( end );
			bWasTackling = true;
		}
		
		if( bWasTackling && current_tackle_targets.Count == 0)
		{
			bWasTackling = false;
			
			var spider_behavior = GetCurrentBehavior() as SpiderBehavior;
			spider_behavior.NotifyTackleFinished();

		}
		
		return potential_finish;
	}
	
	private const float kRebounceTime = 1f;
	
	private List<Insect> current_tackle_targets = new List<Insect>();
	public float MinBounceTackleSpeed = 50f;
	public float MaxBounceTackleSpeed = 75f;
	
	public void RemoveFromTackleList( Insect insect )
	{
		current_tackle_targets.Remove( insect );
	}
	
	private void BounceOffTackleTarget( Insect pTarget )
	{
		// get the falling speed first
		float spiderSpeed = FallingVelocity.magnitude;
		float bounce_speed = TSMath.LinearNormalize( spiderSpeed, 500f, 1000f, MinBounceTackleSpeed, MaxBounceTackleSpeed );
		
		pTarget.ActivateBounceTackleBehavior( this );
		
		bool bDoBounce = false;
		InsectBehavior_Falling falling_behavior = pTarget.GetCurrentBehavior() as InsectBehavior_Falling;
		if( falling_behavior )
		{
			if( falling_behavior.GetBehaviorExecutionTime() > 0.133f )
			{
				bDoBounce = true;
			}
		}
		else
		{
			bDoBounce = true;	
		}
		
		if( bDoBounce )
		{
			if( falling_behavior )
			{
				falling_behavior.NotifySpiderBounceTackle();
			}
			
			Vector2 spiderTransVector = FallingVelocity.normalized;
			pTarget.ApplyPushForce(spiderTransVector, spiderSpeed);
			
			FallingVelocity = spiderTransVector * -bounce_speed;
			InitFall( true, FallingVelocity );
			no_rebounce_timer = kRebounceTime;
		}
	}
	
	private Insect last_bounce_tackle_target = null;
	private Insect ignore_tackle_target;
	
	public bool CheckForSideViewTackle( Insect pTarget )
	{
		if( IsInAir == false )
			return false;
		
		if( pTarget == null )
			return false;
		
		if( pTarget == ignore_tackle_target )
			return false;
			
		if( pTarget.can_be_tackled == false )
			return false;
		
		if( pTarget.ImmuneToTackles )
			return false;
			
		if( pTarget.IsInStasis() )
			return false;

		if( pTarget.CurrentGamePlane != this.CurrentGamePlane )
			return false;

		if( current_tackle_targets.Contains( pTarget ) )
			return false;
		
		SpiderWeb collidingWeb = SpiderWebContainer.Singleton.CheckForSpiderWeb(pTarget.Position2, this.CurrentGamePlane, 0f);
		if( collidingWeb != null )
			return false;
		
		// bounce is a completely different code path
		if( pTarget.tackle_means_bounce )
		{
			return TryBounceTackle( pTarget );
		}
		
		InsectBehavior_Tackled behav = pTarget.gameObject.GetComponent<InsectBehavior_Tackled>();
		if( behav == null )
			return false;
		
		if( !behav.CanActivate() )
			return false;
		
		InitiateSideViewTackle( pTarget );
		
		return true;
	}
	
	private bool TryBounceTackle( Insect pTarget )
	{
		if( last_bounce_tackle_target == pTarget
			&& no_rebounce_timer > 0f )
			return false;
		
		BounceOffTackleTarget( pTarget );
		last_bounce_tackle_target = pTarget;
		return true;
	}
	
	private void InitiateSideViewTackle( Insect pTarget )
	{
		current_tackle_targets.Add( pTarget );
		
		StartAnim( ANIM_TacklePose );

		InsectBehavior_Tackled behav = pTarget.gameObject.GetComponent<InsectBehavior_Tackled>();
		behav.tackler = this;
		behav.enabled = true;
		
		Metrics.Singleton.NotifyInsectsTackled( this, current_tackle_targets );
		
	}
	
	// returns true if an insect is standing on the spiderweb currently...
	// we can then indicate that bug tackled action
	private bool UpdateTackleTargetLocations( Vector2 end_loc )
	{
		if( current_tackle_targets.Count == 0 )
			return false;

		Vector2 new_pos = end_loc;
		
		for( int i = 0; i < current_tackle_targets.Count; i++ )
		{
			Insect target = current_tackle_targets[ i ];			
			
			// update its location
			// first need to determine the direction it should be going...
			// this will be the direction from its center to the spider at initial tackle time...
			// once we are in motion it will always be relative to the velocity of the spiders, regardless how much they 
			// rotate around
			
			float target_radii = target.Radius;
			
			Vector2 transVector = ActualVelocity;
			if( TSMath.IsNearlyZero( transVector ) )
			{
				transVector = target.Position2 - end_loc;
			}
			
			transVector.Normalize();
			new_pos += transVector * target_radii;

			target.transform.position = new_pos;
			
			// even though it should be some extra positional offset, we are using marker geometry
			// and marker geometry will not tell the truth, so to be safe we will not add an additional
			// offset.  it does not effect gameplay though since its all graphical stuff
			
			TSPlaneEdgeHitInfo target_check_info;
			Vector2 target_next_pos = new_pos + transVector * target_radii;
			byte target_collType = CurrentGamePlane.LineCheck( out target_check_info, new_pos, target_next_pos, 0f, CollisionType.Blocking);
			
			if( (target_collType & (byte)CollisionResultType.BLOCKED) != 0 )
			{
				if( target_check_info.edge == PreviousGraphEdge )
				{
					return false;
				}
				
				FinishTackleIntoEdge( target, false, target_check_info.edge );
			}
			else
			{
				SpiderWeb collidingWeb = SpiderWebContainer.Singleton.CheckForSpiderWeb(new_pos, this.CurrentGamePlane, 0f);
				if( collidingWeb != null )
				{
					return FinishTackleIntoWeb( target, collidingWeb );
				}
			}
		}
		
		return false;
	}
	
	private bool FinishTackleIntoWeb( Insect tackle_target, SpiderWeb web )
	{
		CheckTackleAchievements( tackle_target, true );
		
		ignore_tackle_target = tackle_target;
		last_bounce_tackle_target = tackle_target;
		
		if( tackle_target.web_tackle_means_spider_bounce )
		{
			tackle_target.TrapOnWeb( web, tackle_target.Position2, true);
			
			// make sure we are not off the web after the tackle
			AdjustPositionOffWeb( web );
			
			BounceOffTackleTarget( tackle_target );
			RemoveFromTackleList( tackle_target );
			
			CurrentSpiderWeb = null;
			return true;
		}
		else
		{
			tackle_target.NotifyTackleFinished( this, null );
			RemoveFromTackleList( tackle_target );
			return false;
		}
	}
	
	private void AdjustPositionOffWeb( SpiderWeb web )
	{
		Vector2 pos = Position2;
		LineSegment line;
		Vector2 closest_point;
		if( web.Poly.GetNearestPointOnPolyEdge( pos, 1000f, out closest_point, out line ) )
		{
			Vector2 edge_dir = line.B - line.A;
			edge_dir.Normalize();
			Vector2 edge_normal = edge_dir;
			edge_normal = TSMath.RotateVector( edge_normal, 90f );
			
			Vector2 new_pos = closest_point + ( edge_normal * Radius );
			
			transform.position = new_pos;
		
		}
	}
	
	private void FinishTackleIntoEdge( Insect tackle_target, bool bLanded, TSGraphEdge tackle_edge = null )
	{
		CheckTackleAchievements( tackle_target, false );
		
		if( bLanded )
		{
			ignore_tackle_target = null;
		}
		else
		if( current_tackle_targets.Count == 0 )
		{
			ignore_tackle_target = null;
		}
		else
		{
			ignore_tackle_target = tackle_target;
		}
		
		if( tackle_target.tackle_means_bounce == false )
		{
			tackle_target.NotifyTackleFinished( this, tackle_edge );
		}
		
		RemoveFromTackleList( tackle_target );
	}
	
	public bool FinishTackle (bool bLanded, TSGraphEdge tackle_edge = null)
	{
		if( bLanded )
		{
			ignore_tackle_target = null;
		}
		else
		if( current_tackle_targets.Count == 0 )
		{
			ignore_tackle_target = null;
		}
		else
		{
			ignore_tackle_target = current_tackle_targets[0];
		}
		
		bool bIsOnWeb = false;
		
		while( current_tackle_targets.Count > 0 )
		{
			Insect tackle_target = current_tackle_targets[ current_tackle_targets.Count - 1 ];
			if( tackle_edge != null )
			{
				FinishTackleIntoEdge( tackle_target, bLanded, tackle_edge );
			}
			else
			if( FinishTackleIntoWeb( tackle_target, CurrentSpiderWeb ) )
			{
				bIsOnWeb = true;
			}
			
			RemoveFromTackleList( tackle_target );
		}
				
		if( tackle_edge != null )
			ResetBugsEatenThisCrawl( );
		
		return bIsOnWeb;
	}
	
	private int zorro_insects_required = 3;
	private int zorro_count = 0;
	private float zorro_timestamp = 0;
	private float zorro_time_threshold = 30f;
	
	private void CheckTackleAchievements( Insect current, bool bIntoWeb )
	{
		if( current
			&& current.insect_type_id == "INSECT_HORNET_ANGRY" )
		{
			if( zorro_count == 0 )
				zorro_timestamp = Time.time;
			
			bool expired = Time.time - zorro_timestamp > zorro_time_threshold;
			if( expired )
			{
				zorro_count = 0;
				zorro_timestamp = Time.time;
			}
			
			zorro_count += 1;
			
			if( zorro_count == zorro_insects_required )
			{
				BrasaVik.AchievementsManager.Singleton.UnlockAchievement( "achievement_zorro" );
			}
		}
		
		// careful since null was tested
		if( bIntoWeb
			&& LastJumpWasFromWeb
			&& current
			&& current.insect_type_id.Contains( "HORNET" ) )
		{
			BrasaVik.AchievementsManager.Singleton.UnlockAchievement( "achievement_entrapment" );
		}
		
		if( m_BugsEatenThisCrawl >= dessert_bugs_req_on_crawl
			&& current.insect_type_id.Contains( "HORNET" ) )
		{
			BrasaVik.AchievementsManager.Singleton.UnlockAchievement( "achievement_dessert" );
		}
		
		if( current_tackle_targets.Count >= shishkebab_bugs_req )
		{
			bool all_hornets = true;
			foreach( Insect ins in current_tackle_targets )
			{
				if( ins.insect_type_id == "INSECT_DRAGONFLY" )
					all_hornets = false;
			}
			
			if( all_hornets )
			{
				BrasaVik.AchievementsManager.Singleton.UnlockAchievement( "achievement_shishkebab" );
			}
		}
		
		if( current_tackle_targets.Count >= 2
			&& current_tackle_targets[ 0 ].insect_type_id == "INSECT_DRAGONFLY"
			&& current_tackle_targets[ 1 ].insect_type_id.Contains( "HORNET" ) )
		{
			BrasaVik.AchievementsManager.Singleton.UnlockAchievement( "achievement_tackledragonflyhornet" );
		}
		
		if( current_tackle_targets.Count == 5 )
		{
			bool all_gnats = true;
			foreach( Insect ins in current_tackle_targets )
			{
				if( ins.insect_type_id != "INSECT_GNAT" )
				{
					all_gnats = false;
					break;
				}
			}
			
			if( all_gnats )
			{
				BrasaVik.AchievementsManager.Singleton.UnlockAchievement( "achievement_tacklegnatcluster" );
			}
		}
	}
	
// TOP DOWN TACKLE
//================

	private void CheckForTopDownTackle( Insect insect )
	{
		if( IsTopDownJumping == false )
			return;
		
		if( insect != null && insect.can_be_tackled )
		{
			InsectBehavior_TopDownTackled td_behavior = insect.gameObject.GetComponent<InsectBehavior_TopDownTackled>();
			if( td_behavior != null && td_behavior.CanActivate() )
			{
				InitiateTopDownTackle( insect, td_behavior );
			}
		}
	}
	
	private int dessert_bugs_req_on_crawl = 10;
	private int shishkebab_bugs_req = 2;
	private List<Insect> tackled_insects = new List<Insect>();
	private void InitiateTopDownTackle( Insect insect, InsectBehavior_TopDownTackled tackled_behavior )
	{
		tackled_insects.Add( insect );
		tackled_behavior.enabled = true;
	}
	
	public float top_down_single_insect_tackle_speed_thresh = 185f;
	
	public void UpdateTopDownTackleTargets( float deltaTime, Vector2 new_spider_position )
	{
		if( tackled_insects.Count <= 0 )
			return;
		
		float cumulative_tackled_radii = Radius * 1.25f;
		Vector2 transVector = ActualVelocity;
		
		foreach( Insect insect in tackled_insects )
		{
			cumulative_tackled_radii += insect.Radius;
			
			if( TSMath.IsNearlyZero( transVector ) )
			{
				transVector = insect.Position2 - new_spider_position;
			}
			
			transVector.Normalize();
			
			Vector2 new_pos = new_spider_position + ( transVector * cumulative_tackled_radii );
			
			insect.transform.position = new_pos;
			cumulative_tackled_radii += insect.Radius;
		}
		
		// do one collision check against the edge of the last insect
		Insect last_insect = tackled_insects[ tackled_insects.Count - 1 ];
		float last_insect_radii = last_insect.Radius;
		
		Collider2D collider = CurrentGamePlane.PointCheck( new_spider_position + ( transVector * cumulative_tackled_radii ), last_insect_radii, TSCollisionLayers.LevelGeometry );
		if( collider )
		{
			TSGraphEdge hit = collider.gameObject.GetComponent<TSGraphEdge>();
			
			FinishTopDownTackle( hit );
		}
	}
	
	public void FinishTopDownTackle( TSGraphEdge tackle_edge )
	{
		while( tackled_insects.Count > 0 )
		{
			Insect tackle_target = tackled_insects[ tackled_insects.Count - 1 ];
			
			SpiderBehavior behav = GetCurrentBehavior() as SpiderBehavior;
			behav.NotifyTackleFinished();

			tackle_target.NotifyTackleFinished( this, tackle_edge );
				
			tackled_insects.RemoveAt( tackled_insects.Count - 1 );
		}
	}
	
	private Insect damaging_insect;
	
	public Insect DamagingInsect
	{
		get { return damaging_insect; }
	}

	private Vector2 damage_direction = Vector2.zero;
	
	public Vector2 DamageDirection
	{
		get { return damage_direction; }
	}
	
	public float damage_side_view_ground_fall_speed = 100f;
	public float damage_side_view_velocity_dampening = 0.33f;
	
	private float immunity_timestamp;
	
	public void TakeDamageFromInsect( Insect insect, Vector2 direction )
	{
		if( SpiderImmuneOnActive.IsSpiderCurrentlyImmune() )
			return;
		
		if( GameEngine.CurrentSimTime - immunity_timestamp < kImmunityTimePostDamage )
			return;
		
		immunity_timestamp = GameEngine.CurrentSimTime;
		
		zorro_count = 0;
		
		if( CurrentGamePlane.is_top_down_plane )
		{
			AbstractBehavior behav = GetBehaviorOfType( typeof(SpiderBehavior_TopDownKnockback) );
			if( behav != null )
			{
				// if we have a knockback behavior it can still be running
				// and this function can still be getting called
				if( !behav.CanActivate() )
				{
					return;
				}
			}
		}
		else
		{
			if( current_tackle_targets.Count > 0 )
			{
				return;
			}
		}
		
		if( IsDead() )
		{
			return;
		}
		
		RemoveSilkThreadResource( insect.SpiderDamageOnTouch, true );
		PlayDamageEffects( DamageType.DEFAULT );
		
		damaging_insect = insect;
		damage_direction = direction.normalized;
		
		CameraManager cameraManager = Camera.main.GetComponent<CameraManager>();
		CameraManager currentCamera = cameraManager.GetActiveCameraManagerForSpider( this );
		currentCamera.TriggerShake( ShakeType.SPIDER_DAMAGE, damage_direction);
		
		
		if( CurrentGamePlane.is_top_down_plane )
		{
			SetCurrentBehavior( typeof(SpiderBehavior_TopDownKnockback) );
		}
		else
		if( IsInAir )
		{
			FallingVelocity = -FallingVelocity * damage_side_view_velocity_dampening;
		}
		else
		if( CurrentGraphEdge != null )
		{
			Vector2 damage_vel = (Vector2)CurrentGraphEdge.Normal;
			
			InitFall( true, damage_vel * damage_side_view_ground_fall_speed );
		}
		else
		{
			InitFall( true, Vector2.zero );
		}
	}
	
	private void PlayDamageEffects( DamageType damage_type )
	{
		PlayDamageSoundEffects( damage_type );
		PlayDamageVisualEffects( damage_type );
	}
	
	private void PlayDamageSoundEffects( DamageType damage_type )
	{
		switch( damage_type )
		{
	    case DamageType.DEFAULT:
			SFX_TookDamage.Play( m_AudioSource );
			break;
	    case DamageType.DROWNED:
			SFX_DamageByDrowning.Play( m_AudioSource );
			break;
	    case DamageType.ELECTROCUTED:
			SFX_DamageByElectrocution.Play( m_AudioSource );
			break;
	    case DamageType.CRUSHED:
			SFX_DamageByCrushing.Play( m_AudioSource );
			break;
	    case DamageType.ACID:
			SFX_DamageByAcid.Play( m_AudioSource );
			break;
	    case DamageType.FALLING:
			SFX_DamageByFalling.Play( m_AudioSource );
			break;
	    case DamageType.FIRE:
			SFX_DamageByFire.Play( m_AudioSource );
			break;
		}
	}
	
	private void PlayDamageVisualEffects( DamageType damage_type )
	{
		HUDManager.Singleton.PlayDamageFlash( this );
	}
	
	public bool TakeDamageFromEnvironment( DamageType damage_type, int silk_damage, TeleportSpiderTrigger teleporter, bool bKillIfSilkNegative )
	{
		if( IsDead() )
		{
			return true;
		}
		
		RemoveSilkThreadResource( silk_damage, true );

		if( jump_blur )
		{
			jump_blur.TurnOffBlurImmediate();
		}
		
		if( RemainingSilkThreads <= 0 && bKillIfSilkNegative )
		{
			Die( damage_type );
			return true;
		}
		else
		{
			PlayDamageEffects( damage_type );
		}
		
		if( teleporter != null )
		{
			InitFall( false, Vector2.zero );
			teleporter.TriggerTeleport(true);
		}
		
		return false;
	}

	public void ShowSpider( bool show )
	{
		if( show != m_SpiderShowing )
		{
			m_SpiderShowing = show;
			foreach( MeshRenderer m in m_SpiderMeshRenderers )
			{
				m.enabled = show;
			}
		}
	}
	
	private float next_high_five_time;
	
	public void NotifyTouchedHornetsNest(Vector3 nest_normal)
	{
		const float kSpeed = 150f;
		
		Vector3 vect = nest_normal;
		
		Vector2 vect2 = new Vector2(vect.x, vect.y);
		vect2.Normalize();
		
		FallingVelocity = vect2 * kSpeed;
		
		InitFall( true, FallingVelocity );
	}
	
	public bool SimplifyMovement
	{ get { return simplify_movement_volumes.Count > 0; } }
	
	private List<SimplifyMovementVolume> simplify_movement_volumes = new List<SimplifyMovementVolume>();
	public void NotifyEnterSimplifyMovementVolume( SimplifyMovementVolume volume )
	{
		if( simplify_movement_volumes.Contains( volume ) )
			return;
		
		simplify_movement_volumes.Add( volume );
	}
	
	public void NotifyExitSimplifyMovementVolume( SimplifyMovementVolume volume )
	{
		simplify_movement_volumes.Remove( volume );
	}

	private JumpPhase	m_JumpPhase = JumpPhase.POST_SECOND_JUMP;
	
	public JumpPhase CurrentJumpPhase
	{
		get { return m_JumpPhase; }
		set
		{
			m_JumpPhase = value;
		}
	}
	
	private bool m_bJustLanded;
	public bool JustLanded
	{
		get { return m_bJustLanded; }
	}
	
	private bool m_bLastJumpWasFromWeb;
	public bool LastJumpWasFromWeb
	{
		get { return m_bLastJumpWasFromWeb; }
	}
	
	public void InitJump( JumpType with_thread, Vector2 jump_velocity )
	{
		m_JumpPhase = JumpPhase.FIRST_JUMP;
		
		FallingVelocity = jump_velocity;
		
		m_bLastJumpWasFromWeb = CurrentSpiderWeb != null;
		
		// validate that we don't have the spider trying to over-jump terrain
		// patch for failed jumps... I don't know if this should work yet
		if( CurrentGamePlane != null && CurrentGraphEdge != null )
		{
			Vector2 spider_pos = Position2;
			Vector2 start_pos = CurrentGraphEdge.GetClosestPointAlongPlane( spider_pos, CurrentGamePlane );
			
			Vector2 ray_start_offset = ( spider_pos - start_pos ).normalized;
			TSPlaneEdgeHitInfo hit;
			
			float test_dist = Radius * 0.25f;
			if( ( CurrentGamePlane.LineCheck( out hit, start_pos + ( ray_start_offset * test_dist ), spider_pos ) & (byte)CollisionResultType.BLOCKED ) > 0 )
			{
				Debug.Log( "Caught spider trying to jump through geometry" );
				
				transform.position = start_pos + ( ( hit.point - start_pos ) * 0.5f );
			}
		}
		
		if( with_thread == JumpType.WITH_THREAD )
		{
			this.SetCurrentBehavior(typeof(SpiderBehavior_SpinningSilk));
		}
		else
		{
			this.SetCurrentBehavior(typeof(SpiderBehavior_Falling));
		}
	}
	
	public void InitTopDownJump( Vector2 jump_velocity )
	{
		camera_manager.CancelFreeLook( false );
		
		FallingVelocity = jump_velocity;
		
		this.SetCurrentBehavior(typeof(SpiderBehavior_TopDownJump));
	}
	
	public bool CanAdjustJumpInAir()
	{
		if( m_JumpPhase == JumpPhase.NOT_JUMPING
			|| m_JumpPhase == JumpPhase.POST_SECOND_JUMP
			|| m_JumpPhase == JumpPhase.FALLING_NOT_JUMPING )
		{
			return false;
		}
		
		return true;
	}
	
	public bool IsJumping()
	{
		return m_JumpPhase == JumpPhase.FIRST_JUMP
			|| m_JumpPhase == JumpPhase.POST_FIRST_JUMP
			|| m_JumpPhase == JumpPhase.SECOND_JUMP
			|| m_JumpPhase == JumpPhase.POST_SECOND_JUMP;
	}
	
	public bool IsFallingNotJumping()
	{
		return m_JumpPhase == JumpPhase.FALLING_NOT_JUMPING;
	}
	
	public void MarkNotJumping()
	{
		if( IsJumping() )
		{
			m_bJustLanded = true;
		}
		
		m_JumpPhase = JumpPhase.NOT_JUMPING;
	}
	
// DEBUG
//=======
	
	private Vector2 m_LastKnownSafeGroundPosition;
	public Vector2 LastKnownSafeGroundPosition
	{
		get { return m_LastKnownSafeGroundPosition; }
		set { m_LastKnownSafeGroundPosition = value; }
	}
	
	private Vector2 m_LastKnownSafeNormal;
	public Vector2 LastKnownSafeNormal
	{
		get { return m_LastKnownSafeNormal; }
		set { m_LastKnownSafeNormal = value; }
	}
	
	public void OnDrawGizmosSelected()
	{
		int layer_mask = 1 << gameObject.layer;
		if( ( Camera.current.cullingMask & layer_mask ) == 0 )
			return;
		
		Gizmos.color = Color.blue;
		float local_radius = IsTopDown() ? top_down_radius : radius;
		float world_radius = ( local_radius * transform.localScale.x );
		Gizmos.DrawWireSphere( transform.position, world_radius );
	}
	
// Internal
//==========
	
	public bool IsTopDown()
	{
		return CurrentGamePlane != null && CurrentGamePlane.is_top_down_plane;
	}
	
	
	public void NotifyKnockedDownInsect( Insect other )
	{
		// reduce spider's current velocity.
		FallingVelocity = FallingVelocity * 0.5f;
	}
	
	public float droplet_velocity_dampening = 0.7f;
	
	public void NotifyDropletCollision( Droplet other )
	{
		FallingVelocity = FallingVelocity * droplet_velocity_dampening;
	}
	
	void CheckCollisionForTackle( GameObject other )
	{
		Insect insect = other.GetComponent<Insect>();
		if( insect )
		{
			if( IsTopDown() )
			{
				CheckForTopDownTackle( insect );
			}
			else
			{
				CheckForSideViewTackle( insect );
			}
			
			insect.NotifySpiderCollision( this );
		}
	}
	
	void OnCollisionStay2D( Collision2D other )
	{
		CheckCollisionForTackle( other.gameObject );
	}
	
	void OnCollisionEnter2D( Collision2D other )
	{
		CheckCollisionForTackle( other.gameObject );
	}
	
	void OnTriggerEnter2D( Collider2D other )
	{
		CheckCollisionForTackle( other.gameObject );
		
		Spider other_spider = other.GetComponent<Spider>();
		if( other_spider != null && PlayerNumber < other_spider.PlayerNumber )
			NotifyHighFive( other_spider );
		
		if( other.sharedMaterial && other.sharedMaterial.name == "TopDownWaterPoolMaterial" )
			in_water_pool = true;
	}
	
	void OnTriggerExit2D( Collider2D other )
	{
		if( other.sharedMaterial && other.sharedMaterial.name == "TopDownWaterPoolMaterial" )
			in_water_pool = false;
	}
	
	public float SpiderCollisionAirSpeedDampening = -0.75f;
	public float SpiderBumpOffGroundSpeed = 200f;
	public void NotifyHighFive( Spider other_spider )
	{
		if( Time.time < next_high_five_time )
			return;
		
		next_high_five_time = Time.time + 1f;
		
		if( IsInAir && other_spider.IsInAir )
		{
			FallingVelocity = FallingVelocity * SpiderCollisionAirSpeedDampening;
			other_spider.FallingVelocity = other_spider.FallingVelocity * SpiderCollisionAirSpeedDampening;
			
			SFX_HighFive.Play( m_AudioSource );
			
			Metrics.Singleton.NotifySpiderHighFive();
		}
		else
		{
			if( IsOnGround
				&& this.ActualVelocity.sqrMagnitude < 1f
				&& other_spider.ActualVelocity.sqrMagnitude > 100f )
			{
				Vector2 vel = CurrentGraphEdge.Normal;
				vel *= SpiderBumpOffGroundSpeed;
				InitFall( false, vel );
				
				SFX_SpiderHitsSpider.Play( m_AudioSource );
			}
			else
			if( other_spider.IsOnGround
				&& other_spider.ActualVelocity.sqrMagnitude < 1f
				&& this.ActualVelocity.sqrMagnitude > 100f )
			{
				Vector2 vel = other_spider.CurrentGraphEdge.Normal;
				vel *= SpiderBumpOffGroundSpeed;
				other_spider.InitFall( false, vel );
				
				SFX_SpiderHitsSpider.Play( m_AudioSource );
			}
		}
	}
	
	SpiderBehavior StartCinematicBehavior;
	
	// CINEMATIC STUFF
	//=================
	public void PlayCinematicShockAnim( Transform destination )
	{
		SpiderBehavior_PlayCinematicAnim cinematic_anim
			= GetBehaviorOfType( typeof(SpiderBehavior_PlayCinematicAnim) ) as SpiderBehavior_PlayCinematicAnim;
		
		cinematic_anim.AnimDestination = destination;
		cinematic_anim.enabled = true;
	}
	
	public void PlayCinematicBirthAnim( GameObject activate_post_cinematic )
	{
		SpiderBehavior_PlayCinematicAnim cinematic_anim
			= this.GetComponent<SpiderBehavior_PlayCinematicAnim>();
		
		cinematic_anim.NextBehavior = this.GetComponent<SpiderBehavior_Walking>();
		cinematic_anim.AnimToPlay.AnimName = "emerge";
		cinematic_anim.AnimToPlay.bLooping = false;
		cinematic_anim.BehaviorTime = 0;
		cinematic_anim.ActivateWhenDone = activate_post_cinematic;
		
		if( Initialized )
		{
			cinematic_anim.enabled = true;
		}
		else
		{
			StartCinematicBehavior = cinematic_anim;
		}
	}

// TELEPORT STUFF
//================
	
	public void NotifyRespawn( bool bDelaySound = false )
	{
		TurnOffPowerUpEffects();
		
		if( bDelaySound )
		{
			StartCoroutine( PlayRespawnSoundInASec() );
		}
		else
		{
			SFX_Respawn.Play( m_AudioSource );
		}
	}
	
	private IEnumerator PlayRespawnSoundInASec()
	{
		yield return new WaitForSeconds( TimeBeforeSFXRespawn );
		
		if( !IsDead() )
			SFX_Respawn.Play( m_AudioSource );
	}
}
