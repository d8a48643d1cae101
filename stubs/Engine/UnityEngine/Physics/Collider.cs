// Stand-in for the Unity engine's Collider (outside code): the base of the 3D colliders (box and sphere). It keeps
// the trigger flag; its shape, placed in the world by its Transform, gives the bounds, the raycasts
// and the 3D trigger messages.
namespace UnityEngine
{
    public abstract class Collider : Component
    {
        bool m_IsTrigger;

        protected Collider()
        {
            PhysicsWorld.Register(this);
        }

        public bool isTrigger
        {
            get { return m_IsTrigger; }
            set { m_IsTrigger = value; }
        }

        public Bounds bounds
        {
            get { return WorldShape().Bounds; }
        }

        // Like Unity, a ray that starts inside the collider does not hit it.
        public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = new RaycastHit();
            if (!IsLive || !WorldShape().Raycast(ray.origin, ray.direction, maxDistance, out float distance, out Vector3 normal))
            {
                return false;
            }
            hitInfo.m_Point = ray.origin + ray.direction * distance;
            hitInfo.m_Normal = normal;
            hitInfo.m_Distance = distance;
            return true;
        }

        internal bool IsLive
        {
            get { return !m_Destroyed && !ReferenceEquals(m_GameObject, null) && TransformSnapshot.ActiveInHierarchy(m_GameObject); }
        }

        internal abstract Shape3D WorldShape();
    }
}
