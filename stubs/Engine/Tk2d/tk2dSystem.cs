// Stand-in for 2D Toolkit's tk2dSystem (outside code): the asset platform ("1x", "2x"...) sprite collections load
// for; kept as data.
public static class tk2dSystem
{
    public static string CurrentPlatform { get; set; } = "";
}
