using UnityEngine;

/// <summary>
/// Adds nothing to the base; the timer and letterbox handling come from CameraBehavior.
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
}
