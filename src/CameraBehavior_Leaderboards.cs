/// <summary>
/// Fixed camera behavior with nothing added to CameraBehavior_Fixed.
/// </summary>
public class CameraBehavior_Leaderboards : CameraBehavior_Fixed
{
	// Declarations
	
	public CameraBehavior_Leaderboards()
	{
	}
}
