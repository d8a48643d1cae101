using UnityEngine;

/// <summary>
/// Activates the ToActivate objects when the watched insect is eaten.
/// </summary>
public class ActivateOnInsectEaten : MonoBehaviour
{
    public Insect insect;
    public GameObject[] ToActivate;

    void Start()
    {
        insect.RegisterForEatenNotification(this);
    }

    public void NotifyInsectEaten()
    {
        foreach (GameObject go in ToActivate)
        {
            go.SetActive(true);
        }
    }
}
