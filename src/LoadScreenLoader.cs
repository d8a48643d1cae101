using UnityEngine;
using System.Collections;

/// <summary>
/// Drives startup: fetches the expansion package on Android if missing, then loads the core scenes
/// additively in a fixed order, then turns on exactly one of the first-run, training or returning
/// screens.
/// </summary>
public class LoadScreenLoader : MonoBehaviour 
{
	public GameObject ActivateWhenUIMasterOnline;
	public GameObject ActivateWhenDone_FirstTime;
	public GameObject ActivateWhenDone_Subsequent;
	public GameObject ActivateWhenDone_TrainingNotYetCompleted;
	
	/// <summary>
	/// Set true only after the last core scene has loaded, before the closing screen is chosen;
	/// false for the whole time before that.
	/// </summary>
	[HideInInspector]
	public bool bIsDone = false;
	
	IEnumerator Start()
	{
		bIsDone = false;
		
		//NOTE: This might not be the best place to put this logic but it works for now.
		if(GooglePlayDownloader.RunningOnAndroid())
		{	
			bool downloadStarted = false;
			string expPath = GooglePlayDownloader.GetExpansionFilePath();
			
			Debug.Log("GOOGLE PLAY - Expansion File Path - " + expPath);
				
			if( expPath == null )
			{
				Debug.Log("Expansion file path not available?");
			}
						
			string mainPath = GooglePlayDownloader.GetMainOBBPath(expPath);
			
			Debug.Log(	"Application.dataPath :  "+Application.dataPath );
			Debug.Log(	"GooglePlayDownloader.GetMainOBBPath :  " + mainPath );
							
			if( string.IsNullOrEmpty(mainPath) )
			{
				Debug.Log("FETCH OBB NOW - mainPath does not point at a valid OBB" );
			
				GooglePlayDownloader.FetchOBB();
				
				Debug.Log("  Fetch called...  now waiting...  " + mainPath );
				
				// Polls every half second until the downloader reports a main path; if it never
				// does, this coroutine waits forever and no scene loads.
				do
				{
					yield return new WaitForSeconds(.5f);
					
					mainPath = GooglePlayDownloader.GetMainOBBPath(expPath);
			
					Debug.Log("  Waiting for a main path...  " + mainPath );
				
				} while ( mainPath == null );
				
				// DOWNLOAD OBB CODE
				if (downloadStarted == false)
				{
					downloadStarted = true;
		
					Debug.Log("About to start download of obb: "+ mainPath);
					
					string uri = "file://" + mainPath;
					// Version 0 is passed as the cache version for the file URI of the package.
					WWW www = WWW.LoadFromCacheOrDownload(uri, 0);
                	yield return www;	
				}
				
				Debug.Log("Done with download??  Application.dataPath :  "+Application.dataPath );
			}
			else
			{
				Debug.Log("We have an OBB, we're OK...  I think!");
			}
		}
		// Scenes in the package cannot load until the package is mounted, so this retries once a
		// second instead of failing the load.
		while( Application.CanStreamedLevelBeLoaded("01_LOAD_MemoryMaster") == false )
		{
			Debug.Log ( "....Can't load level 01_LOAD_MemoryMaster / Application.dataPath:  "+Application.dataPath);
			yield return new WaitForSeconds(1);
		}
		
		// Order matters: memory, settings and UI come first so the load screen can show, then
		// input and engine, which the final screen choice depends on.
		AsyncOperation async = Application.LoadLevelAdditiveAsync("01_LOAD_MemoryMaster");
		
		yield return async;
		
		Debug.Log (Time.realtimeSinceStartup + "/ 01_LOAD_MemoryMaster / Loading complete");
		
		async = Application.LoadLevelAdditiveAsync("01_LOAD_Settings");
			
        yield return async;
		
		Debug.Log (Time.realtimeSinceStartup + "/ 01_LOAD_Settings / Loading complete");
		
		async = Application.LoadLevelAdditiveAsync("01_LOAD_UIMaster");
		
        yield return async;
		
		Debug.Log (Time.realtimeSinceStartup + " / 01_LOAD_UIMaster / Loading complete");
		
		if( ActivateWhenUIMasterOnline )
		{
			//Hax optimization for low performance devices.  Make it fade in 10x faster.
			if( PerformanceManager.Singleton != null && PerformanceManager.Singleton.IsLowPerformanceDevice() )
			{
                UIAlphaOverTime interp = (UIAlphaOverTime)ActivateWhenUIMasterOnline.GetComponent<UIAlphaOverTime>();
                if( interp != null )
                {
					interp.interpolation_time = 0.01f;
                }
			}
			
			ActivateWhenUIMasterOnline.SetActive( true );
		}
		
		async = Application.LoadLevelAdditiveAsync("01_LOAD_InputMaster");
		
        yield return async;
		
		Debug.Log (Time.realtimeSinceStartup + "/ 01_LOAD_InputMaster / Loading complete");
		
		async = Application.LoadLevelAdditiveAsync("01_LOAD_GameEngine");
		
        yield return async;
		
		Debug.Log (Time.realtimeSinceStartup + " / 01_LOAD_GameEngine / Loading complete");
		
		// Set before the screen choice, so anything polling this flag sees it before one of the
		// closing objects is activated.
		bIsDone = true;
		
		if( IsNewGame() )
		{
			if( ActivateWhenDone_FirstTime != null )
			{
				ActivateWhenDone_FirstTime.SetActive( true );
			}
		}
		else if( SaveManager.Singleton != null && SaveManager.Singleton.CurrentSession != null && SaveManager.Singleton.CurrentSession.HasFinishedTraining() == false && ActivateWhenDone_TrainingNotYetCompleted != null )
		{
			Debug.Log( "TRAINING NOT YET COMPLETED" );
			
			//Edge Case: if save gets corrupted or rolled back such that we are missing the hasStarted flag 
			//	then we may prematurely consider the player finished with the training with no memories unlocked yet
			//	so make sure that we do reset the time switching data unlocked so far in this case.
			SaveManager.Singleton.GlobalData.ResetTrainingData();
			
			ActivateWhenDone_TrainingNotYetCompleted.SetActive( true );
		}
		else if( ActivateWhenDone_Subsequent != null )
		{
			ActivateWhenDone_Subsequent.SetActive( true );
		}
	}
	
	/// <summary>
	/// Better to check the save manager directly after available, but that's a slight bit after Awake()
	/// </summary>
	private bool IsNewGame()
	{
		// Prefers the save session; it is only trusted once both the manager and its session
		// exist.
		if( SaveManager.Singleton != null && SaveManager.Singleton.CurrentSession != null )
			return ( SaveManager.Singleton.CurrentSession.HasStartedGame() == false );
		
		//Fallback on the flag this class sets in this case, but this can be flawed for delayed calls
		//	such as after ad play with ad tactchil purchase case that reloads level and performs save slot select there
		return LoadScreenSwitchOnNewGame.IsNewGame();
	}
}
