/*
 * Keeps an inspector-edited list of levels, each with a file name, a numeric ID and a secret flag,
 * and looks levels up by name or by ID. OnValidate strips newlines from file names so that name
 * lookups compare exactly. Awake fills a dummy entry with ID 999, which GetDataById returns so the
 * total-score leaderboard can resolve as if it were a level. That lookup gives the dummy's real
 * values only after Awake has run.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

[Serializable]
public class LevelListData
{
    public bool     isSecretLevel;
    public string   filename = string.Empty;
    /// <summary>
    /// -1 marks an ID that is not yet assigned, and AssignID only acts on entries that hold this
    /// value.
    /// </summary>
    public int      id = -1;
}

public class LevelList : MonoBehaviour
{
    public const int kTotalGameScoreLevelID = 999;
    public List<LevelListData> levelListData = new List<LevelListData>();

    // SPECIAL case - this is just used to determine the stats in the leaderboard and not
    // load a level... its a bit of a hack.
    private LevelListData TotalGameScoreDummyData = new LevelListData();

    void OnValidate()
    {
        foreach (var dat in levelListData)
        {
            if (dat.filename.Contains("\n"))
            {
                dat.filename = dat.filename.Replace("\n", string.Empty);
            }
        }
    }

    void Awake()
    {
        TotalGameScoreDummyData.id = kTotalGameScoreLevelID;
        TotalGameScoreDummyData.filename = "MENU_TOTAL_SCORE";
    }

    public LevelListData GetDataByFileName(string filename)
    {
        // The first match wins, so a duplicate file name hides any later entry with the same name.
        foreach (LevelListData data in levelListData)
        {
            if (data.filename == filename)
            {
                return data;
            }
        }
        Debug.LogWarning(string.Format("Could not find filename: {0} in level list...", filename));
        return null;
    }

    public LevelListData GetDataById(int id)
    {
        // This check comes before the list scan, so a list entry given ID 999 can never be
        // returned by ID.
        if (id == kTotalGameScoreLevelID)
        {
            return TotalGameScoreDummyData;
        }

        foreach (LevelListData data in levelListData)
        {
            if (data.id == id)
            {
                return data;
            }
        }
        Debug.LogWarning(string.Format("Could not find id: {0} in level list...", id));
        return null;
    }

    public void AssignID(int idx)
    {
        // Example: with IDs 0, 3 and -1, calling with idx 2 leaves maxID at 3, so that entry gets
        // 4. An idx outside the list throws.
        if (levelListData[idx].id == -1)
        {
            int maxID = -1;
            foreach (var dat in levelListData)
            {
                if (dat.id > maxID)
                {
                    maxID = dat.id;
                }
            }
            levelListData[idx].id = maxID + 1;
        }
    }
}
