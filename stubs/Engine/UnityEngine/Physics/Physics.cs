// Stand-in for the Unity engine's Physics (outside code): 3D ray queries against the enabled box and sphere
// colliders of the active objects on the layers of the mask; triggers are hit too, and a ray that starts inside a
// collider does not hit it.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Physics
    {
        // Every layer but Ignore Raycast.
        public const int DefaultRaycastLayers = ~(1 << 2);

        // All the hits along the ray, nearest first.
        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            var hits = new List<RaycastHit>();
            foreach (Collider c in PhysicsWorld.Colliders3D(layerMask))
            {
                if (c.Raycast(ray, out RaycastHit hit, maxDistance))
                {
                    hits.Add(hit);
                }
            }
            return hits.OrderBy(h => h.m_Distance).ToArray();
        }
    }
}
