using UnityEngine;

public class LODBox : MonoBehaviour
{
	[HideInInspector]
	public bool bShouldBeActive = true;
	BoxCollider2D my_box;
	
	// Use this for initialization
	void Start () 
	{
		my_box = gameObject.GetComponent<BoxCollider2D>();
		// Caches the level once at start, so a later change of CurrentLevelData is not picked up
		// by this object.
		level = GameEngine.Singleton.CurrentLevelData;
	}
	
	LevelData level;
	
	// Update is called once per frame
	void Update () 
	{
		// Recomputed every frame from the collider's current bounds; true whenever the box is not
		// outside the LOD area.
		bShouldBeActive = 
			!level.IsOutsideLODArea(my_box);
	}
}
