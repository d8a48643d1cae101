using UnityEngine;

/// <summary>
/// Put on a graph edge: a spider crushed against this edge goes to this teleporter instead of the
/// one its dynamic path names.
/// </summary>
public class OverrideTeleporterOnCrushTrigger : MonoBehaviour
{
	public TeleportSpiderTrigger m_TeleportSpiderWhenNotDeadOverride;
}
