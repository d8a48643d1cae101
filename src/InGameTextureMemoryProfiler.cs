/*
 * Runs an automated texture-memory test that loads each scene named by the attached GetSceneNames
 * component and writes texture-usage reports to a text file under Application.persistentDataPath.
 * Control moves through SetState. SelectNextLevel starts the game loader, and OnLevelWasLoaded
 * switches to TESTING_LEVEL once the scene arrives. TestCurrentLevel then tours the game planes,
 * logging each one, and asks to return home. ReturnHome starts the home loader, and loading the
 * testbed home level triggers LOADING_LEVEL again, which picks the next level. The cycle ends when
 * SelectNextLevel runs out of levels and closes the shared writer.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;

/// <summary>
/// Keeps per-run progress in instance fields, so one instance must drive the whole run across scene
/// loads for the counters and the open writer to carry over.
/// </summary>
public class InGameTextureMemoryProfiler : MonoBehaviour {
	/// <summary>
	/// A normal cycle is LOADING_LEVEL, then TESTING_LEVEL, then RETURNING_TO_HOME, then
	/// LOADING_LEVEL again; EMPTY_LEVEL only marks an intermediate transition scene.
	/// </summary>
	private enum MemTestState {
		INACTIVE,
		LOADING_LEVEL,
		TESTING_LEVEL,
		RETURNING_TO_HOME,
		EMPTY_LEVEL
	}
	
	/// <summary>
	/// Index into levels_to_load of the next level to load, not of the level being tested, because
	/// SelectNextLevel advances it right after starting a load.
	/// </summary>
	private int level_index;
	/// <summary>
	/// Next weather/time combination to apply, 0 to 3 in the order used by SetConditions.
	/// </summary>
	private int conditions_index;
	/// <summary>
	/// Combination applied to the level now under test; used to label report headers.
	/// </summary>
	private int current_conditions;

	/// <summary>
	/// Set in Start and not cleared in this class; OnLevelWasLoaded ignores every scene load while
	/// it is false.
	/// </summary>
	public static bool s_bActive = false;
	public static bool s_bEjectAlways;

	/// <summary>
	/// Compared case-sensitively with Application.loadedLevelName.
	/// </summary>
	public string testbed_home_level = "XX_MEMTEST";
	public bool eject_sprite_collections_always;
	/// <summary>
	/// When set, TestCurrentLevel returns to the first plane after all planes are reported and
	/// tours the planes a second time.
	/// </summary>
	public bool load_all_planes_twice;

	public UILoadLevelTransition level_loader_home;
	public UILoadLevelTransition level_loader_game;
	public CameraBehavior camera_behavior;
	
	private GameConditions m_pConditions;
	private GamePlaneManager m_pGamePlaneManager;
	
	private StreamWriter m_pWriter;
	
	private List<string> levels_to_load = new List<string>();
	private MemTestState state = MemTestState.INACTIVE;
	
	public float time_on_each_plane = 5.0f;
	public bool report_unwanted_collections = true;
	public bool report_memory_usage = true;
	public bool switch_planes = true;
	public bool switch_conditions = true;

	private string current_level_name = string.Empty;
	private List<GamePlane> visited_planes = new List<GamePlane>();
	
	private bool bOnLastLevel;
	private bool bFinished;
	
	private void Start() {
		s_bActive = true;
		s_bEjectAlways = eject_sprite_collections_always;
			
		// With condition switching off, the current weather/time is mapped once to an index and
		// reused for every level: clear day 0, clear night 1, rainy day 2, and any other
		// combination 3.
		if(!switch_conditions) {
			var conditions = GameEngine.Singleton.GetComponent<GameConditions>();
			if(conditions.CurrentWeather == Condition_Weather.CLEAR 
			&& conditions.CurrentTime == Condition_Time.DAY) {
				conditions_index = 0;
			}
			else if(conditions.CurrentWeather == Condition_Weather.CLEAR 
			   && conditions.CurrentTime == Condition_Time.NIGHT) {
				conditions_index = 1;
			}
			else if(conditions.CurrentWeather == Condition_Weather.RAINY
				&& conditions.CurrentTime == Condition_Time.DAY) {
				conditions_index = 2;
			}
			else {
				conditions_index = 3;	
			}		
		}
		
		var file_date = System.DateTime.Now;
		// Month, day, hour and minute are appended without zero padding, and File.CreateText
		// overwrites any existing file with the same name.
		var file_path = Application.persistentDataPath + "/MemTest_" 
					  + file_date.Month.ToString() 
					  + file_date.Day.ToString()
					  + "_"
					  + file_date.Hour.ToString()
					  + file_date.Minute.ToString()
					  + ".txt";
		m_pWriter = File.CreateText(file_path);
		m_pConditions = GameEngine.Singleton.GetComponent<GameConditions>();
		m_pGamePlaneManager = GameEngine.Singleton.GetComponent<GamePlaneManager>();
	
		// WriteLine adds its own line end after the embedded newline, so a blank line follows the
		// column header.
		m_pWriter.WriteLine("TYPE,NAME,NAME,SIZE,SIZE-MB\n");
		
		var scene_collector = GetComponent<GetSceneNames>();
		// Skips empty names and scenes that Application.CanStreamedLevelBeLoaded rejects, so
		// levels_to_load holds only loadable scenes, in the collector's order.
		foreach (var scene_name in scene_collector.scenes) {
			if(string.IsNullOrEmpty(scene_name)) {
				continue;
			}
			if(!Application.CanStreamedLevelBeLoaded(scene_name)) {
				continue;
			}
			levels_to_load.Add(scene_name);
		}
		
		SetState(MemTestState.LOADING_LEVEL);
	}
	
	private void OnLevelWasLoaded(int level) {
		if(!s_bActive) {
			return;
		}
		
		current_level_name = Application.loadedLevelName.ToUpper();
		
		// The state checks use the raw scene name, while current_level_name is the upper-cased
		// copy used only in report headers.
		if(Application.loadedLevelName == testbed_home_level) {
			SetState(MemTestState.LOADING_LEVEL);
		}		
		else if(Application.loadedLevelName == "XX_EMPTY_TRANSITION") {
			SetState(MemTestState.EMPTY_LEVEL);	
		}
		else {
			SetState(MemTestState.TESTING_LEVEL);
			// ReturnHome deactivates the camera object, so each tested level turns it back on.
			camera_behavior.gameObject.SetActive(true);
			camera_behavior.enabled = true;
		}			
	}
	
	/// <summary>
	/// Stores the index even when it is outside 0 to 3, in which case the game conditions are left
	/// unchanged.
	/// </summary>
	private void SetConditions(int conditions_index) {
		current_conditions = conditions_index;
		
		switch(conditions_index) {
		case 0:
			m_pConditions.CurrentWeather = Condition_Weather.CLEAR;
			m_pConditions.CurrentTime = Condition_Time.DAY;
			break;
		case 1:
			m_pConditions.CurrentWeather = Condition_Weather.CLEAR;
			m_pConditions.CurrentTime = Condition_Time.NIGHT;
			break;
		case 2:
			m_pConditions.CurrentWeather = Condition_Weather.RAINY;
			m_pConditions.CurrentTime = Condition_Time.DAY;
			break;
		case 3:
			m_pConditions.CurrentWeather = Condition_Weather.RAINY;	
			m_pConditions.CurrentTime = Condition_Time.NIGHT;
			break;
		}
	}
	
	private string GetConditionsName(int index) {
		switch(index) {
		case 0:
			return "CLEAR DAY";
		case 1:
			return "CLEAR NIGHT";
		case 2:
			return "RAINY DAY";
		case 3:
			return "RAINY NIGHT";
		default:
			return string.Empty;
		}
	}
	
	/// <summary>
	/// Re-entering the current state does nothing, so the state's action runs only on an actual
	/// change.
	/// </summary>
	private void SetState(MemTestState _state) {
		if(state == _state) {
			return;
		}
		state = _state;	
		
		switch(state) {
		case MemTestState.EMPTY_LEVEL:
			break;
		case MemTestState.LOADING_LEVEL:
			SelectNextLevel();
			break;
		case MemTestState.TESTING_LEVEL:
			StartCoroutine(TestCurrentLevel());
			break;
		case MemTestState.RETURNING_TO_HOME:
			ReturnHome();
			break;
		}
	}

	private void SelectNextLevel() {
		// Reached after the last level's return home, so the writer is closed only once every
		// level has been tested.
		if(level_index >= levels_to_load.Count) {
			FinishTest();
			return;
		}
		
		visited_planes.Clear(); // Clear Plane History
		
		SetConditions(conditions_index);
		
		level_loader_game.LevelToLoad = levels_to_load[level_index];

		level_loader_game.gameObject.SetActive(true);
		
		// With switching on, each level is loaded four times before level_index moves on; for
		// example, at level 0 with conditions_index 3, level 0 is loaded as RAINY NIGHT,
		// conditions_index wraps to 0 and level_index becomes 1.
		if(switch_conditions) {
			++conditions_index;
			if(conditions_index == 4) {
				conditions_index = 0;
				++level_index;
			}
		}
		else {
			++level_index;	
		}
	}
	
	private void ReturnHome() {
		visited_planes.Clear();
		((CameraBehavior_ShowEntireRoom)camera_behavior).Clear();
		camera_behavior.gameObject.SetActive(false);
		level_loader_home.gameObject.SetActive(true);
	}
	
	/// <summary>
	/// Notices when level_index has passed the last entry, which happens as soon as the final level
	/// starts loading, so TestCurrentLevel can mark the run finished.
	/// </summary>
	private void Update() {
		if(bFinished) {
			return;	
		}
		if(state == MemTestState.EMPTY_LEVEL) {
			return;
		}
		
		if(level_index >= levels_to_load.Count) {
			bOnLastLevel = true;
		}
		
	}
	
	private IEnumerator TestCurrentLevel() {
		var bAllPlanesVisited = false;
		var bVisitedAllPlanesOnce = false;
		
		GamePlane first_plane = null;
		while(!bAllPlanesVisited) {
			// The delay comes before each report so the plane has time to settle before its memory
			// is measured.
			yield return new WaitForSeconds(time_on_each_plane);

			// Report memory usage
			if(report_memory_usage) {
				var current_usage_report = MemoryStrategyManager.Singleton.GetTextureMemoryUsageList(
					true, GetConditionsName(current_conditions));
				// The two leading commas shift the label into the third column of the
				// comma-separated header.
				var current_header = "\n\n,," + current_level_name + " / "
					+ GetConditionsName(current_conditions) + "/"
					+ m_pGamePlaneManager.CurrentGamePlane.name.ToUpper();
				m_pWriter.WriteLine(current_header);
				m_pWriter.WriteLine(current_usage_report);
				m_pWriter.Flush();
			}
			
			// Record plane in history
			visited_planes.Add(m_pGamePlaneManager.CurrentGamePlane);
			
			if(first_plane == null) {
				first_plane = m_pGamePlaneManager.CurrentGamePlane;
			}
			
			// Get new plane
			GamePlane next_plane = null;
			// The loop keeps overwriting next_plane, so it picks the last unvisited plane in
			// GamePlanes order; with planes A, B, C and a start on A, the tour reports A, then C,
			// then B.
			foreach(var plane in m_pGamePlaneManager.GamePlanes) {
				if(visited_planes.Contains(plane)) {
					continue;
				}
				next_plane = plane;
			}
			
			// Runs at most once per level: history is cleared and the tour restarts from the first
			// plane, so each plane gets a second report.
			if(next_plane == null && load_all_planes_twice && !bVisitedAllPlanesOnce) {
				bVisitedAllPlanesOnce = true;
				bAllPlanesVisited = false;
				visited_planes.Clear();
				
				next_plane = first_plane;
			}
			
			if(next_plane == null) {
				// Done with all the planes
				bAllPlanesVisited = true;
				break;
			}
			
			Debug.Log(Time.realtimeSinceStartup + " / TEST CURRENT LEVEL:  START TELEPORT");

			// Switch planes
			TeleportManager.Singleton.TriggerTeleportNoSpider(next_plane);
			// Polls once per frame until the teleport ends, so the next timed wait starts only on
			// the new plane.
			while(TeleportManager.Singleton.isTeleporting) {
				yield return null;	
			}
			
			Debug.Log(Time.realtimeSinceStartup + " / TEST CURRENT LEVEL:  FINISHED TELEPORT");
		}
		
		// bOnLastLevel is already true while the final level is tested, so Update stops checking
		// from here on.
		if (bOnLastLevel) {
			bFinished = true;
		}

		if(report_unwanted_collections) {
			ReportUnwantedSpriteCollectionUsage();
		}
		
		Debug.Log(Time.realtimeSinceStartup + " / TEST CURRENT LEVEL:  RETURN HOME");

		SetState(MemTestState.RETURNING_TO_HOME);
	}
	
	private void FinishTest() {
		print("DONESKI");
		m_pWriter.Close();
	}
	
	private void ReportUnwantedSpriteCollectionUsage() {
		m_pWriter.WriteLine("\n\n" + Application.loadedLevelName + " / UNWANTED SPRITE COLLECTION REFERENCES\n");
		var count = 0;
		var name_to_num = new Dictionary<string, int>();
		
		// FindObjectsOfTypeAll also returns inactive objects and loaded assets, not only active
		// scene objects.
		var sprites = Resources.FindObjectsOfTypeAll(typeof(tk2dBaseSprite)) as tk2dBaseSprite[];
		foreach(tk2dBaseSprite sprite in sprites) {
			if(sprite && sprite.Collection
			&& sprite.CurrentSprite != null
			&& MemoryStrategyManager.IsCollectionReferenceUnwanted(sprite.Collection)) {
				m_pWriter.WriteLine(sprite + " / sprite: " + sprite.CurrentSprite.name + " / collection: " + sprite.Collection.spriteCollectionName,
									sprite.gameObject
				);
				++count;
				
				if(!name_to_num.ContainsKey(sprite.CurrentSprite.name)) {
					name_to_num.Add(sprite.CurrentSprite.name, 0);
				}
				name_to_num[sprite.CurrentSprite.name]++;
			}
		}

		var fonts = Resources.FindObjectsOfTypeAll(typeof(tk2dTextMesh)) as tk2dTextMesh[];
		// Each text mesh whose font name lacks "AlwaysLoaded" is counted as unwanted, with no
		// check against MemoryStrategyManager.
		foreach(tk2dTextMesh font in fonts) {
			if(font.font == null) {
				continue;
			}
			if(font.font.name.Contains("AlwaysLoaded")) {
				continue;
			}
			m_pWriter.WriteLine(font + " / sprite: " + font.font.name+ " / collection: " + font.font.spriteCollection.spriteCollectionName,
								font.gameObject
			                    );
			++count;
			
			if(!name_to_num.ContainsKey(font.font.name)) {
				name_to_num.Add(font.font.name, 0);
			}
			name_to_num[font.font.name]++;
		}
		
		
		// The total counts every sprite and text-mesh line written above; the per-name tallies
		// that follow break it down by sprite or font name.
		m_pWriter.WriteLine("  # OF UNWANTED SPRITE COLLECTION REFS:  " + count);
		
		foreach(var it in name_to_num) {
			m_pWriter.WriteLine(it.Key + " : " + it.Value);
		}
		
		m_pWriter.Flush();
	}
}
