// Stand-in for 2D Toolkit's tk2dSprite (outside code). Without art a sprite is a unit quad centred on its object,
// sized by scale. meshColors (public here, as the game's copy of tk2d has it) holds one colour per vertex of the
// object's mesh.
using UnityEngine;

public class tk2dSprite : tk2dBaseSprite
{
    public Color32[] meshColors = { Color.white, Color.white, Color.white, Color.white };

    void Awake()
    {
        MeshFilter filter = GetComponent<MeshFilter>();
        Mesh mesh = filter != null ? filter.sharedMesh : null;
        if (mesh != null && mesh.vertexCount > 0 && (meshColors == null || meshColors.Length != mesh.vertexCount))
        {
            meshColors = new Color32[mesh.vertexCount];
            for (int i = 0; i < meshColors.Length; i++)
            {
                meshColors[i] = Color.white;
            }
        }
    }

    // Moves the sprite's local bounds by dMin (lower corner) and dMax (upper corner): the quad grows by their
    // difference and its centre moves to their middle.
    public void ReshapeBounds(Vector3 dMin, Vector3 dMax)
    {
        Vector3 s = scale;
        float signX = s.x < 0f ? -1f : 1f;
        float signY = s.y < 0f ? -1f : 1f;
        scale = new Vector3(s.x + signX * (dMax.x - dMin.x), s.y + signY * (dMax.y - dMin.y), s.z);
        transform.position = transform.TransformPoint((dMin + dMax) * 0.5f);
    }
}
