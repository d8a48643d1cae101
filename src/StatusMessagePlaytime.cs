/// <summary>
/// When a queued HUD banner may play.
/// </summary>
public enum StatusMessagePlaytime
{
    WHENEVER,
    FORCE_NOW,
    NOW_OR_NEVER
}
