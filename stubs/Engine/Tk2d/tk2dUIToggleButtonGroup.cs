// Stand-in for 2D Toolkit's tk2dUIToggleButtonGroup (outside code): a set of toggle buttons (an inspector value),
// which the game reads through ToggleBtns.
using UnityEngine;

public class tk2dUIToggleButtonGroup : MonoBehaviour
{
    [SerializeField] tk2dUIToggleButton[] m_ToggleBtns = new tk2dUIToggleButton[0];

    public tk2dUIToggleButton[] ToggleBtns
    {
        get { return m_ToggleBtns; }
    }
}
