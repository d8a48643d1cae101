/*
 * Tells a Spider when it enters or leaves this trigger volume, through matching enter and exit
 * notify calls. The 3D handlers look for the Spider on the collider's parent, while the 2D
 * handlers look on the collider's own GameObject. Colliders without a parent or without a Spider
 * component are ignored.
 */
using UnityEngine;

//! SimplifyMovementVolume
// Should be added as component to Colliders in game world.
// Spider will "snap" to go around corners if, while walking, he enters any SimplifyMovementVolume
[AddComponentMenu("TaldeTec/Environment/SimplifyMovementVolume")]
public class SimplifyMovementVolume : MonoBehaviour
{
	void Start ()
	{
	}
	
	void OnTriggerEnter( Collider other )
	{
		if ( other.transform.parent == null )
		{
			return;
		}

		// Looks up the component by its type name as a string and casts the result.
		Spider si = ( Spider )other.transform.parent.GetComponent( "Spider" );
        if (si)
        {
            si.NotifyEnterSimplifyMovementVolume(this);
        }
	}
	
	
	void OnTriggerExit( Collider other )
	{
		if ( other.transform.parent == null )
		{
			return;
		}

		Spider si = ( Spider )other.transform.parent.GetComponent( "Spider" );
        if (si)
        {
            si.NotifyExitSimplifyMovementVolume(this);
        }
	}

    /// <summary>
    /// Here the Spider component must sit on the same GameObject as the 2D collider.
    /// </summary>
    void OnTriggerEnter2D (Collider2D other)
    {
        if (other.gameObject == null)
        {
            return;
        }

        Spider si = other.gameObject.GetComponent<Spider> ();
        if (si) {
            si.NotifyEnterSimplifyMovementVolume (this);
        }
    }

    void OnTriggerExit2D (Collider2D other)
    {
        if (other.gameObject == null)
        {
            return;
        }

        Spider si = other.gameObject.GetComponent<Spider> ();
        if (si) {
            si.NotifyExitSimplifyMovementVolume (this);
        }
    }
}
