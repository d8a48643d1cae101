// Stand-in for the caps setting of the game's own copy of 2D Toolkit (outside code): how a tk2dTextMesh
// capitalises its text. The game names the upper-case setting three ways (AllUpperCase, AllCaptials, ALL_CAPS);
// the stand-in keeps the setting as data.
public enum CapsStyle
{
    None,
    AllUpperCase,
    AllCaptials,
    ALL_CAPS
}
