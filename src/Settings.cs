using UnityEngine;

/// <summary>
/// Player options read by input, rendering and the leaderboard. Int options are switches: 0 off,
/// anything else on. Float options run from 0 to 1.
/// </summary>
public class Settings : MonoBehaviour
{
    public int SubmitScores = 1;
    public int TouchTapToJump = 1;
    public int SoftBodyEnabled = 1;
    public int GamepadAimConstantRotation = 0;

    public float DeadZoneValue = 0.5f;
    public float AimSensitivity = 0.5f;

    private static Settings s_pSingleton = null;
    public static Settings Singleton { get { return s_pSingleton; } }

    void Awake()
    {
        s_pSingleton = this;
    }

    /// <summary>
    /// AimSensitivity as the rate per second at which gamepad aiming eases towards the stick.
    /// </summary>
    public float AimSensitivity_Adjusted
    {
        get { return TSMath.LinearNormalize(AimSensitivity, 0.0f, 1.0f, 0.04f, 0.4f); }
    }

    public bool AreLocationServicesEnabled()
    {
        return Input.location.isEnabledByUser;
    }
}
