// Plain stand-in for the Sony platform (PS4, PS Vita), which this machine can't reach: it answers as a service
// that is not signed in (see SocialPlatformManager).
public class SocialPlatformManager_Sony : SocialPlatformManager
{
    public override string GetPlatformID()
    {
        return "Sony";
    }
}
