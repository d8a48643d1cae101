// Stand-in for 2D Toolkit's tk2dUIToggleButtonGroup (outside code): a set of toggle buttons of which exactly one
// is on (SelectedIndex); turning a button on selects it. A change raises OnChange.
using System;
using UnityEngine;

public class tk2dUIToggleButtonGroup : MonoBehaviour
{
    public tk2dUIToggleButton[] toggleBtns = new tk2dUIToggleButton[0];

    [field: NonSerialized] public event Action<tk2dUIToggleButtonGroup> OnChange;

    int m_SelectedIndex;
    [NonSerialized] bool m_Selecting;

    public tk2dUIToggleButton[] ToggleBtns
    {
        get { return toggleBtns; }
    }

    public int SelectedIndex
    {
        get { return m_SelectedIndex; }
        set
        {
            bool changed = m_SelectedIndex != value;
            m_SelectedIndex = value;
            m_Selecting = true;
            for (int i = 0; i < toggleBtns.Length; i++)
            {
                if (toggleBtns[i] != null)
                {
                    toggleBtns[i].IsOn = i == value;
                }
            }
            m_Selecting = false;
            if (changed)
            {
                OnChange?.Invoke(this);
            }
        }
    }

    public tk2dUIToggleButton SelectedToggleButton
    {
        get { return m_SelectedIndex >= 0 && m_SelectedIndex < toggleBtns.Length ? toggleBtns[m_SelectedIndex] : null; }
    }

    void OnEnable()
    {
        foreach (tk2dUIToggleButton button in toggleBtns)
        {
            if (button != null)
            {
                button.isInToggleGroup = true;
                button.OnToggle += ButtonToggled;
            }
        }
        SelectedIndex = m_SelectedIndex;
    }

    void OnDisable()
    {
        foreach (tk2dUIToggleButton button in toggleBtns)
        {
            if (button != null)
            {
                button.OnToggle -= ButtonToggled;
            }
        }
    }

    void ButtonToggled(tk2dUIToggleButton button)
    {
        if (!m_Selecting && button.IsOn)
        {
            SelectedIndex = Array.IndexOf(toggleBtns, button);
        }
    }
}
