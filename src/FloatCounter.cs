/*
 * Float statistic where each SetData call adds its argument to the running total.
 */
using UnityEngine;

internal class FloatCounter : GameStatistic
{
    public FloatCounter(string localizationID) : base(localizationID, StatDataType.Float)
    {
    }
    public override void SetData(float value_to_add)
    {
        m_FloatData += value_to_add;
    }
}
