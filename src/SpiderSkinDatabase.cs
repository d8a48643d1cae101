/*
 * Holds the table of spider skins and their unlock flags, and picks the skin for each of two
 * players, which is kept in SaveManager's current session. Awake publishes the static Singleton.
 * Load reads the unlock flags once from PreviewLabs.PlayerPrefs, first migrating older per-player
 * keys when the save version is below 4. It then fills any player slot still UNDEFINED with
 * unlocked skins, falling back to a random skin for player 2. Save writes the last known skin and
 * every unlock flag back. The Prev and Next methods cycle a player's skin through the array, and
 * ResetSkinData redoes the slot assignment once Load has run.
 */
using UnityEngine;



public class SpiderSkinDatabase : MonoBehaviour
{
  public SpiderSkinInfo[] spider_skins;
  public SpiderSkinID LastKnownSkin;                // When the player moves between levels this tracks their current skin. Provides a easy way to set them back to their previous one.
  /// <summary>
  /// Set at the end of Load. It blocks repeat loads and lets ResetSkinData run only after the flags
  /// have been read.
  /// </summary>
  private bool bLoaded = false;
  
  /// <summary>
  /// Set in Awake by the last instance to wake, and null before any has.
  /// </summary>
  private static SpiderSkinDatabase s_pSingleton = null;
  public static SpiderSkinDatabase Singleton { get { return s_pSingleton; } }

  #region Init
  void Awake()
  {
    s_pSingleton = this;
  }
  #endregion


  public void Save()
  {
    // Only player 1's current skin is stored as the last known one.
    PreviewLabs.PlayerPrefs.SetInt("LastKnownSkin",(int)SaveManager.Singleton.CurrentSession.SkinID_Player1);
    
    foreach(SpiderSkinInfo info in spider_skins)
    {
      // Each flag is stored under the skin ID's name followed by _unlocked, which is the same key
      // Load reads.
      PreviewLabs.PlayerPrefs.SetBool(info.skin_id + "_unlocked", info.unlocked);
    }
  }

  public void Load()
  {
    // Load runs only once. Later calls return at once.
    if (bLoaded)
    {
      return;
    }
      
    if (SaveManager.Singleton != null
        && SaveManager.Singleton.CurrentSaveVersion < 4)
    {
      // Check for any old Spider skins from previous save files, and convert them over to the new one

      SpiderSkinID player1ID = (SpiderSkinID)PreviewLabs.PlayerPrefs.GetInt("SkinID_Player1", 999);
      SpiderSkinID player2ID = (SpiderSkinID)PreviewLabs.PlayerPrefs.GetInt("SkinID_Player2", 999);

      SaveManager.Singleton.SetActiveSkinInAllSlots(player1ID, player2ID);
    }

    SessionSaveData session_data = SaveManager.Singleton.CurrentSession;

    foreach(SpiderSkinInfo info in spider_skins)
    {
      // A stored flag wins when one exists, and otherwise the skin's default is used. A skin
      // unlocked by default is forced on below, even over a stored false.
      info.unlocked = PreviewLabs.PlayerPrefs.GetBool(info.skin_id + "_unlocked", info.unlocked_by_default);
      
      if(info.unlocked_by_default)
      {
        info.unlocked = true;
      }

      // Slots are filled in array order. For example, with skins 0 and 2 unlocked and both slots
      // empty, player 1 gets skin 0 and player 2 gets skin 2.
      if(info.unlocked)
      {
        if(session_data.SkinID_Player1 == SpiderSkinID.UNDEFINED)
          SetSkinIDForPlayer(info.skin_id, 1);
        else if(session_data.SkinID_Player2 == SpiderSkinID.UNDEFINED)
          SetSkinIDForPlayer(info.skin_id, 2);
      }
    }
    
    if(session_data.SkinID_Player2 == SpiderSkinID.UNDEFINED)
    {
      // Random.Range with int arguments excludes the upper bound, so this picks index 1 or 2. The
      // array therefore needs at least three entries.
      int rnd_skin = Random.Range(1,3);
      SpiderSkinInfo skin = spider_skins[ rnd_skin ];
      SetSkinIDForPlayer(skin.skin_id, 2);
    }
    
    bLoaded = true;
  }
  
  public void ReleaseSpiderSkins()
  {
    // Loop through all the spider skins, release any assets they're holding onto.
    for(int i = 0; i < spider_skins.Length; i++)
    {
      SpiderSkinInfo info = spider_skins[i];
      info.ReleaseAssets();
    }
  }

  public string DebugPrint()
  {
    string str = "SPIDER SKIN DATA\n";
    
    for(int i = 0; i < spider_skins.Length; i++)
    {
      SpiderSkinInfo info = spider_skins[i];
      
      str += "  SKIN : " + info.skin_id + " -- unlocked? " + info.unlocked;
    }
    
    return str;
  }
  
  
  /// <summary>
  /// Assigns the skins first if player 1 has none yet (a slot new since Load). Returns null and
  /// logs for a player other than 1 or 2, or for an ID missing from the array.
  /// </summary>
  public SpiderSkinInfo GetSpiderSkinForPlayer(int player)
  {
    if (SaveManager.Singleton.CurrentSession.SkinID_Player1 == SpiderSkinID.UNDEFINED)
    {
      ResetSkinData();
    }
    
    if(player == 1)
    {
      return GetSkinByID(SaveManager.Singleton.CurrentSession.SkinID_Player1);
    }
    else if(player == 2)
    {
      return GetSkinByID(SaveManager.Singleton.CurrentSession.SkinID_Player2);
    }
    else
    {
      Debug.LogError("  Calling GetSpiderSkinForPlayer with an invalid player ID:  " +player);
    }
    
    return null;
  }

  public void SetSkinIDForPlayer(SpiderSkinID skin_id, int player)
  {
    if(player == 1)
    {
      SaveManager.Singleton.CurrentSession.SkinID_Player1 = skin_id;
    }
    else if(player == 2)
    {
      SaveManager.Singleton.CurrentSession.SkinID_Player2 = skin_id;
    }

    print ("  SPIDER SKIN MANAGER - SetSkinIDForPlayer - P1 : " + SaveManager.Singleton.CurrentSession.SkinID_Player1 + " / P2: "  + SaveManager.Singleton.CurrentSession.SkinID_Player2);
  }
  
  /// <summary>
  /// Linear search that returns the first entry with this ID. If none matches, it logs an error and
  /// returns null.
  /// </summary>
  public SpiderSkinInfo GetSkinByID(SpiderSkinID skinID)
  {
    for(int i = 0; i < spider_skins.Length; i++)
    {
      SpiderSkinInfo info = spider_skins[i];
      
      if(info.skin_id == skinID)
      {
        return info;
      }
    }
    
    Debug.LogError("Trying to retrieve skin: " + skinID +" - DOES NOT EXIST", gameObject);
    return null;
  }

  /// <summary>
  /// Same search as GetSkinByID, but it returns the position. When the ID is absent it returns -1,
  /// which isSkinIDUnlocked and UnlockSkinID treat as a missing skin.
  /// </summary>
  private int GetSkinIndex(SpiderSkinID skinID)
  {
    for(int i = 0; i < spider_skins.Length; i++)
    {
      SpiderSkinInfo info = spider_skins[i];
      
      if(info.skin_id == skinID)
      {
        return i;
      }
    }
    
    Debug.LogWarning("  Trying to get bad Skin Index:  " + skinID);
    
    return -1;
  }
  
  public void SetSkinID_Prev(int playerID, bool unlocked_skins_only)
  {
    SpiderSkinInfo cur_skin_data = GetSpiderSkinForPlayer(playerID);
    
    SpiderSkinID skinID = cur_skin_data.skin_id;
    int start_index = GetSkinIndex(skinID);  
    
    SpiderSkinInfo new_skin = null;
    
    // Steps backward, wrapping from index 0 to the last entry. With unlocked_skins_only set, a
    // locked skin is nulled and the loop steps again. Coming full circle to the current skin
    // accepts it, so the loop ends even when every other skin is locked. For example, with 4
    // skins, the current skin at index 1 and index 0 locked, the loop tries index 0 and then index
    // 3.
    while(new_skin == null)
    {
      int prev_index = start_index-1;
      if(prev_index < 0)
      {
        prev_index = spider_skins.Length-1;
      }
      
      new_skin = spider_skins[prev_index];
      
      if(new_skin.skin_id == skinID)
      {
        //Woo gone full circle... ALL LOCKED!?!
      }
      else
      {
        if(unlocked_skins_only && !new_skin.unlocked)
        {
          new_skin = null;
        }
      }
      
      start_index = prev_index;
    }
 
    SetSkinIDForPlayer(new_skin.skin_id, playerID);
  }
  
  public void SetSkinID_Next(int playerID, bool unlocked_skins_only)
  {
    SpiderSkinInfo cur_skin_data = GetSpiderSkinForPlayer(playerID);
    
    SpiderSkinID skinID = cur_skin_data.skin_id;
    int start_index = GetSkinIndex(skinID);  
    
    SpiderSkinInfo new_skin = null;
    
    while(new_skin == null)
    {
      // The modulo wraps forward, so with 4 skins index 3 goes to 0. The same skip and full-circle
      // rules as SetSkinID_Prev apply.
      int prev_index = (start_index+1) % spider_skins.Length;
      
      new_skin = spider_skins[prev_index];
      
      if(new_skin.skin_id == skinID)
      {
        //Woo gone full circle... ALL LOCKED!?!
      }
      else
      {
        if(unlocked_skins_only && !new_skin.unlocked)
        {
          new_skin = null;
        }
      }
      
      start_index = prev_index;
    }
 
    SetSkinIDForPlayer(new_skin.skin_id, playerID);
  }
  
  public bool isSkinIDUnlocked(SpiderSkinID skinID)
  {
    int skinIndex = GetSkinIndex(skinID);
    
    if(skinIndex == -1)
    {
      return false;
    }
    
    SpiderSkinInfo info = spider_skins[skinIndex];
    
    return info.unlocked;
  }
  
  public void UnlockSkinID(SpiderSkinID skinID)
  {
    int skinIndex = GetSkinIndex(skinID);
    
    if(skinIndex == -1)
    {
      return;
    }
    
    SpiderSkinInfo info = spider_skins[skinIndex];
    if(info != null)
    {
      // Unlocking saves at once, which writes every flag along with the last known skin.
      info.unlocked = true;
      Save();
    }
  }

  public void ResetSkinData()
  {
    // Before Load has run this does nothing, so GetSpiderSkinForPlayer can still see player 1 as
    // UNDEFINED.
    if (bLoaded == false)
    {
      return;
    }

    // Both slots are cleared and then refilled by the same rules Load uses before saving.
    SaveManager.Singleton.CurrentSession.SkinID_Player1 = SpiderSkinID.UNDEFINED;
    SaveManager.Singleton.CurrentSession.SkinID_Player2 = SpiderSkinID.UNDEFINED;

    foreach (SpiderSkinInfo info in spider_skins)
    {
      if (info.unlocked)
      {
        if (SaveManager.Singleton.CurrentSession.SkinID_Player1 == SpiderSkinID.UNDEFINED)
          SetSkinIDForPlayer(info.skin_id, 1);
        else if (SaveManager.Singleton.CurrentSession.SkinID_Player2 == SpiderSkinID.UNDEFINED)
          SetSkinIDForPlayer(info.skin_id, 2);
      }
    }

    if (SaveManager.Singleton.CurrentSession.SkinID_Player2 == SpiderSkinID.UNDEFINED)
    {
      int rnd_skin = Random.Range(1, 3);
      SpiderSkinInfo skin = spider_skins[rnd_skin];
      SetSkinIDForPlayer(skin.skin_id, 2);
    }

    Save();
  }

  public void LoadLastKnownSkin()
  {
    // Reads what Save stored. When the key is absent, 0 is cast to the enum.
    LastKnownSkin = (SpiderSkinID)PreviewLabs.PlayerPrefs.GetInt("LastKnownSkin", (int)0);
  }
}
