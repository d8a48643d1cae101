/// <summary>
/// Fixed camera view used for the skin selector.
/// </summary>
public class CameraBehavior_SkinSelector : CameraBehavior_Fixed
{
	// Declarations
	public CameraBehavior_SkinSelector() { }
}
