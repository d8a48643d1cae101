using UnityEngine;

public static class MasterScenes
{
    public static void MemoryMaster()
    {
    }

    public static void Settings()
    {
    }

    public static void UIMaster()
    {
    }

    public static void InputMaster()
    {
    }

    public static void GameEngine()
    {
    }
}
