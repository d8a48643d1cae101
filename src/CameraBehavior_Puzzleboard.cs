/// <summary>
/// Fixed camera behavior with nothing added to CameraBehavior_Fixed.
/// </summary>
public class CameraBehavior_Puzzleboard : CameraBehavior_Fixed
{
	// Declarations

	
	public CameraBehavior_Puzzleboard()
	{
	}
}
