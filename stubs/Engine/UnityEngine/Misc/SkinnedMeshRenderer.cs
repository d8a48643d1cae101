// Stand-in for the Unity engine's SkinnedMeshRenderer (outside code): keeps its mesh, root bone and bones; the
// mesh is not skinned (nothing is drawn). Its bounds are the world box of the unskinned mesh.
namespace UnityEngine
{
    public class SkinnedMeshRenderer : Renderer
    {
        Transform[] m_Bones = new Transform[0];

        public Mesh sharedMesh { get; set; }

        public Transform rootBone { get; set; }

        public Transform[] bones
        {
            get { return (Transform[])m_Bones.Clone(); }
            set { m_Bones = value == null ? new Transform[0] : (Transform[])value.Clone(); }
        }

        public override Bounds bounds
        {
            get { return sharedMesh != null ? LocalToWorldBounds(sharedMesh.bounds) : base.bounds; }
        }
    }
}
