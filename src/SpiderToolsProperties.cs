/// <summary>
/// Editor toggles for which graph gizmos are drawn.
/// </summary>
public static class SpiderToolsProperties
{
    public static bool m_bShowCollisionPaths = true;
    public static bool m_bShowNavigationGraphs = true;
    public static bool m_bShowPatrolPaths = true;
}
