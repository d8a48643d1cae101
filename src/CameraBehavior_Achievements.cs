/*
 * Reuses the fixed-camera behavior unchanged and adds no members of its own.
 */
using UnityEngine;

public class CameraBehavior_Achievements : CameraBehavior_Fixed
{
}
