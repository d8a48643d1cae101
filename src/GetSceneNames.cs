using UnityEngine;

/// <summary>
/// The names of the game's scenes, filled in the inspector, for the InGameTextureMemoryProfiler
/// beside it to load one after another. Empty entries are skipped.
/// </summary>
public class GetSceneNames : MonoBehaviour
{
	public string[] scenes = new string[0];
}
