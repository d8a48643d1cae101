// Stand-in for 2D Toolkit's tk2dSpriteCollectionData (outside code): a named collection of sprite definitions;
// sprite ids are indices into spriteDefinitions.
using UnityEngine;

public class tk2dSpriteCollectionData : MonoBehaviour
{
    public string spriteCollectionName = "";
    public tk2dSpriteDefinition[] spriteDefinitions = new tk2dSpriteDefinition[0];

    public int GetSpriteIdByName(string name, int defaultValue)
    {
        for (int i = 0; i < spriteDefinitions.Length; i++)
        {
            if (spriteDefinitions[i] != null && spriteDefinitions[i].name == name)
            {
                return i;
            }
        }
        return defaultValue;
    }
}
