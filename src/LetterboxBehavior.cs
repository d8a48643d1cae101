/// <summary>
/// What a camera behaviour does to the HUD letterbox when it becomes active.
/// </summary>
public enum LetterboxBehavior
{
    NO_CHANGE,
    SHOW_LETTERBOX,
    HIDE_LETTERBOX
}
