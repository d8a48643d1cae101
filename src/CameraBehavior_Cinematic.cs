using UnityEngine;

/// <summary>
/// Holds the shot until its timer runs out; the timer and letterbox handling come from CameraBehavior.
/// </summary>
[AddComponentMenu("Camera/Camera Behavior - Cinematic")]
public class CameraBehavior_Cinematic : CameraBehavior
{
    protected override void Start()
    {
        base.Start();
    }

    public override void OnEnable()
    {
        base.OnEnable();
    }
    
    public override void Update()
    {
        base.Update();
    }

    /// <summary>
    /// Ends when a timer was set at enable and has run out.
    /// </summary>
    public override bool IsFinished()
    {
        return bIsTimerSet && HasTimerExpired();
    }
}
