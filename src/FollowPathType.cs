/// <summary>
/// Order in which a patrol or wander route visits its points.
/// </summary>
public enum FollowPathType
{
    LOOP,
    PING_PONG,
    RANDOM,
    ONE_WAY
}
