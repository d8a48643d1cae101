// Stand-in for 2D Toolkit's tk2dUITextInput (outside code): a text field. Typing into it (the player's `type`
// command) sets Text, which the field's label, the tk2dTextMesh on its object, shows.
using UnityEngine;

[RequireComponent(typeof(tk2dTextMesh))]
public class tk2dUITextInput : MonoBehaviour
{
    public string Text
    {
        get { return GetComponent<tk2dTextMesh>().text; }
        set { GetComponent<tk2dTextMesh>().text = value; }
    }
}
