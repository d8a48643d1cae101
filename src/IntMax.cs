/*
 * Integer statistic keeping the highest value passed to SetData; 7 then 4 leaves 7.
 */
using UnityEngine;

internal class IntMax : GameStatistic
{
    public IntMax(string localizationID) : base(localizationID, StatDataType.IntMax)
    {
    }
    public override void SetData(int current_value)
    {
        m_IntData = Mathf.Max(IntData, current_value);
    }
}
