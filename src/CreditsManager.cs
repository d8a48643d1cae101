using UnityEngine;

/// <summary>
/// Rolls the credits: scrolls them up for credits_time seconds of UI time, or until dismissed, then
/// removes them and tells the main menu they have finished.
/// </summary>
public class CreditsManager : MonoBehaviour
{
    public float scroll_speed = 1.0f;
    public float credits_time = 60.0f;

    private float m_Timer;

    void Update()
    {
        m_Timer += tk2dUITime.deltaTime;
        transform.localPosition += Vector3.up * (scroll_speed * tk2dUITime.deltaTime);

        if (m_Timer >= credits_time)
        {
            EndCredits();
        }
    }

    public void EndCredits()
    {
        // Ends only once, whether the time ran out or the credits were dismissed.
        if (!enabled)
        {
            return;
        }
        enabled = false;

        Destroy(gameObject);
        MainMenuManager.Singleton.NotifyCreditsFinished();
    }
}
