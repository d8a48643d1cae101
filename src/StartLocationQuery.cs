using UnityEngine;

/// <summary>
/// Starting the service only begins the lookup; readings arrive later, so nothing is read here.
/// </summary>
public class StartLocationQuery : MonoBehaviour
{

    // Use this for initialization
    void Start()
    {

        // Request a Location Query...
        Input.location.Start();

    }

}
