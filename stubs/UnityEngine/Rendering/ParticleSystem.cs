// Stand-in for UnityEngine.ParticleSystem: keeps whether it plays and its main module's settings; no particles are made.
// Part of the plain stand-in of the Unity engine, written from the game's callers.
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        public float duration = 5f;
        public bool loop = true;
        public float startSize = 1f;
        [System.NonSerialized]
        bool m_Playing;
        [System.NonSerialized]
        float m_PlayStart;

        /// <summary>The main module: a view whose setters change the particle system, as in Unity.</summary>
        public struct MainModule
        {
            readonly ParticleSystem m_System;

            internal MainModule(ParticleSystem system)
            {
                m_System = system;
            }

            public float duration
            {
                get { return m_System.duration; }
                set { m_System.duration = value; }
            }

            public bool loop
            {
                get { return m_System.loop; }
                set { m_System.loop = value; }
            }

            public float startSize
            {
                get { return m_System.startSize; }
                set { m_System.startSize = value; }
            }
        }

        public MainModule main
        {
            get { return new MainModule(this); }
        }

        /// <summary>Playing from Play until Stop, or until the duration has passed when it does not loop.</summary>
        public bool isPlaying
        {
            get { return m_Playing && (loop || Time.time - m_PlayStart < duration); }
        }

        public void Play()
        {
            m_Playing = true;
            m_PlayStart = Time.time;
        }

        public void Stop()
        {
            m_Playing = false;
        }
    }
}
