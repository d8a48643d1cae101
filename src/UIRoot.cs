using UnityEngine;

/// <summary>
/// The root of a dialog: lets the dialog stack switch the dialog's buttons off while another dialog
/// is on top of it, and back on.
/// </summary>
public class UIRoot : MonoBehaviour
{
    public void DisableUIElements()
    {
        SetUIElementsEnabled(false);
    }

    public void EnableUIElements()
    {
        SetUIElementsEnabled(true);
    }

    private void SetUIElementsEnabled(bool bEnabled)
    {
        foreach (tk2dUIItem item in GetComponentsInChildren<tk2dUIItem>(true))
        {
            item.enabled = bEnabled;
        }
    }
}
