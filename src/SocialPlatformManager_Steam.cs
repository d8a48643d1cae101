// Plain stand-in for the Steam platform (PC, Mac and Linux), which this machine can't reach: it answers as a service
// that is not signed in (see SocialPlatformManager).
public class SocialPlatformManager_Steam : SocialPlatformManager
{
    public override string GetPlatformID()
    {
        return "Steam";
    }
}
