/// <summary>
/// Platform the game runs on; its names go to analytics.
/// </summary>
public enum SpiderPlatform
{
    iOS,
    Android,
    PCMacLinux,
    PS4,
    PSVita
}
