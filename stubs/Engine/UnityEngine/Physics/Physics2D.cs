// Stand-in for the Unity engine's Physics2D (outside code): the world settings, kept as set, and real geometric
// queries against the enabled Collider2D components of the active objects on the layers of the mask. Like Unity,
// queries hit triggers too, casts report their hits nearest first, and a cast that starts inside a shape (or, for a
// circle, touching one) hits it at once with the normal against the cast.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Answers line, circle-cast and overlap queries by testing each collider from
    /// PhysicsWorld.Colliders2D against its cached world shape, after a bounds check, with cast
    /// hits sorted nearest first. Unlike Unity, there is no queriesHitTriggers or
    /// queriesStartInColliders switch: triggers are always hit, and a cast that starts inside a
    /// shape (or, for a circle, touching one) always hits it at distance zero.
    /// </summary>
    public static class Physics2D
    {
        // Every layer but Ignore Raycast.
        public const int DefaultRaycastLayers = ~(1 << 2);

        public static Vector2 gravity { get; set; } = new Vector2(0f, -9.81f);

        public static float maxTranslationSpeed { get; set; } = 100f;

        public static RaycastHit2D Linecast(Vector2 start, Vector2 end, int layerMask = DefaultRaycastLayers)
        {
            List<RaycastHit2D> hits = LineHits(start, end, layerMask);
            return hits.Count > 0 ? hits[0] : new RaycastHit2D();
        }

        public static RaycastHit2D[] LinecastAll(Vector2 start, Vector2 end, int layerMask = DefaultRaycastLayers)
        {
            return LineHits(start, end, layerMask).ToArray();
        }

        public static RaycastHit2D CircleCast(Vector2 origin, float radius, Vector2 direction, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            List<RaycastHit2D> hits = CircleHits(origin, radius, direction, distance, layerMask);
            return hits.Count > 0 ? hits[0] : new RaycastHit2D();
        }

        public static RaycastHit2D[] CircleCastAll(Vector2 origin, float radius, Vector2 direction, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            return CircleHits(origin, radius, direction, distance, layerMask).ToArray();
        }

        public static Collider2D OverlapPoint(Vector2 point, int layerMask = DefaultRaycastLayers)
        {
            foreach (Collider2D c in PhysicsWorld.Colliders2D(layerMask))
            {
                Shape2D shape = c.WorldShape();
                if (shape.BoundsOverlap(point, point) && shape.Contains(point))
                {
                    return c;
                }
            }
            return null;
        }

        // The collider nearest to the point among those the circle overlaps.
        public static Collider2D OverlapCircle(Vector2 point, float radius, int layerMask = DefaultRaycastLayers)
        {
            Collider2D best = null;
            float bestDistance = float.PositiveInfinity;
            Vector2 r = new Vector2(radius, radius);
            foreach (Collider2D c in PhysicsWorld.Colliders2D(layerMask))
            {
                Shape2D shape = c.WorldShape();
                if (!shape.BoundsOverlap(point - r, point + r))
                {
                    continue;
                }
                float d = shape.DistanceTo(point);
                if (d <= radius && d < bestDistance)
                {
                    best = c;
                    bestDistance = d;
                }
            }
            return best;
        }

        static List<RaycastHit2D> LineHits(Vector2 start, Vector2 end, int layerMask)
        {
            var hits = new List<RaycastHit2D>();
            Vector2 delta = end - start;
            float length = delta.magnitude;
            Vector2 dir = length > 0f ? delta / length : Vector2.zero;
            Vector2 lo = new Vector2(Math.Min(start.x, end.x), Math.Min(start.y, end.y));
            Vector2 hi = new Vector2(Math.Max(start.x, end.x), Math.Max(start.y, end.y));
            foreach (Collider2D c in PhysicsWorld.Colliders2D(layerMask))
            {
                Shape2D shape = c.WorldShape();
                if (!shape.BoundsOverlap(lo, hi))
                {
                    continue;
                }
                var hit = new RaycastHit2D { m_Collider = c };
                if (shape.Contains(start))
                {
                    hit.m_Point = hit.m_Centroid = start;
                    hit.m_Normal = -dir;
                }
                else if (length > 0f && shape.RayCast(start, dir, length, out float t, out Vector2 normal))
                {
                    hit.m_Point = hit.m_Centroid = start + dir * t;
                    hit.m_Normal = normal;
                    hit.m_Distance = t;
                }
                else
                {
                    continue;
                }
                hits.Add(hit);
            }
            return hits.OrderBy(h => h.m_Distance).ToList();
        }

        static List<RaycastHit2D> CircleHits(Vector2 origin, float radius, Vector2 direction, float distance, int layerMask)
        {
            var hits = new List<RaycastHit2D>();
            Vector2 dir = direction.sqrMagnitude > 0f ? direction.normalized : Vector2.zero;
            float reach = dir == Vector2.zero ? 0f : Math.Max(distance, 0f);
            Vector2 far = origin + dir * (float.IsInfinity(reach) ? 1e9f : reach);
            Vector2 r = new Vector2(radius, radius);
            Vector2 lo = new Vector2(Math.Min(origin.x, far.x), Math.Min(origin.y, far.y)) - r;
            Vector2 hi = new Vector2(Math.Max(origin.x, far.x), Math.Max(origin.y, far.y)) + r;
            foreach (Collider2D c in PhysicsWorld.Colliders2D(layerMask))
            {
                Shape2D shape = c.WorldShape();
                if (!shape.BoundsOverlap(lo, hi))
                {
                    continue;
                }
                var hit = new RaycastHit2D { m_Collider = c };
                if (shape.OverlapsCircle(origin, radius))
                {
                    hit.m_Centroid = origin;
                    hit.m_Point = shape.Contains(origin) ? origin : shape.ClosestOnOutline(origin);
                    hit.m_Normal = -dir;
                }
                else if (reach > 0f && shape.CircleCast(origin, dir, radius, reach, out float t, out Vector2 point, out Vector2 normal))
                {
                    hit.m_Centroid = origin + dir * t;
                    hit.m_Point = point;
                    hit.m_Normal = normal;
                    hit.m_Distance = t;
                }
                else
                {
                    continue;
                }
                hits.Add(hit);
            }
            return hits.OrderBy(h => h.m_Distance).ToList();
        }
    }
}
