using UnityEngine;

/// <summary>
/// Level area, given by the Collider2D components on its object, that freezes the insects which
/// start inside it. They stay frozen while this component is enabled; disabling it releases them.
/// </summary>
public class InsectStasisVolume : MonoBehaviour
{
}
