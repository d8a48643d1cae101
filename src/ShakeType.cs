/// <summary>
/// Which camera shake profiles a TriggerShake call starts.
/// </summary>
public enum ShakeType
{
    SPIDER_DAMAGE
}
