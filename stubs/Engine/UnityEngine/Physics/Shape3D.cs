// Part of the stand-in for the Unity engine's 3D physics (outside code): a 3D collider's shape in world space (an
// oriented box or a sphere), with the ray and overlap tests of Physics.RaycastAll, Collider.Raycast and the 3D
// trigger messages.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Describes a 3D collider's world shape as either a sphere or a box, the box given by a
    /// center, three unit axes and a half size along each. Bounds wraps either shape in an
    /// axis-aligned box, which Overlap checks before the exact test: centre distance for two
    /// spheres, the box's closest point for a sphere and a box, and a separating axis test for two
    /// boxes. Raycast clips the ray against each of the box's axis slabs in turn and keeps the axis
    /// of the latest entry for the normal.
    /// </summary>
    internal sealed class Shape3D
    {
        public readonly bool isSphere;
        public readonly Vector3 center;
        public readonly float radius;
        // Box: unit axes and the half size along each.
        public readonly Vector3[] axes;
        public readonly float[] half;

        Shape3D(bool isSphere, Vector3 center, float radius, Vector3[] axes, float[] half)
        {
            this.isSphere = isSphere;
            this.center = center;
            this.radius = radius;
            this.axes = axes;
            this.half = half;
        }

        public static Shape3D Sphere(Vector3 center, float radius)
        {
            return new Shape3D(true, center, radius, null, null);
        }

        // A box from its center and its three half-edge vectors.
        public static Shape3D Box(Vector3 center, Vector3 hx, Vector3 hy, Vector3 hz)
        {
            var axes = new[] { Axis(hx, Vector3.right), Axis(hy, Vector3.up), Axis(hz, Vector3.forward) };
            var half = new[] { hx.magnitude, hy.magnitude, hz.magnitude };
            return new Shape3D(false, center, 0f, axes, half);
        }

        static Vector3 Axis(Vector3 v, Vector3 fallback)
        {
            return v.sqrMagnitude > 0f ? v.normalized : fallback;
        }

        public Bounds Bounds
        {
            get
            {
                Vector3 e;
                if (isSphere)
                {
                    e = new Vector3(radius, radius, radius);
                }
                else
                {
                    e = Vector3.zero;
                    for (int i = 0; i < 3; i++)
                    {
                        Vector3 a = axes[i] * half[i];
                        e += new Vector3(Math.Abs(a.x), Math.Abs(a.y), Math.Abs(a.z));
                    }
                }
                return new Bounds(center, e * 2f);
            }
        }

        Vector3 ClosestPoint(Vector3 p)
        {
            if (isSphere)
            {
                Vector3 d = p - center;
                return d.magnitude <= radius ? p : center + d.normalized * radius;
            }
            Vector3 q = center;
            Vector3 rel = p - center;
            for (int i = 0; i < 3; i++)
            {
                q += axes[i] * Mathf.Clamp(Vector3.Dot(rel, axes[i]), -half[i], half[i]);
            }
            return q;
        }

        // Entry of the ray o + dir * t (dir of unit length) into the shape, 0 <= t <= maxDistance. A ray starting
        // inside does not hit.
        public bool Raycast(Vector3 o, Vector3 dir, float maxDistance, out float distance, out Vector3 normal)
        {
            distance = 0f;
            normal = Vector3.zero;
            if (isSphere)
            {
                Vector3 m = o - center;
                float b = Vector3.Dot(m, dir);
                float c = m.sqrMagnitude - radius * radius;
                float disc = b * b - c;
                if (c <= 0f || disc < 0f)
                {
                    return false;
                }
                float t = -b - (float)Math.Sqrt(disc);
                if (t < 0f || t > maxDistance)
                {
                    return false;
                }
                distance = t;
                normal = (o + dir * t - center).normalized;
                return true;
            }
            float tMin = float.NegativeInfinity, tMax = float.PositiveInfinity;
            int entryAxis = -1;
            float entrySign = 0f;
            bool inside = true;
            Vector3 rel = o - center;
            for (int i = 0; i < 3; i++)
            {
                float po = Vector3.Dot(rel, axes[i]);
                float pd = Vector3.Dot(dir, axes[i]);
                if (Math.Abs(po) > half[i])
                {
                    inside = false;
                }
                if (Math.Abs(pd) < 1e-9f)
                {
                    if (Math.Abs(po) > half[i])
                    {
                        return false;
                    }
                    continue;
                }
                float t1 = (-half[i] - po) / pd, t2 = (half[i] - po) / pd;
                if (t1 > t2)
                {
                    float tmp = t1;
                    t1 = t2;
                    t2 = tmp;
                }
                if (t1 > tMin)
                {
                    tMin = t1;
                    entryAxis = i;
                    entrySign = pd > 0f ? -1f : 1f;
                }
                tMax = Math.Min(tMax, t2);
            }
            if (inside || entryAxis < 0 || tMin > tMax || tMin < 0f || tMin > maxDistance)
            {
                return false;
            }
            distance = tMin;
            normal = axes[entryAxis] * entrySign;
            return true;
        }

        public static bool Overlap(Shape3D a, Shape3D b)
        {
            if (!a.Bounds.Intersects(b.Bounds))
            {
                return false;
            }
            if (a.isSphere && b.isSphere)
            {
                float r = a.radius + b.radius;
                return (a.center - b.center).sqrMagnitude <= r * r;
            }
            if (a.isSphere || b.isSphere)
            {
                Shape3D sphere = a.isSphere ? a : b, box = a.isSphere ? b : a;
                return (box.ClosestPoint(sphere.center) - sphere.center).sqrMagnitude <= sphere.radius * sphere.radius;
            }
            // Separating axis test: the faces of both boxes and the cross products of their edges.
            Vector3 d = b.center - a.center;
            for (int i = 0; i < 3; i++)
            {
                if (Separates(a.axes[i], a, b, d) || Separates(b.axes[i], a, b, d))
                {
                    return false;
                }
            }
            for (int i = 0; i < 3; i++)
            {
                for (int j = 0; j < 3; j++)
                {
                    Vector3 axis = Vector3.Cross(a.axes[i], b.axes[j]);
                    if (axis.sqrMagnitude > 1e-10f && Separates(axis.normalized, a, b, d))
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        static bool Separates(Vector3 axis, Shape3D a, Shape3D b, Vector3 d)
        {
            return Math.Abs(Vector3.Dot(d, axis)) > a.Extent(axis) + b.Extent(axis);
        }

        float Extent(Vector3 axis)
        {
            float r = 0f;
            for (int i = 0; i < 3; i++)
            {
                r += half[i] * Math.Abs(Vector3.Dot(axes[i], axis));
            }
            return r;
        }
    }
}
