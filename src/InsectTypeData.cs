using System;

/// <summary>
/// One kind of insect in the InsectLibrary: its INSECT_* id and what eating one is worth.
/// </summary>
[Serializable]
public class InsectTypeData
{
    public string   name_string_id = string.Empty;
    public int      silk_value;
    public int      score_value;
}
