// The level "Hold", reached from the world map: a room with the ship's wheel in its middle, the spider dropped on top
// of it. Standing right of the wheel's hub turns it one way, left of it the other, a side at a time; its combination
// opens the trench door.
using UnityEngine;
using static Build;

public static class LevelHold
{
    public const string Name = "Hold";

    public static readonly Vector2 Hub = new Vector2(800f, 300f);
    public const float WheelRadius = 120f;

    public static void Build()
    {
        LevelScenes.GameLevel();

        GamePlane room = LevelScenes.Room("Hold", Vector2.zero, LevelScenes.RoomHeight);
        room.compass_direction = CompassDirection.SOUTH;

        CameraManager camera = LevelScenes.FollowCamera();
        camera.gameObject.AddComponent<CoopCameraManager>();

        GamePrefabs.Spider(new Vector3(Hub.x, Hub.y + WheelRadius + 80f, 0f));

        // The wheel: an octagon walked on its outside (clockwise, so the edge normals face out), whose object sits on
        // the hub so that turning it turns the graph about the hub.
        var points = new Vector2[8];
        for (int i = 0; i < points.Length; i++)
        {
            float angle = (112.5f - 45f * i) * Mathf.Deg2Rad;
            points[i] = Hub + new Vector2(Mathf.Cos(angle), Mathf.Sin(angle)) * WheelRadius;
        }
        TSGraph graph = LevelScenes.Graph("ShipWheel", room, points);
        foreach (Transform child in graph.transform)
        {
            child.position -= (Vector3)Hub;
        }
        graph.transform.position = Hub;
        room.m_SpiderPaths.Add(graph);

        ShipWheelMotion wheel = GamePrefabs.Serialized(graph.gameObject.AddComponent<ShipWheelMotion>());
        wheel.m_MeshesRoot = graph.gameObject;
        wheel.m_MaxAccelerationPerSecond = -360f;
        wheel.m_MaxRotationalSpeed = 180f;
        wheel.m_TimeBetweenAutoClicks = 1.5f;
        wheel.activateOnSolved = Off("TrenchDoor", room.gameObject);
        Text("TrenchDoorText", wheel.activateOnSolved, "The trench door stands open.");
    }
}
