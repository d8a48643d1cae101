/// <summary>
/// When coop play splits the screen: past a camera distance, always, or never.
/// </summary>
public enum SplitScreenStrategy
{
    SWITCH_ON_SPIDER_DISTANCE,
    ALWAYS_SPLIT_SCREEN,
    ALWAYS_MULTI_FOLLOW
}
