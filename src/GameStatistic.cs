/// <summary>
/// Holds one named statistic as an int, float or bool, chosen by its StatDataType, and stores it
/// through PreviewLabs.PlayerPrefs under STAT_PREFIX plus the localization ID. All three backing
/// fields exist, but each typed getter returns only the field that matches the data type and throws
/// NotSupportedException otherwise. IntData serves both Integer and IntMax. The SetData overloads
/// throw here, so a derived type must override the ones for the types it accepts and write the
/// protected fields. Load, Save and GetData switch on the same type to pick the matching field.
/// </summary>
public abstract class GameStatistic
{
    #region CONSTANTS

    /// <summary>
    /// Prepended to the localization ID to form the storage key, so an ID "KILLS" is stored as
    /// "STAT_KILLS".
    /// </summary>
    public const string STAT_PREFIX = "STAT_";

    #endregion

    //////////////////////////////////////////////////////////////////////////////////

    #region INSTANCE VARIABLES

    private StatDataType m_DataType;
    /// <summary>
    /// Also forms part of the storage key, so two statistics with the same ID read and write one
    /// stored value.
    /// </summary>
    private string m_LocalizationID;

    /// <summary>
    /// Backing value for both Integer and IntMax. It is protected so that SetData overrides in
    /// derived types can update it.
    /// </summary>
    protected int m_IntData;
    protected float m_FloatData;
    protected bool m_BoolData;

    #endregion

    //////////////////////////////////////////////////////////////////////////////////

    #region INITIALIZATION

    protected GameStatistic(string localizationID, StatDataType dataType)
    {
        m_DataType = dataType;
        m_LocalizationID = localizationID;
        m_IntData = 0;
        m_FloatData = 0.0f;
        m_BoolData = false;
    }

    #endregion

    //////////////////////////////////////////////////////////////////////////////////

    #region PROPERTIES

    public StatDataType GetDataType()
    {
        return m_DataType;
    }

    public int IntData
    {
        get
        {
            // IntMax shares the int storage, so both types pass this check.
            if (m_DataType != StatDataType.Integer && m_DataType != StatDataType.IntMax)
            {
                throw new System.NotSupportedException();
            }

            return m_IntData;
        }
    }

    public float FloatData
    {
        get
        {
            if (m_DataType != StatDataType.Float)
            {
                throw new System.NotSupportedException();
            }

            return m_FloatData;
        }
    }

    public bool BoolData
    {
        get
        {
            if (m_DataType != StatDataType.Boolean)
            {
                throw new System.NotSupportedException();
            }

            return m_BoolData;
        }
    }

    /// <summary>
    /// Resets all three fields whatever the type, and does not touch storage. A later Save writes
    /// zero or false over the stored value.
    /// </summary>
    public void Clear()
    {
        m_IntData = 0;
        m_FloatData = 0.0f;
        m_BoolData = false;
    }

    /// <summary>
    /// Int, IntMax
    /// </summary>
    public virtual void SetData(int value_to_add)
    {
        // The base version rejects every call, so callers must only use the overload a derived
        // type overrides for its data type.
        throw new System.NotSupportedException();
    }

    /// <summary>
    /// Float
    /// </summary>
    public virtual void SetData(float value_to_add)
    {
        throw new System.NotSupportedException();
    }

    /// <summary>
    /// Boolean
    /// </summary>
    public virtual void SetData(bool value_to_add)
    {
        throw new System.NotSupportedException();
    }

    #endregion

    //////////////////////////////////////////////////////////////////////////////////

    #region FILE IO

    public void Load()
    {
        switch (m_DataType)
        {
            case StatDataType.Integer:
                // A missing key yields 0. Load never fails for a statistic that was never saved.
                m_IntData = PreviewLabs.PlayerPrefs.GetInt(STAT_PREFIX + m_LocalizationID, 0);
                break;
            case StatDataType.IntMax:
                m_IntData = PreviewLabs.PlayerPrefs.GetInt(STAT_PREFIX + m_LocalizationID, 0);
                break;
            case StatDataType.Float:
                m_FloatData = PreviewLabs.PlayerPrefs.GetFloat(STAT_PREFIX + m_LocalizationID, 0.0f);
                break;
            case StatDataType.Boolean:
                m_BoolData = PreviewLabs.PlayerPrefs.GetBool(STAT_PREFIX + m_LocalizationID, false);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Writes only the field that matches the data type; a type not listed in the switch writes
    /// nothing.
    /// </summary>
    public void Save()
    {
        switch (m_DataType)
        {
            case StatDataType.Integer:
                PreviewLabs.PlayerPrefs.SetInt(STAT_PREFIX + m_LocalizationID, m_IntData);
                break;
            case StatDataType.IntMax:
                PreviewLabs.PlayerPrefs.SetInt(STAT_PREFIX + m_LocalizationID, m_IntData);
                break;
            case StatDataType.Float:
                PreviewLabs.PlayerPrefs.SetFloat(STAT_PREFIX + m_LocalizationID, m_FloatData);
                break;
            case StatDataType.Boolean:
                PreviewLabs.PlayerPrefs.SetBool(STAT_PREFIX + m_LocalizationID, m_BoolData);
                break;
            default:
                break;
        }
    }

    public object GetData()
    {
        switch (m_DataType)
        {
            case StatDataType.Integer:
                return m_IntData;
            case StatDataType.IntMax:
                return m_IntData;
            case StatDataType.Float:
                return m_FloatData;
            case StatDataType.Boolean:
                return m_BoolData;
            default:
                // An unlisted type returns a boxed int 0, so callers that unbox by type must
                // expect an int here.
                return 0;
        }
    }

    #endregion
}
