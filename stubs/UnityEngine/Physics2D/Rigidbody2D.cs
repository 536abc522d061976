// Stand-in for Unity's Rigidbody2D, RigidbodyType2D and ForceMode2D (UnityEngine): a body that PhysicsWorld2D moves.
using System;

namespace UnityEngine
{
    public enum RigidbodyType2D
    {
        Dynamic = 0,
        Kinematic = 1,
        Static = 2,
    }

    public enum ForceMode2D
    {
        Force = 0,
        Impulse = 1,
    }

    // The body's pose is its transform's world position and rotation about z; velocity is in units per second,
    // angular velocity in degrees per second, as in Unity.
    public sealed class Rigidbody2D : Component
    {
        private RigidbodyType2D m_BodyType = RigidbodyType2D.Dynamic;
        private bool m_Simulated = true;
        private float m_GravityScale = 1f;
        private float m_Mass = 1f;
        [NonSerialized] internal Vector2 m_Velocity;
        [NonSerialized] internal float m_AngularVelocity;
        // Forces and torques added with ForceMode2D.Force, applied over the next fixed step.
        [NonSerialized] internal Vector2 m_Force;
        [NonSerialized] internal float m_Torque;

        private Rigidbody2D()
        {
            PhysicsWorld2D.Register(this);
        }

        public Vector2 velocity
        {
            get => m_Velocity;
            set => m_Velocity = m_BodyType == RigidbodyType2D.Static ? Vector2.zero : value;
        }

        public float angularVelocity
        {
            get => m_AngularVelocity;
            set => m_AngularVelocity = m_BodyType == RigidbodyType2D.Static ? 0f : value;
        }

        public float gravityScale
        {
            get => m_GravityScale;
            set => m_GravityScale = value;
        }

        public float mass
        {
            get => m_Mass;
            set => m_Mass = Math.Max(value, 0.0001f);
        }

        public bool simulated
        {
            get => m_Simulated;
            set => m_Simulated = value;
        }

        public RigidbodyType2D bodyType
        {
            get => m_BodyType;
            set
            {
                m_BodyType = value;
                if (value == RigidbodyType2D.Static)
                {
                    m_Velocity = Vector2.zero;
                    m_AngularVelocity = 0f;
                }
            }
        }

        public bool isKinematic
        {
            get => m_BodyType == RigidbodyType2D.Kinematic;
            set => bodyType = value ? RigidbodyType2D.Kinematic : RigidbodyType2D.Dynamic;
        }

        // Rotational inertia: a plain value (the stand-in does not integrate the colliders' mass distribution).
        internal float Inertia => m_Mass * 0.5f;

        public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force)
        {
            if (m_BodyType != RigidbodyType2D.Dynamic)
            {
                return;
            }
            if (mode == ForceMode2D.Impulse)
            {
                m_Velocity += force / m_Mass;
            }
            else
            {
                m_Force += force;
            }
        }

        public void AddRelativeForce(Vector2 relativeForce, ForceMode2D mode = ForceMode2D.Force)
        {
            AddForce(transform.rotation * (Vector3)relativeForce, mode);
        }

        // The position is a world point; the force also turns the body about its position (the lever arm).
        public void AddForceAtPosition(Vector2 force, Vector2 position, ForceMode2D mode = ForceMode2D.Force)
        {
            AddForce(force, mode);
            var arm = position - (Vector2)transform.position;
            AddTorque(arm.x * force.y - arm.y * force.x, mode);
        }

        public void AddTorque(float torque, ForceMode2D mode = ForceMode2D.Force)
        {
            if (m_BodyType != RigidbodyType2D.Dynamic)
            {
                return;
            }
            if (mode == ForceMode2D.Impulse)
            {
                m_AngularVelocity += torque / Inertia * Mathf.Rad2Deg;
            }
            else
            {
                m_Torque += torque;
            }
        }
    }
}
