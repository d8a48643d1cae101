/*
 * Base for the camera behaviors. When a behavior is enabled, it finds the level data and the
 * camera manager, registers with the manager and reports itself active. It then applies its
 * letterbox setting and, if behavior_time is positive, starts a countdown. Update decrements that
 * countdown in either tk2dUITime or Time delta time. Subclasses override the virtual hooks and use
 * HasTimerExpired to end timed shots.
 */
using UnityEngine;

public abstract class CameraBehavior : MonoBehaviour
{
   
    protected LevelData level_data;
    protected GameObject game_camera;
    protected CameraManager camera_manager;

    public CameraBehavior next_behavior;
    public GameObject activate_when_done;
    public LetterboxBehavior letterbox_behavior;
    public float behavior_time;
    private float behavior_timer;

    protected bool bIsTimerSet = false;
    private bool bUpdateInTk2dTime;

    public bool UpdateInTk2DTime
    {
        get { return bUpdateInTk2dTime; }
        set { bUpdateInTk2dTime = value; }
    }

    [HideInInspector]
    public bool is_cinematic_camera;
    
    public virtual GamePlane AssociatedGamePlane
    {
        get { return null; }
    }

    protected virtual void Start()
    {
    }
    
    public virtual bool DoesCameraBlockSpiderMovement()
    {
        return false;
    }

    public virtual void Update()
    {
        if( behavior_timer > 0 )
        {
            // The countdown only runs while positive, so it stops at or just below zero.
            behavior_timer -= ( UpdateInTk2DTime ? tk2dUITime.deltaTime : Time.deltaTime );
        }
    }

    public virtual void NotifySpider( Spider S ) {}
    public virtual bool IsFinished()
    {
        return false;
    }

    protected void GetReferences()
    {
        if( level_data == null )
        {
            level_data = GameEngine.Singleton.CurrentLevelData;
        }

        // A behavior on an object without a CameraManager falls back to the MainCamera-tagged
        // object and marks itself cinematic. Registration happens only while a reference is still
        // unresolved.
        if( camera_manager == null || game_camera == null )
        {
            game_camera = gameObject;

            camera_manager = gameObject.GetComponent<CameraManager>();

            if( camera_manager == null )
            {
                game_camera = GameObject.FindGameObjectWithTag( "MainCamera" );
                camera_manager = game_camera.GetComponent<CameraManager>();
                is_cinematic_camera = true;
            }
            camera_manager.RegisterCameraBehavior( this );
        }
    }
    
    public virtual void OnEnable()
    {
        GetReferences();

        if( camera_manager != null ) 
        {
            camera_manager.NotifyCameraBehaviorActive( this );
        }    
        
        // bIsTimerSet records whether a countdown started; a time at or below 0.0001 starts none.
        if( behavior_time > 0.0001f )
        {
            behavior_timer = behavior_time;
            bIsTimerSet = true;
        }
        else
        {
            bIsTimerSet = false;
        }
        
        // Any other letterbox value leaves the letterbox as it is.
        switch( letterbox_behavior )
        {
        case LetterboxBehavior.SHOW_LETTERBOX:
            HUDManager.Singleton.ShowLetterbox();
            break;
            
        case LetterboxBehavior.HIDE_LETTERBOX:
            HUDManager.Singleton.HideLetterbox();
            break;
        }
    }

    /// <summary>
    /// Also true before any countdown has run, since the field starts at zero.
    /// </summary>
    protected bool HasTimerExpired()
    {
        return behavior_timer <= 0;
    }
}
