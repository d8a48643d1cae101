using UnityEngine;

/// <summary>
/// Classes the device by system memory and decides how much sprite atlas memory to keep.
/// </summary>
public class MemoryStrategyManager : MonoBehaviour
{
	public enum DeviceMemoryClass {
		LOW,
		HIGH,
	}
	
	public GameObject PersistentSpritePrefab;
	
	[HideInInspector]
	public int MemoryOnDevice_MB;
	
	private DeviceMemoryClass MemoryClass;
	
	public int kLowMemoryDeviceThreshold = 512;
	
	private static MemoryStrategyManager s_pSingleton = null;
	
	public static MemoryStrategyManager Singleton
	{
		get { return s_pSingleton; }
	}
	
	public void Awake()
	{
		// Only the first instance configures itself; later ones keep running but are never the
		// singleton.
		if( s_pSingleton != null )
		{
			return;
		}
		
		s_pSingleton = this;
		
		
		MemoryOnDevice_MB = SystemInfo.systemMemorySize;
		
		// Devices at or below the threshold (512 MB by default) count as low memory, so a 512 MB
		// device is LOW.
		if(MemoryOnDevice_MB <= kLowMemoryDeviceThreshold)
		{
			MemoryClass = MemoryStrategyManager.DeviceMemoryClass.LOW;		
		}
		else
		{
			MemoryClass = MemoryStrategyManager.DeviceMemoryClass.HIGH;
		}
		
		print("  SYSTEM MEMORY (MB):  " + MemoryOnDevice_MB + " / MEMORY CLASS:  " + MemoryClass);
	}
	
	public void MakePersistentSpriteCollection(tk2dSpriteCollectionData collection_data)
	{	
		//Check to see if we already have this collection at scene startup, if we do, then
		//	no need to make a persistent one
		tk2dSprite[] startup_sprites = this.gameObject.GetComponentsInChildren<tk2dSprite>(true); 
		
		foreach( tk2dSprite spr in startup_sprites )
		{
			if( spr.Collection == collection_data ) 
			{
				return;
			}
		}
		
        GameObject persist = Instantiate(PersistentSpritePrefab) as GameObject;

        tk2dSprite persistSprite = persist.GetComponent<tk2dSprite>();
        persistSprite.Collection = collection_data;
        // Points the copy at the first sprite so the collection stays referenced, then parents it
        // here and disables it.
        persistSprite.SetSprite(0);
        persist.transform.parent = this.transform;
		
		//Can set inactive
		persist.gameObject.SetActive(false);
		
		return;
	}
	
	public string GetTextureMemoryUsageList( bool bPrintTotals = true, string conditions_name = "" )
	{
		string sorted_texture_list = string.Empty;
		
		return sorted_texture_list;		
	}
	
	public void PrintTextureMemoryUsage()
	{
	}
	
	// INSTANCE METHODS
	public bool ShouldUnloadTextureAtlasesOnPlaneChange()
	{
		//Might be the strategy for *all* atlases (e.g. upon level clear there is no need for any memory besides the base game, no atlases)
		//	but for now develop this feature constrained to atlases of "world" art (BG, FX, UI)
		return true;
	}
	
	/////////////////////
	
	public bool IsLowMemoryDevice()
	{
		// An active profiler forces the low memory path, for testing on any device.
		if(InGameTextureMemoryProfiler.s_bActive) return true;	//FORCE YES TO BE LOW MEMORY DEVICE TEST IN-GAME
		
		return MemoryClass == MemoryStrategyManager.DeviceMemoryClass.LOW;
	}
	
	//Because of shitty Android devices and odd Android bugs use 25MB for low-mem devices, and the
	//	50MB threshold for high-memory devices.  When in doubt be more conservative, and for HOC
	//	that's keeping 25MB on low-mem devices around
	public float GetSpriteCollectionEjectThresholdKB()
	{
		if(InGameTextureMemoryProfiler.s_bActive)
		{
			if(InGameTextureMemoryProfiler.s_bEjectAlways)
				return 0.0f;
		}
		
		if ( IsLowMemoryDevice() )
		{
			// Values are in KB: 25000 KB is about 25 MB on low memory devices and 50000 KB on
			// high; the profiler can force 0 to eject always.
			return 25000.0f;	//25MB
		}	

		return 50000.0f;
	}
	
	/////////////////////
	
	public static bool IsCollectionReferenceUnwanted(tk2dSpriteCollectionData collection)
	{	
		// Returns false while the profiler is active, so no collection is excluded then.
		if(InGameTextureMemoryProfiler.s_bActive) return false;
		
		//SSEasterEggs + SSJuegos contain stuff (at-launch) we don't need any more
	    if(collection.spriteCollectionName.Contains("Juegos") ||
			//Loading Screen SpiderUISpriteCollection gets unloaded at scene startup, need to exclude otherwise
			 //we won't be prepared!
			 collection.spriteCollectionName == "SpiderUISpriteCollection" || 
			
			//In BTS Main Menu, we don't unload the UIProduction sprite collection since the
			//	ApplyMemoryStrategyAnimationClip() is finicky with the map screen HUDs existing in the base scene
			//	Need to investigate this more before allowing this atlas to unload...
			//	would work to have it load/eject when pressing the Map button the main menu?
			collection.spriteCollectionName == "UIProduction_SpriteCollection" ||
			
			//BUG FIX @2.2.1: UIProduction pane/camera was completely ejected by my strategy for unloading the UIProduction collection,
			//	was fine without it for some reason, ugh.  Just add it to the exclude list to quick fix...
			collection.spriteCollectionName == "CarriageHouse_BG" ||
			
			//MY MISTAKE - Applied strategy by atlas sprite name re-use, I think the Juegos colliding somehow
			//PuzzleboardFrame01 to PuzzleBoardFrame09 need to unload right when memory problems arise
			collection.spriteCollectionName == "UI_Prod_WorldMap_Puzzleboard_SpriteCollection" ||
			collection.spriteCollectionName == "Parlor_bg_Landscapes_SpriteCollection" 
			
		){
			return true;
		}
		
		return false;
	}
}
