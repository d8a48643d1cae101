/*
 * Shows the web and tackle multiplier badges and the tackle countdown for one spider, sliding them
 * together as a group. ResetMultipliers and UpdateMultipliers are called from outside. They read
 * the multipliers from a GameMode, swap the badge sprites to the x2 to x5 frames, play change
 * sounds through HUDManager and pick one of three target offsets. Update then advances a shared
 * SmoothInterpolator2D each frame, places all three elements at their first-seen local positions
 * minus the current offset, and refreshes the countdown. Nothing moves until both a game mode and
 * a spider exist, and the spider is set only by UpdateMultipliers.
 */
using UnityEngine;

public class MultiplierUI : MonoBehaviour
{
    #region members
    public tk2dSprite WebMultiplierSprite;
    public tk2dSprite TackleMultiplierSprite;

    /// <summary>
    /// These template sprites are read only for their spriteId; the visible badge sprites are
    /// switched to those frames.
    /// </summary>
    public tk2dSprite WebMultiplier_x2;
    public tk2dSprite WebMultiplier_x3;
    public tk2dSprite WebMultiplier_x4;
    public tk2dSprite WebMultiplier_x5;

    public tk2dSprite TackleMultiplier_x2;
    public tk2dSprite TackleMultiplier_x3;
    public tk2dSprite TackleMultiplier_x4;
    public tk2dSprite TackleMultiplier_x5;

    public tk2dTextMesh TackleMultiplierTimerTextMesh;

    /// <summary>
    /// Guards SaveLocalPositions so the base positions are captured once, before any offset is
    /// applied, and are never overwritten.
    /// </summary>
    private bool bPositionsSaved = false;

    private Vector2 BaseLocalPositionForWebMultiplier = new Vector2();
    private Vector2 BaseLocalPositionForTackleMultiplier = new Vector2();
    private Vector2 BaseLocalPositionForTackleTimer = new Vector2();

    private GameMode current_game_mode = null;
    private Spider my_spider = null;
    
    /// <summary>
    /// One offset shared by all three elements; a zero offset leaves them at their saved positions.
    /// </summary>
    private SmoothInterpolator2D OffsetInterpolator = new SmoothInterpolator2D();

	/// <summary>
	/// A multiplier of 1 means no bonus, and values above 1 show the matching badge.
	/// </summary>
	private int current_web_multiplier = 1;
	private int current_tackle_multiplier = 1;
    #endregion

    #region methods
    private void Update()
    {
        if(current_game_mode == null || my_spider == null)
        {
            return;
        }

        UpdateTackleMultiplierTimerText();
        UpdateUIPositions();
    }
    private void UpdateTackleMultiplierTimerText()
    {
        if(current_tackle_multiplier > 1)
        {
            if(!this.TackleMultiplierTimerTextMesh.gameObject.activeSelf)
            {
                TackleMultiplierTimerTextMesh.gameObject.SetActive(true);
            }
            float time_left = current_game_mode.GetTackleMultiplierTime(my_spider);
            // Adding 0.999 before truncating rounds positive times up: 2.3 shows "3", 2.0 shows
            // "2" and 0.0005 shows "0".
            string time_text = ((int)(time_left + 0.999f)).ToString();
            // The text and its drop shadow are rewritten only when the displayed second changes,
            // not on every frame.
            if(TackleMultiplierTimerTextMesh.text != time_text)
            {
                TackleMultiplierTimerTextMesh.text = time_text;
                TackleMultiplierTimerTextMesh.UpdateDropShadow();
            }
        }
        else
        {
            if (this.TackleMultiplierTimerTextMesh.gameObject.activeSelf)
            {
                TackleMultiplierTimerTextMesh.gameObject.SetActive(false);
            }
        }
    }
    public void ResetMultipliers(GameMode game_mode)
    {
        current_game_mode = game_mode;

        current_web_multiplier = 1;
        current_tackle_multiplier = 1;

        TackleMultiplierTimerTextMesh.gameObject.SetActive(false);
        WebMultiplierSprite.gameObject.SetActive(false);
        TackleMultiplierSprite.gameObject.SetActive(false);

        // Positions are saved before any offset is set, so the base is the unshifted layout.
        SaveLocalPositions();
        SetLocalPositions_OffScreen();
    }
    public void UpdateMultipliers(Spider S, GameMode game_mode)
    {
        SaveLocalPositions();

        // The old values are kept so HUDManager can compare them with the new ones when choosing
        // sounds.
        int old_web_multiplier = current_web_multiplier;
        int old_tackle_multiplier = current_tackle_multiplier;

        my_spider = S;
        current_game_mode = game_mode;
        current_web_multiplier = game_mode.GetCurrentWebMultiplier(S);
        current_tackle_multiplier = game_mode.GetCurrentTackleMultiplier(S);

        UpdateTackleMultiplierTimerText();

		HUDManager.Singleton.PlaySoundsForMultiplierChanges(old_web_multiplier, old_tackle_multiplier, current_web_multiplier, current_tackle_multiplier);

        switch(current_web_multiplier)
        {
            // At 1 the badge is sent Dismiss instead of being deactivated, with no receiver
            // required. Values outside 1 to 5 leave the badge as it was.
            case 1:
            {
                WebMultiplierSprite.gameObject.SendMessage("Dismiss", SendMessageOptions.DontRequireReceiver);
            } break;
            case 2:
            {
                WebMultiplierSprite.gameObject.SetActive(true);
                WebMultiplierSprite.SetSprite(WebMultiplier_x2.spriteId);
            } break;
            case 3:
            {
                WebMultiplierSprite.gameObject.SetActive(true);
                WebMultiplierSprite.SetSprite(WebMultiplier_x3.spriteId);
            } break;
            case 4:
            {
                WebMultiplierSprite.gameObject.SetActive(true);
                WebMultiplierSprite.SetSprite(WebMultiplier_x4.spriteId);
            } break;
            case 5:
            {
                WebMultiplierSprite.gameObject.SetActive(true);
                WebMultiplierSprite.SetSprite(WebMultiplier_x5.spriteId);
            } break;
        }

        switch (current_tackle_multiplier)
        {
            case 1:
                {
                    TackleMultiplierSprite.gameObject.SendMessage("Dismiss", SendMessageOptions.DontRequireReceiver);
                }
                break;
            case 2:
                {
                    TackleMultiplierSprite.gameObject.SetActive(true);
                    TackleMultiplierSprite.SetSprite(TackleMultiplier_x2.spriteId);
                }
                break;
            case 3:
                {
                    TackleMultiplierSprite.gameObject.SetActive(true);
                    TackleMultiplierSprite.SetSprite(TackleMultiplier_x3.spriteId);
                }
                break;
            case 4:
                {
                    TackleMultiplierSprite.gameObject.SetActive(true);
                    TackleMultiplierSprite.SetSprite(TackleMultiplier_x4.spriteId);
                }
                break;
            case 5:
                {
                    TackleMultiplierSprite.gameObject.SetActive(true);
                    TackleMultiplierSprite.SetSprite(TackleMultiplier_x5.spriteId);
                }
                break;
        }

        // A tackle bonus on its own uses the tackle-only slot and any web bonus uses the default
        // layout. With both at 1, everything slides off.
        if(current_tackle_multiplier > 1 &&
           current_web_multiplier <= 1)
        {
            SetLocalPositions_TackleOnly();
        }
        else if(current_web_multiplier > 1)
        {
            SetLocalPositions_Default();
        }
        else
        {
            SetLocalPositions_OffScreen();
        }
    }

    private void SaveLocalPositions()
    {
        if(!bPositionsSaved)
        {
            // Only the x and y of each local position are kept.
            BaseLocalPositionForWebMultiplier = WebMultiplierSprite.transform.localPosition;
            BaseLocalPositionForTackleMultiplier = TackleMultiplierSprite.transform.localPosition;
            BaseLocalPositionForTackleTimer = TackleMultiplierTimerTextMesh.transform.localPosition;
            
            bPositionsSaved = true;
        }
    }
    private void SetLocalPositions_OffScreen()
    {
        // Example: a web badge at (0,0) and a tackle badge at (0,-40) give a delta of (0,-40). The
        // offset (0,-80) then puts the web badge at (0,80) and the tackle badge at (0,40).
        Vector2 delta = BaseLocalPositionForTackleMultiplier - BaseLocalPositionForWebMultiplier;

        // Each move starts from the interpolator's current value and runs 0.25 s with smoothstep,
        // so a change mid-slide continues from where the badges are.
        OffsetInterpolator.Setup(OffsetInterpolator.GetValue(), delta * 2.0f, 0.25f, INTERP.SmoothStep);
    }
    private void SetLocalPositions_Default()
	{
		OffsetInterpolator.Setup (OffsetInterpolator.GetValue (), Vector2.zero, 0.25f, INTERP.SmoothStep);
    }
    private void SetLocalPositions_TackleOnly()
    {
        // Using the same example, the offset (0,-40) moves the tackle badge to (0,0), the web
        // badge's home, and the web badge to (0,40).
        Vector2 delta = BaseLocalPositionForTackleMultiplier - BaseLocalPositionForWebMultiplier;

		OffsetInterpolator.Setup (OffsetInterpolator.GetValue (), delta, 0.25f, INTERP.SmoothStep);
    }
    private void UpdateUIPositions()
    {
        OffsetInterpolator.Interpolate(Time.deltaTime);
        Vector2 offset = OffsetInterpolator.GetValue();

        // Subtracting one shared offset moves all three elements by the same amount, which keeps
        // their spacing.
        WebMultiplierSprite.transform.localPosition = BaseLocalPositionForWebMultiplier - offset;
        TackleMultiplierSprite.transform.localPosition = BaseLocalPositionForTackleMultiplier - offset;
        TackleMultiplierTimerTextMesh.transform.localPosition = BaseLocalPositionForTackleTimer - offset;
    }
    #endregion
}
