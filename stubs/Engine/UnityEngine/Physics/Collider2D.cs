// Stand-in for the Unity engine's Collider2D (outside code): the base of the 2D colliders. It keeps the trigger
// flag, the offset and the shared material; its shape, placed in the world by its Transform, is what Physics2D's
// queries and the trigger and collision messages test against.
using System;

namespace UnityEngine
{
    public abstract class Collider2D : Behaviour
    {
        bool m_IsTrigger;
        Vector2 m_Offset;
        PhysicsMaterial2D m_SharedMaterial;
        [NonSerialized] Shape2D m_Shape;
        [NonSerialized] TransformSnapshot m_ShapePlacement;

        protected Collider2D()
        {
            PhysicsWorld.Register(this);
        }

        public bool isTrigger
        {
            get { return m_IsTrigger; }
            set { m_IsTrigger = value; }
        }

        public Vector2 offset
        {
            get { return m_Offset; }
            set
            {
                m_Offset = value;
                ShapeChanged();
            }
        }

        public PhysicsMaterial2D sharedMaterial
        {
            get { return m_SharedMaterial; }
            set { m_SharedMaterial = value; }
        }

        // The world-space box around the shape, flat at the object's depth.
        public Bounds bounds
        {
            get
            {
                Shape2D shape = WorldShape();
                var b = new Bounds();
                b.SetMinMax(new Vector3(shape.min.x, shape.min.y, transform.position.z), new Vector3(shape.max.x, shape.max.y, transform.position.z));
                return b;
            }
        }

        public bool OverlapPoint(Vector2 point)
        {
            return IsLive && WorldShape().Contains(point);
        }

        internal bool IsLive
        {
            get { return m_Enabled && !m_Destroyed && !ReferenceEquals(m_GameObject, null) && TransformSnapshot.ActiveInHierarchy(m_GameObject); }
        }

        // The Rigidbody2D the collider moves with: on its own object or the nearest parent.
        internal Rigidbody2D AttachedBody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    Rigidbody2D body = t.gameObject.GetComponent<Rigidbody2D>();
                    if (body != null)
                    {
                        return body;
                    }
                }
                return null;
            }
        }

        // The world shape, rebuilt when the collider's data changed or its Transform or a parent moved.
        internal Shape2D WorldShape()
        {
            Transform t = m_GameObject.transform;
            if (m_Shape == null || !m_ShapePlacement.Matches(t))
            {
                m_Shape = BuildWorldShape();
                m_ShapePlacement = m_ShapePlacement ?? new TransformSnapshot();
                m_ShapePlacement.Take(t);
            }
            return m_Shape;
        }

        internal void ShapeChanged()
        {
            m_Shape = null;
        }

        internal abstract Shape2D BuildWorldShape();

        internal Vector2 ToWorld(Matrix4x4 localToWorld, Vector2 local)
        {
            return localToWorld.MultiplyPoint3x4(local);
        }

        internal float WorldScale()
        {
            Vector3 s = transform.lossyScale;
            return Math.Max(Math.Abs(s.x), Math.Abs(s.y));
        }
    }
}
