// Stand-in for UnityEngine.Rigidbody2D and ForceMode2D: a body that integrates gravity, forces and drag once per fixed
// step and writes its position and rotation to its transform (plain stand-in of the Unity engine, written from the game's callers).
using System;

namespace UnityEngine
{
    public enum ForceMode2D
    {
        Force = 0,
        Impulse = 1
    }

    public class Rigidbody2D : Component
    {
        [NonSerialized] public Vector2 velocity;
        /// <summary>Degrees per second around z.</summary>
        [NonSerialized] public float angularVelocity;
        public float gravityScale = 1f;
        public float drag;
        public float angularDrag = 0.05f;
        public float mass = 1f;
        public bool isKinematic;
        [NonSerialized] Vector2 m_Force;
        // The body's world position during a step (read from the transform, written back to it).
        [NonSerialized] internal Vector2 m_Position;

        public Rigidbody2D()
        {
            PhysicsWorld.Add(this);
        }

        /// <summary>Force: acts over the next step (F/m*dt). Impulse: changes the velocity at once (F/m).</summary>
        public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force)
        {
            if (isKinematic)
                return;
            if (mode == ForceMode2D.Impulse)
                velocity += force * InverseMass;
            else
                m_Force += force;
        }

        internal bool Dynamic
        {
            get { return !isKinematic; }
        }

        internal float InverseMass
        {
            get { return isKinematic || mass <= 0f ? 0f : 1f / mass; }
        }

        // Velocity from gravity x gravityScale, the forces and drag; then the position moves by it.
        internal void Integrate(float dt)
        {
            Transform t = transform;
            m_Position = t.position;
            if (!isKinematic)
            {
                velocity += (Physics2D.gravity * gravityScale + m_Force * InverseMass) * dt;
                velocity *= 1f / (1f + drag * dt);
                angularVelocity *= 1f / (1f + angularDrag * dt);
            }
            m_Force = Vector2.zero;
            if (velocity != Vector2.zero)
            {
                m_Position += velocity * dt;
                WritePosition();
            }
            if (angularVelocity != 0f)
            {
                Vector3 euler = t.eulerAngles;
                t.eulerAngles = new Vector3(euler.x, euler.y, euler.z + angularVelocity * dt);
            }
        }

        internal void WritePosition()
        {
            Transform t = transform;
            t.position = new Vector3(m_Position.x, m_Position.y, t.position.z);
        }
    }
}
