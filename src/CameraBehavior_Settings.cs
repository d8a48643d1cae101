/*
 * Fixed camera behavior that, after base setup, aims target_position at the center of the UI
 * contents' bounds.
 */
using UnityEngine;

public class CameraBehavior_Settings : CameraBehavior_Fixed
{
	// Declarations
	public SetBackgroundUIItemsToMatchContents UIContentsManager;

	
	public CameraBehavior_Settings()
	{
	}
	
	public override void OnEnable()
	{
		base.OnEnable();
		Bounds b = this.UIContentsManager.GetBounds();
		this.target_position = b.center;
	}
}
