// Stand-in for 2D Toolkit's tk2dSpriteDefinition (outside code): one sprite of a collection, by name (no art).
using System;

[Serializable]
public class tk2dSpriteDefinition
{
    public string name = "";
}
