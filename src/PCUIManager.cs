/*
 * Drives the on-screen mouse pointer and its variants (jump indicator, cancel indicator, walk
 * arrow) and keeps this object at the mouse position in tk2d camera space. Update tracks cursor
 * movement and idle time to decide whether the pointer is hidden. LateUpdate then picks a display
 * state from pause, scene, input device and platform, applies any hover override for that frame
 * only, and calls UpdateForState to switch the objects on and off. Other code sets the base state
 * through UIState and aims the indicators through the SetSpiderLocation, SetTargetGroundNormal and
 * SetTargetGroundDestination calls. It also hands out the jump arc for player one or player two.
 */
using UnityEngine;
using TranslationWithSwing;

public class PCUIManager : MonoBehaviour {
    public GameObject mouse_pointer;
    public GameObject jump_indicator;
    public GameObject cancel_indicator;
    public GameObject walk_arrow;
    public UIJumpArc jump_arc;
	public UIJumpArc jump_arc_P2;

    private tk2dCamera ui_camera;

    private MouseUIState ui_state;
    /// <summary>
    /// Override for the state; SHOW_NOTHING here means no override, not "hide everything".
    /// </summary>
    private MouseUIState ui_state_override;
    /// <summary>
    /// True only in a frame where the cursor passed the movement threshold; it is set in Update and
    /// read in LateUpdate of the same frame.
    /// </summary>
    private bool didMouseMove;

    private Vector2 spider_dir_to_mouse  = Vector2.zero;
    private Vector2 target_ground_dest   = Vector2.zero;
    private Vector2 target_ground_normal = Vector2.up;

    /// <summary>
    /// Seconds without movement before the pointer hides during unpaused gameplay.
    /// </summary>
    private float hideCursorInactiveTime = 2.0f;
    /// <summary>
    /// Negative infinity marks that no cursor sample has been taken yet.
    /// </summary>
    private float lastCursorMoveTime = float.NegativeInfinity;
    private Vector2 lastCursorPosition = Vector2.zero;
    /// <summary>
    /// Pixels the cursor must move from its last recorded position to count as movement; the check
    /// compares squares, so 10 becomes 100.
    /// </summary>
    private float cursorMoveToActivate = 10f;
    /// <summary>
    /// Starts hidden, so the pointer appears only after the first real movement.
    /// </summary>
    private bool mouseHidden = true;

    // Use this for initialization
    void Start () {
        // The camera is found by tag, and Update repeats the lookup while it is missing.
        ui_camera = GameObject.FindGameObjectWithTag("tk2dCamera").GetComponent<tk2dCamera>();
    }

    public void Clear()
    {
        if (jump_arc) jump_arc.Clear();
        if (jump_arc_P2) jump_arc_P2.Clear();
    }

    public MouseUIState UIState
    {
        set
        {
            ui_state = value;
        }
    }

    void OnLevelWasLoaded(int level)
    {
        // A new level resets the state to the plain pointer and clears the override.
        ui_state = MouseUIState.SHOW_MOUSE_POINTER;
        ui_state_override = MouseUIState.SHOW_NOTHING;
    }

    // Update is called once per frame
    void Update () {	
		if(Camera.main == null)
		{
			return;
		}
        //This should be handled by the TSScreenHandler, but often in the editor
        //it gets turned back on accidentally
        Screen.showCursor = false;
        
        Vector2 mouse_pixels = Input.mousePosition;
        // On the first frame the current mouse position becomes the reference point, so the
        // starting position does not count as movement.
        if (lastCursorMoveTime == float.NegativeInfinity)
        {
            //initialize
            lastCursorMoveTime = Time.realtimeSinceStartup;
            lastCursorPosition = mouse_pixels;
        }

        didMouseMove = false;
        // Example: moving from (100,100) to (106,108) gives 36+64 = 100, which is not above 100,
        // so it is ignored; moving to (107,108) gives 113 and counts.
        if ((mouse_pixels - lastCursorPosition).sqrMagnitude > (cursorMoveToActivate * cursorMoveToActivate))
        {
            lastCursorMoveTime = Time.realtimeSinceStartup;
            lastCursorPosition = mouse_pixels;
            mouseHidden = false;
            didMouseMove = true;
        }

        if (GameEngine.Singleton == null)
        {
            return;
        }
        // The idle timeout applies only in an unpaused game level; in menus the pointer stays
        // visible once it has moved.
        if (GameEngine.Singleton.IsGamePaused() == false && GameEngine.GetCurrentSceneType() == SceneType.GAME_LEVEL)
        {
            if (Time.realtimeSinceStartup - lastCursorMoveTime > hideCursorInactiveTime)
            {
                mouseHidden = true;
            }
        }

        if (ui_camera == null)
        {
            ui_camera = GameObject.FindGameObjectWithTag("tk2dCamera").GetComponent<tk2dCamera>();
        }
        if(ui_camera != null)
        {
            // This object follows the mouse in camera space while keeping its own z.
            Vector2 mouse_in_camera_space = ui_camera.ScreenToCameraSpace(mouse_pixels);
            this.transform.position = new Vector3(mouse_in_camera_space.x, mouse_in_camera_space.y, this.transform.position.z);
        }
    }
    void LateUpdate()
    {
        if (GameEngine.Singleton == null)
        {
            return;
        }

        // Without level data, the plain pointer is chosen.
        if (GameEngine.Singleton.CurrentLevelData == null)
        {
            ui_state = MouseUIState.SHOW_MOUSE_POINTER;
        }
        else
        {
            bool forceShowMouse = false;
            bool forceHideMouse = false;
            // On pause screens and the world map with a gamepad active, a button press hides the
            // pointer and mouse movement shows it; showing wins if both happen in one frame. With
            // any other device the pointer is shown. Elsewhere, the state set through UIState is
            // left as it is.
            if (GameEngine.Singleton.IsGamePaused() ||
                GameEngine.GetCurrentSceneType() == SceneType.WORLD_MAP)
            {
                if (SpiderInputManager.Singleton.IsActiveDeviceGamepad())
                {
                    if (SpiderInputManager.Singleton.IsAnyButtonPressedFromAnyDevice())
                    {
                        forceHideMouse = true;
                    }
                    if (didMouseMove)
                    {
                        forceShowMouse = true;
                    }
                }
                else
                {
                    forceShowMouse = true;
                }

                if (forceShowMouse)
                {
                    ui_state = MouseUIState.SHOW_MOUSE_POINTER;
                }
                else if (forceHideMouse)
                {
                    ui_state = MouseUIState.SHOW_NOTHING;
                }

            }
        }
        // On these platforms nothing is shown, whatever state was chosen above.
        switch(SwitchOnPlatform.GetCurrentPlatform())
        {
            case SpiderPlatform.iOS:
            case SpiderPlatform.Android:
            case SpiderPlatform.PS4:
            case SpiderPlatform.PSVita:
            {
                ui_state = MouseUIState.SHOW_NOTHING;
            }break;
        }

        // The override applies only to this UpdateForState call, and the base state is restored
        // afterwards, so ending a hover returns to whatever state other code set.
        MouseUIState cached_state = ui_state;
        if (ui_state_override != MouseUIState.SHOW_NOTHING)
        {
            ui_state = ui_state_override;
        }

        UpdateForState();

        ui_state = cached_state;
    }

    private void UpdateForState()
    {
        // Every state sets all four objects. mouseHidden affects only the pointer and the jump
        // indicator; the cancel indicator and walk arrows ignore it.
        switch (ui_state)
        {
            case MouseUIState.SHOW_NOTHING:
            {
                jump_indicator.SetActive(false);
                mouse_pointer.SetActive(false);
                cancel_indicator.SetActive(false);
                walk_arrow.SetActive(false);
            } break;
            case MouseUIState.SHOW_JUMP_ARC:
            {
                jump_indicator.SetActive(false);
                mouse_pointer.SetActive(!mouseHidden);
                cancel_indicator.SetActive(false);
                walk_arrow.SetActive(false);
            } break;
            case MouseUIState.SHOW_JUMP_INDICATOR:
            {
                jump_indicator.SetActive(!mouseHidden);
                mouse_pointer.SetActive(false);
                cancel_indicator.SetActive(false);
                walk_arrow.SetActive(false);

                // Turns the indicator from pointing right to pointing along the spider-to-mouse
                // direction last set by SetSpiderLocation.
                float angle = Mathf.Rad2Deg * TSMath.GetSignedAngleBetween(Vector2.right, spider_dir_to_mouse);
                jump_indicator.transform.rotation = Quaternion.Euler(0, 0, angle);
            }break;
            case MouseUIState.SHOW_CANCEL_INDICATOR:
            {
                jump_indicator.SetActive(false);
                mouse_pointer.SetActive(false);
                cancel_indicator.SetActive(true);
                walk_arrow.SetActive(false);
            } break;
            case MouseUIState.SHOW_MOUSE_POINTER:
            {
                jump_indicator.SetActive(false);
                mouse_pointer.SetActive(!mouseHidden);
                cancel_indicator.SetActive(false);
                walk_arrow.SetActive(false);
            } break;
            case MouseUIState.SHOW_WALK_ARROW_FIXED:
            {
                jump_indicator.SetActive(false);
                mouse_pointer.SetActive(false);
                cancel_indicator.SetActive(false);
                walk_arrow.SetActive(true);

                walk_arrow.transform.rotation = Quaternion.Euler(0, 0, 0);
            } break;
            case MouseUIState.SHOW_WALK_ARROW_ALIGNED_WITH_GROUND:
            {
                jump_indicator.SetActive(false);
                mouse_pointer.SetActive(false);
                cancel_indicator.SetActive(false);
                walk_arrow.SetActive(true);
                                
                // The arrow's up direction is turned to the ground normal, and the arrow is placed
                // at the destination converted from world to camera space.
                float angle = Mathf.Rad2Deg * TSMath.GetSignedAngleBetween(Vector2.up, target_ground_normal);
                walk_arrow.transform.rotation = Quaternion.Euler(0, 0, angle);
                walk_arrow.transform.position = ui_camera.WorldToCameraSpace(target_ground_dest);
            } break;
        }
    }

    public void SetSpiderLocation(Vector2 spider_location)
    {
        Vector2 mouse_position = Input.mousePosition;
        Vector2 mouse_in_camera_space = ui_camera.ScreenToCameraSpace(mouse_position);
        // Both points are in camera space before the subtraction, so the direction matches what is
        // on screen. Normalize leaves a zero vector when the mouse sits on the spider.
        spider_dir_to_mouse = mouse_in_camera_space - ui_camera.WorldToCameraSpace(spider_location);
        spider_dir_to_mouse.Normalize();
    }

    public void SetTargetGroundNormal(Vector2 ground_normal)
    {
        target_ground_normal = ground_normal;
    }
    public void SetTargetGroundDestination(Vector2 ground_location)
    {
        target_ground_dest = ground_location;
    }
    public void ToggleHoverOnMenuButton(tk2dUIHoverItem hover_item = null)
    {
        // Hovering a menu button forces the pointer on, and leaving the button clears the
        // override.
        if (hover_item.IsOver)
        {
            ui_state_override = MouseUIState.SHOW_MOUSE_POINTER;
        }
        else
        {
            ui_state_override = MouseUIState.SHOW_NOTHING;
        }
    }
    public void NotifyMainMenuFinished()
    {
        ui_state_override = MouseUIState.SHOW_NOTHING;
    }

    public UIJumpArc GetJumpArcForSpider(Spider S)
    {
		// Any spider that is not player one gets the second arc.
		if (S.IsPlayerOne)
        {
            return jump_arc;
        }
		return jump_arc_P2;
    }

}
