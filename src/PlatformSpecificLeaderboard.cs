/// <summary>
/// Declares a class with no members, so its instances carry no data or behaviour.
/// </summary>
public class PlatformSpecificLeaderboard
{

}
