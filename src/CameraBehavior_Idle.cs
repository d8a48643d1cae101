/*
 * Keeps the camera still while starting authored animations, cinematic spider movements and
 * objects on enable. It blocks spider movement unless blocks_player_movement is cleared.
 */
using UnityEngine;

[AddComponentMenu("Camera/Camera Behavior - Idle")]
public class CameraBehavior_Idle : CameraBehavior
{
    public Animation[] animationsOnEnable;
    public CinematicSpiderMovement[] spiderCinematicOnEnable;
    public GameObject[] gameObjectsOnEnable;

    public bool blocks_player_movement = true;

    public override void OnEnable()
    {
        base.OnEnable();
        foreach(Animation animation in animationsOnEnable)
        {
            // Null entries in each array are skipped.
            if( animation )
            {
                animation.Play();   
            }
        }
        foreach(CinematicSpiderMovement cinematic in spiderCinematicOnEnable)
        {
            if( cinematic )
            {
                cinematic.enabled = true;
            
            }
        }
        foreach(GameObject go in gameObjectsOnEnable)
        {
            if( go )
            {
                go.SetActive( true );
            }
        }
    }

    private void LateUpdate()
    {
    }

    public override bool IsFinished()
    {
        // Ends on the timer alone, without checking bIsTimerSet.
        return HasTimerExpired();
    }
    
    public override bool DoesCameraBlockSpiderMovement()
    {
        return blocks_player_movement;
    }
}
