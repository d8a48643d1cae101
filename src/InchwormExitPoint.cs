using UnityEngine;

/// <summary>
/// Level spot where burrowing inchworms leave: within Radius of it a worm burrows along Direction.
/// </summary>
public class InchwormExitPoint : MonoBehaviour
{
    public float Radius = 50f;
    public Vector2 Direction = Vector2.right;
}
