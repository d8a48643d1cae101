// The level "Playroom", reached from the world map's coop screen: a room for two players, each spider on its own gamepad (the input
// master's players take joysticks 1 and 2). The main camera follows both spiders and splits the screen when they are
// too far apart to share it; player two's camera waits switched off until then.
using UnityEngine;
using static Build;

public static class LevelCoop
{
    public const string Name = "Playroom";

    public static readonly Vector3 Player1Start = new Vector3(500f, 200f, 0f);
    public static readonly Vector3 Player2Start = new Vector3(1100f, 200f, 0f);
    public const int SilkAtStart = 30;

    // The level's button on the world map's coop screen, which the coop launcher camera frames.
    public static void LaunchButton(GameObject coop_screen)
    {
        GameObject go = Text("Button_" + Name, coop_screen, Name).gameObject;
        go.AddComponent<tk2dUIItem>();
        go.AddComponent<WorldMapButton>().level_filename = Name;
    }

    public static void Build()
    {
        GameObject level = LevelScenes.GameLevel();
        level.GetComponent<GameMode_Adventure>().mp_silk_threads_at_start = SilkAtStart;

        GamePlane room = LevelScenes.Room(Name, Vector2.zero, LevelScenes.RoomHeight);
        room.compass_direction = CompassDirection.SOUTH;

        CameraManager camera = LevelScenes.FollowCamera();
        camera.gameObject.AddComponent<CameraBehavior_FollowMultipleSpiders>().enabled = false;
        camera.gameObject.AddComponent<CoopCameraManager>().player_two_camera = PlayerTwoCamera();

        GamePrefabs.Spider(Player1Start);
        GamePrefabs.Spider(Player2Start).PlayerNumber = 2;
    }

    static CameraManager PlayerTwoCamera()
    {
        GameObject go = Off("Player2Camera");
        go.transform.position = new Vector3(Player2Start.x, Player2Start.y, -1000f);
        go.AddComponent<Camera>().fieldOfView = 45f;
        CameraManager manager = go.AddComponent<CameraManager>();
        manager.initial_behavior = go.AddComponent<CameraBehavior_FollowSpider>();
        return manager;
    }
}
