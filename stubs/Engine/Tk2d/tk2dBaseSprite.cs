// Stand-in for 2D Toolkit's tk2dBaseSprite (outside code): the sprite's collection, sprite id, colour and scale,
// kept as data; no mesh is built.
using UnityEngine;

[RequireComponent(typeof(MeshRenderer), typeof(MeshFilter))]
public class tk2dBaseSprite : MonoBehaviour
{
    tk2dSpriteCollectionData m_Collection;
    int m_SpriteId;
    Color m_Color = Color.white;
    Vector3 m_Scale = Vector3.one;

    public tk2dSpriteCollectionData Collection
    {
        get { return m_Collection; }
        set { m_Collection = value; }
    }

    public int spriteId
    {
        get { return m_SpriteId; }
        set { m_SpriteId = value; }
    }

    public Color color
    {
        get { return m_Color; }
        set { m_Color = value; }
    }

    public Vector3 scale
    {
        get { return m_Scale; }
        set { m_Scale = value; }
    }

    // The definition of the shown sprite, or null when the id is not in the collection.
    public tk2dSpriteDefinition CurrentSprite
    {
        get
        {
            if (m_Collection == null || m_SpriteId < 0 || m_SpriteId >= m_Collection.spriteDefinitions.Length)
            {
                return null;
            }
            return m_Collection.spriteDefinitions[m_SpriteId];
        }
    }

    public void SetSprite(int newSpriteId)
    {
        m_SpriteId = newSpriteId;
    }
}
