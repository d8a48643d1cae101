/// <summary>
/// Break-out progress of an insect held in a web (InsectBehavior_Trapped).
/// </summary>
public enum TrappedState
{
    JustTrapped,
    PlayingBreakOutAnim,
    ReadyToBreakOut
}
