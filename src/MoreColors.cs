/*
 * Holds fixed, fully opaque RGBA colours in static readonly fields, built once when the class is
 * first used.
 */
using UnityEngine;

/// <summary>
/// Named colours for gizmos.
/// </summary>
public static class MoreColors
{
    public static readonly Color Puke = new Color(0.6f, 0.6f, 0.1f, 1f);
    /// <summary>
    /// Yellow has the same components as UnityEngine's Color.yellow, and Orange mixes full red with
    /// half green.
    /// </summary>
    public static readonly Color Yellow = new Color(1f, 0.92f, 0.016f, 1f);
    public static readonly Color Orange = new Color(1f, 0.5f, 0f, 1f);
    public static readonly Color PinkyPurple = new Color(0.85f, 0.4f, 0.85f, 1f);
    public static readonly Color PlumPurple = new Color(0.55f, 0.25f, 0.55f, 1f);
    public static readonly Color Stone = new Color(0.55f, 0.55f, 0.5f, 1f);
    public static readonly Color AquaGreen = new Color(0.2f, 0.9f, 0.7f, 1f);
    public static readonly Color Banana = new Color(1f, 0.9f, 0.45f, 1f);
    public static readonly Color TomatoRed = new Color(1f, 0.39f, 0.28f, 1f);
    public static readonly Color Lemon = new Color(1f, 0.97f, 0.3f, 1f);
}
