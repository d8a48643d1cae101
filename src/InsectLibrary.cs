using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Every kind of insect in the game, looked up by its INSECT_* id, and the one currently picked on
/// the insect browser whose numbers fill the {I_EATCOUNT}, {I_SILK} and {I_SCORE} text tags.
/// </summary>
public class InsectLibrary : MonoBehaviour
{
    public List<InsectTypeData> insect_types = new List<InsectTypeData>();

    /// <summary>
    /// Set by the insect browser when an insect is picked; empty while none is.
    /// </summary>
    public string current_insect_id = string.Empty;

    private static InsectLibrary s_pSingleton = null;
    public static InsectLibrary Singleton { get { return s_pSingleton; } }

    void Awake()
    {
        s_pSingleton = this;
    }

    public IEnumerable<InsectTypeData> InsectTypes
    {
        get { return insect_types; }
    }

    public InsectTypeData GetInsectTypeByID(string id)
    {
        foreach (InsectTypeData type in insect_types)
        {
            if (type.name_string_id == id)
            {
                return type;
            }
        }
        Debug.LogWarning(string.Format("Could not find insect type: {0} in insect library...", id));
        return null;
    }

    public string GetCurrentInsectEatCount()
    {
        InsectTypeData type = GetCurrentInsectType();
        return type != null ? Metrics.GetNumInsectsEatenByType(type).ToString() : string.Empty;
    }

    public string GetCurrentInsectSilkValue()
    {
        InsectTypeData type = GetCurrentInsectType();
        return type != null ? type.silk_value.ToString() : string.Empty;
    }

    public string GetCurrentInsectScoreValue()
    {
        InsectTypeData type = GetCurrentInsectType();
        return type != null ? type.score_value.ToString() : string.Empty;
    }

    private InsectTypeData GetCurrentInsectType()
    {
        if (current_insect_id.Length == 0)
        {
            return null;
        }
        return GetInsectTypeByID(current_insect_id);
    }
}
