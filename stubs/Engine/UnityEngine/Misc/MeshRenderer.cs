// Stand-in for the Unity engine's MeshRenderer (outside code): shows the mesh of the MeshFilter beside it; nothing
// is drawn, but its bounds are the world box of that mesh.
namespace UnityEngine
{
    public class MeshRenderer : Renderer
    {
        public override Bounds bounds
        {
            get
            {
                MeshFilter filter = GetComponent<MeshFilter>();
                Mesh mesh = filter != null ? filter.sharedMesh : null;
                return mesh != null ? LocalToWorldBounds(mesh.bounds) : base.bounds;
            }
        }
    }
}
