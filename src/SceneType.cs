/// <summary>
/// What kind of scene is loaded: see GameEngine.GetCurrentSceneType.
/// </summary>
public enum SceneType
{
    LOADING,
    WORLD_MAP,
    GAME_LEVEL
}
