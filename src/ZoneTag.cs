/// <summary>
/// Tag that picks an insect's wander zones from the markup; UNDEFINED means the zones at its
/// position.
/// </summary>
public enum ZoneTag
{
    UNDEFINED
}
