using UnityEngine;

/// <summary>
/// Draws an enum field in the inspector as a mask of the flags of propType.
/// </summary>
public class BitMaskAttribute : PropertyAttribute
{
    public System.Type propType;

    public BitMaskAttribute(System.Type aType)
    {
        propType = aType;
    }
}
