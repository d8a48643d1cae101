// Stand-in for the Unity engine's Rigidbody2D (outside code): keeps what the code sets. There is no solver: each
// fixed step a body that is not kinematic takes its forces and Physics2D.gravity (times gravityScale) into its
// velocity, slows by its drag and moves its object by the velocity.
using System;

namespace UnityEngine
{
    public class Rigidbody2D : Component
    {
        Vector2 m_Velocity;
        bool m_IsKinematic;
        float m_GravityScale = 1f;
        float m_Mass = 1f;
        float m_Drag;
        bool m_FixedAngle;
        [NonSerialized] Vector2 m_Force;

        public Rigidbody2D()
        {
            PhysicsWorld.Register(this);
        }

        public Vector2 velocity
        {
            get { return m_Velocity; }
            set { m_Velocity = value; }
        }

        public bool isKinematic
        {
            get { return m_IsKinematic; }
            set { m_IsKinematic = value; }
        }

        public float gravityScale
        {
            get { return m_GravityScale; }
            set { m_GravityScale = value; }
        }

        public float mass
        {
            get { return m_Mass; }
            set { m_Mass = Math.Max(value, 0.0001f); }
        }

        public float drag
        {
            get { return m_Drag; }
            set { m_Drag = Math.Max(value, 0f); }
        }

        public bool fixedAngle
        {
            get { return m_FixedAngle; }
            set { m_FixedAngle = value; }
        }

        public void AddForce(Vector2 force)
        {
            m_Force += force;
        }

        internal void Integrate(float dt)
        {
            Vector2 force = m_Force;
            m_Force = Vector2.zero;
            if (m_IsKinematic)
            {
                return;
            }
            m_Velocity += (Physics2D.gravity * m_GravityScale + force / m_Mass) * dt;
            m_Velocity *= 1f / (1f + dt * m_Drag);
            Vector3 p = transform.position;
            transform.position = new Vector3(p.x + m_Velocity.x * dt, p.y + m_Velocity.y * dt, p.z);
        }
    }
}
