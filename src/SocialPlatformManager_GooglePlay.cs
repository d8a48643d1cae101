// Plain stand-in for Google Play Games (Android), which this machine can't reach: it answers as a service
// that is not signed in (see SocialPlatformManager).
public class SocialPlatformManager_GooglePlay : SocialPlatformManager
{
    public override string GetPlatformID()
    {
        return "GooglePlay";
    }
}
