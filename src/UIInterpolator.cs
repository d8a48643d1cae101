using UnityEngine;

/// <summary>
/// Base of the UI tweens (UIAlphaOverTime): SpiderActivateTrigger switches all of those on an
/// object on or off together.
/// </summary>
public abstract class UIInterpolator : MonoBehaviour
{
}
