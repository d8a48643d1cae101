// Stand-in for 2D Toolkit's tk2dUIToggleButton (outside code): an on/off button; the game only finds the buttons of
// a toggle group and their objects, so it holds no state here.
public class tk2dUIToggleButton : tk2dUIBaseItemControl
{
}
