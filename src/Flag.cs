/// <summary>
/// Boolean statistic; SetData replaces the stored flag with the new value.
/// </summary>
internal class Flag : GameStatistic
{
    public Flag(string localizationID) : base(localizationID, StatDataType.Boolean)
    {
    }
    public override void SetData(bool flag)
    {
        m_BoolData = flag;
    }
}
