// Stand-in for the caps setting of the game's own copy of 2D Toolkit (outside code): how a tk2dTextMesh
// capitalises its text when drawn: as written, or in capitals.
public enum CapsStyle
{
    None,
    AllUpperCase
}
