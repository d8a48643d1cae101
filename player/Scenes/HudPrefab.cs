using UnityEngine;

public static class HudPrefab
{
    public static Object Build()
    {
        return null;
    }
}
