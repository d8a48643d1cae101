using UnityEngine;

/// <summary>
/// Receives the data of the menu button that shows this object, and passes its message on to the
/// object's scripts each time the object is shown.
/// </summary>
public class GameAction : MonoBehaviour
{
    private GameActionData m_ActionData;

    public void SetActionData(GameActionData data)
    {
        m_ActionData = data;
    }

    void OnEnable()
    {
        if (m_ActionData != null && m_ActionData.message.Length > 0)
        {
            SendMessage(m_ActionData.message, m_ActionData.parameter, SendMessageOptions.DontRequireReceiver);
        }
    }
}
