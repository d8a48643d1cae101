/// <summary>
/// Physics layers a plane query tests; each flag maps to the Unity layer of the same name.
/// </summary>
[System.Flags]
public enum TSCollisionLayers
{
    LevelGeometry = 1,
    Spider = 2,
    DynamicGeometry = 4,
    Default = 8
}
