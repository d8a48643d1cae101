using UnityEngine;

public static class LevelScenes
{
    public static void WorldMap()
    {
    }

    public static void CarriageHouse()
    {
    }
}
