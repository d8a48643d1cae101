/*
 * Integer statistic where each SetData adds its argument to the running count.
 */
using UnityEngine;

internal class IntCounter : GameStatistic
{
    public IntCounter(string localizationID) : base(localizationID, StatDataType.Integer)
    {
    }
    public override void SetData(int value_to_add)
    {        
        m_IntData += value_to_add;
    }
}
