// Stand-in for 2D Toolkit's tk2dUIBaseItemControl (outside code): the base of controls driven by a tk2dUIItem
// (uiItem, the one on the same object unless set).
using UnityEngine;

public class tk2dUIBaseItemControl : MonoBehaviour
{
    public tk2dUIItem uiItem;

    public virtual void OnEnable()
    {
        if (uiItem == null)
        {
            uiItem = GetComponent<tk2dUIItem>();
        }
    }
}
