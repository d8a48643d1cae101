// Part of the stand-in for the Unity engine's 2D physics (outside code): a Collider2D's shape in world space (a
// circle, a closed polygon or an open chain of edges) and the geometric tests that Physics2D's queries and the
// trigger and collision messages are made of.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Holds one 2D collider's shape in world space and answers the geometric questions asked of
    /// it. The constructor caches an axis-aligned box (min, max) around the circle or points, which
    /// Overlap checks first to skip distant pairs. A polygon's edges wrap from the last point back
    /// to the first, while a chain's stop at its last point, so both walk their edges through
    /// SegmentCount and Segment; a circle has none. OverlapsCircle is built on DistanceTo, which
    /// uses Contains and ClosestOnOutline. Two outlines with no crossing edges overlap only if one
    /// holds the other's first point. RayCast and CircleCast keep the nearest hit over all edges,
    /// using the static ray, capsule and orientation helpers at the end.
    /// </summary>
    internal sealed class Shape2D
    {
        internal enum Kind
        {
            Circle,
            Polygon,
            Chain
        }

        public readonly Kind kind;
        public readonly Vector2 center;
        public readonly float radius;
        public readonly Vector2[] points;
        public readonly Vector2 min;
        public readonly Vector2 max;

        Shape2D(Kind kind, Vector2 center, float radius, Vector2[] points)
        {
            this.kind = kind;
            this.center = center;
            this.radius = radius;
            this.points = points;
            if (kind == Kind.Circle)
            {
                min = new Vector2(center.x - radius, center.y - radius);
                max = new Vector2(center.x + radius, center.y + radius);
                return;
            }
            min = new Vector2(float.PositiveInfinity, float.PositiveInfinity);
            max = new Vector2(float.NegativeInfinity, float.NegativeInfinity);
            foreach (Vector2 p in points)
            {
                min = new Vector2(Math.Min(min.x, p.x), Math.Min(min.y, p.y));
                max = new Vector2(Math.Max(max.x, p.x), Math.Max(max.y, p.y));
            }
        }

        public static Shape2D Circle(Vector2 center, float radius)
        {
            return new Shape2D(Kind.Circle, center, Math.Abs(radius), null);
        }

        public static Shape2D Polygon(Vector2[] points)
        {
            return new Shape2D(Kind.Polygon, Vector2.zero, 0f, points);
        }

        public static Shape2D Chain(Vector2[] points)
        {
            return new Shape2D(Kind.Chain, Vector2.zero, 0f, points);
        }

        int SegmentCount
        {
            get
            {
                if (kind == Kind.Circle || points.Length < 2)
                {
                    return 0;
                }
                return kind == Kind.Polygon ? points.Length : points.Length - 1;
            }
        }

        void Segment(int i, out Vector2 a, out Vector2 b)
        {
            a = points[i];
            b = points[(i + 1) % points.Length];
        }

        public bool BoundsOverlap(Vector2 lo, Vector2 hi)
        {
            return min.x <= hi.x && max.x >= lo.x && min.y <= hi.y && max.y >= lo.y;
        }

        // Circles and polygons have an inside; a chain of edges has none.
        public bool Contains(Vector2 p)
        {
            switch (kind)
            {
                case Kind.Circle:
                    return (p - center).sqrMagnitude <= radius * radius;
                case Kind.Polygon:
                {
                    bool inside = false;
                    for (int i = 0, j = points.Length - 1; i < points.Length; j = i++)
                    {
                        Vector2 a = points[i], b = points[j];
                        if ((a.y > p.y) != (b.y > p.y) && p.x < (b.x - a.x) * (p.y - a.y) / (b.y - a.y) + a.x)
                        {
                            inside = !inside;
                        }
                    }
                    return inside;
                }
                default:
                    return false;
            }
        }

        // The point of the shape's outline nearest to p.
        public Vector2 ClosestOnOutline(Vector2 p)
        {
            if (kind == Kind.Circle)
            {
                Vector2 d = p - center;
                return d.sqrMagnitude > 0f ? center + d.normalized * radius : center + Vector2.right * radius;
            }
            if (points.Length == 1)
            {
                return points[0];
            }
            Vector2 best = p;
            float bestSq = float.PositiveInfinity;
            for (int i = 0; i < SegmentCount; i++)
            {
                Segment(i, out Vector2 a, out Vector2 b);
                Vector2 q = ClosestOnSegment(p, a, b);
                float sq = (q - p).sqrMagnitude;
                if (sq < bestSq)
                {
                    bestSq = sq;
                    best = q;
                }
            }
            return best;
        }

        // Distance from p to the shape: zero inside it.
        public float DistanceTo(Vector2 p)
        {
            if (Contains(p))
            {
                return 0f;
            }
            if (kind == Kind.Circle)
            {
                return (p - center).magnitude - radius;
            }
            return points.Length == 0 ? float.PositiveInfinity : (ClosestOnOutline(p) - p).magnitude;
        }

        public bool OverlapsCircle(Vector2 c, float r)
        {
            return DistanceTo(c) <= r;
        }

        // First crossing of the outline by the ray o + dir * t, 0 <= t <= maxDistance (dir of unit length), with the
        // normal facing the ray. A ray that starts inside is the caller's case; edges parallel to the ray are missed,
        // as in Box2D.
        public bool RayCast(Vector2 o, Vector2 dir, float maxDistance, out float distance, out Vector2 normal)
        {
            distance = float.PositiveInfinity;
            normal = Vector2.zero;
            if (kind == Kind.Circle)
            {
                if (!RayCircle(o, dir, center, radius, out float t) || t > maxDistance)
                {
                    return false;
                }
                distance = t;
                normal = (o + dir * t - center).normalized;
                return true;
            }
            bool hit = false;
            for (int i = 0; i < SegmentCount; i++)
            {
                Segment(i, out Vector2 a, out Vector2 b);
                if (RaySegment(o, dir, a, b, out float t) && t <= maxDistance && t < distance)
                {
                    hit = true;
                    distance = t;
                    normal = FacingNormal(a, b, dir);
                }
            }
            return hit;
        }

        // First contact of a circle of radius r swept from o along dir (unit length) up to maxDistance, for a circle
        // that does not touch the shape at the start: the distance travelled, the contact point and its normal.
        public bool CircleCast(Vector2 o, Vector2 dir, float r, float maxDistance, out float distance, out Vector2 point, out Vector2 normal)
        {
            distance = float.PositiveInfinity;
            point = normal = Vector2.zero;
            if (kind == Kind.Circle)
            {
                if (!RayCircle(o, dir, center, radius + r, out float t) || t > maxDistance)
                {
                    return false;
                }
                distance = t;
                normal = (o + dir * t - center).normalized;
                point = center + normal * radius;
                return true;
            }
            int count = SegmentCount;
            int best = -1;
            for (int i = 0; i < count; i++)
            {
                Segment(i, out Vector2 a, out Vector2 b);
                float t = CapsuleCast(o, dir, a, b, r);
                if (t <= maxDistance && t < distance)
                {
                    distance = t;
                    best = i;
                }
            }
            if (count == 0 && points.Length == 1 && RayCircle(o, dir, points[0], r, out float tp) && tp <= maxDistance)
            {
                distance = tp;
                point = points[0];
                normal = (o + dir * tp - point).normalized;
                return true;
            }
            if (best < 0)
            {
                return false;
            }
            Segment(best, out Vector2 sa, out Vector2 sb);
            Vector2 centroid = o + dir * distance;
            point = ClosestOnSegment(centroid, sa, sb);
            Vector2 n = centroid - point;
            normal = n.sqrMagnitude > 0f ? n.normalized : -dir;
            return true;
        }

        public static bool Overlap(Shape2D a, Shape2D b)
        {
            if (!a.BoundsOverlap(b.min, b.max))
            {
                return false;
            }
            if (a.kind == Kind.Circle)
            {
                return b.OverlapsCircle(a.center, a.radius);
            }
            if (b.kind == Kind.Circle)
            {
                return a.OverlapsCircle(b.center, b.radius);
            }
            // Box2D makes no contact between two edge shapes.
            if (a.kind == Kind.Chain && b.kind == Kind.Chain)
            {
                return false;
            }
            for (int i = 0; i < a.SegmentCount; i++)
            {
                a.Segment(i, out Vector2 a0, out Vector2 a1);
                for (int j = 0; j < b.SegmentCount; j++)
                {
                    b.Segment(j, out Vector2 b0, out Vector2 b1);
                    if (SegmentsIntersect(a0, a1, b0, b1))
                    {
                        return true;
                    }
                }
            }
            return a.points.Length > 0 && b.Contains(a.points[0]) || b.points.Length > 0 && a.Contains(b.points[0]);
        }

        // ---- primitives ----

        static float Cross(Vector2 a, Vector2 b)
        {
            return a.x * b.y - a.y * b.x;
        }

        public static Vector2 ClosestOnSegment(Vector2 p, Vector2 a, Vector2 b)
        {
            Vector2 e = b - a;
            float len = e.sqrMagnitude;
            if (len <= 0f)
            {
                return a;
            }
            float s = Mathf.Clamp01(Vector2.Dot(p - a, e) / len);
            return a + e * s;
        }

        static Vector2 FacingNormal(Vector2 a, Vector2 b, Vector2 dir)
        {
            Vector2 n = new Vector2(b.y - a.y, a.x - b.x).normalized;
            return Vector2.Dot(n, dir) > 0f ? -n : n;
        }

        // Entry distance of a ray starting outside the circle.
        static bool RayCircle(Vector2 o, Vector2 dir, Vector2 c, float r, out float t)
        {
            Vector2 m = o - c;
            float b = Vector2.Dot(m, dir);
            float disc = b * b - (m.sqrMagnitude - r * r);
            t = 0f;
            if (disc < 0f)
            {
                return false;
            }
            t = -b - (float)Math.Sqrt(disc);
            if (t < 0f)
            {
                t = 0f;
                return m.sqrMagnitude <= r * r;
            }
            return true;
        }

        static bool RaySegment(Vector2 o, Vector2 dir, Vector2 a, Vector2 b, out float t)
        {
            Vector2 e = b - a;
            float denom = Cross(dir, e);
            t = 0f;
            if (Math.Abs(denom) < 1e-12f)
            {
                return false;
            }
            Vector2 w = a - o;
            t = Cross(w, e) / denom;
            float s = Cross(w, dir) / denom;
            return t >= 0f && s >= 0f && s <= 1f;
        }

        // Distance along the ray at which a circle of radius r first touches segment ab (infinity if never).
        static float CapsuleCast(Vector2 o, Vector2 dir, Vector2 a, Vector2 b, float r)
        {
            float best = float.PositiveInfinity;
            Vector2 e = b - a;
            if (e.sqrMagnitude > 0f)
            {
                Vector2 n = new Vector2(e.y, -e.x).normalized;
                if (Vector2.Dot(n, o - a) < 0f)
                {
                    n = -n;
                }
                if (RaySegment(o, dir, a + n * r, b + n * r, out float t))
                {
                    best = t;
                }
            }
            if (RayCircle(o, dir, a, r, out float ta) && ta < best)
            {
                best = ta;
            }
            if (RayCircle(o, dir, b, r, out float tb) && tb < best)
            {
                best = tb;
            }
            return best;
        }

        static int Orientation(Vector2 a, Vector2 b, Vector2 c)
        {
            float v = Cross(b - a, c - a);
            return v > 0f ? 1 : v < 0f ? -1 : 0;
        }

        static bool OnSegment(Vector2 a, Vector2 b, Vector2 p)
        {
            return Math.Min(a.x, b.x) <= p.x && p.x <= Math.Max(a.x, b.x) && Math.Min(a.y, b.y) <= p.y && p.y <= Math.Max(a.y, b.y);
        }

        static bool SegmentsIntersect(Vector2 p1, Vector2 p2, Vector2 q1, Vector2 q2)
        {
            int o1 = Orientation(p1, p2, q1), o2 = Orientation(p1, p2, q2);
            int o3 = Orientation(q1, q2, p1), o4 = Orientation(q1, q2, p2);
            if (o1 != o2 && o3 != o4)
            {
                return true;
            }
            return o1 == 0 && OnSegment(p1, p2, q1) || o2 == 0 && OnSegment(p1, p2, q2)
                || o3 == 0 && OnSegment(q1, q2, p1) || o4 == 0 && OnSegment(q1, q2, p2);
        }
    }
}
