// Stand-in for DOTween's Tween, TweenCallback and Ease (plain stand-in of the Unity engine, written from the game's callers).
using System;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    // The eases the game names; the stand-in moves all of them linearly.
    public enum Ease
    {
        Linear,
        OutSine
    }

    /// <summary>A tween: a delay, then one duration; advanced on Engine.onTweenUpdate.</summary>
    public abstract class Tween
    {
        internal const float Epsilon = 0.0001f;

        internal float m_Duration;
        internal float m_Delay;
        internal float m_DelayElapsed;
        internal object m_Target;

        internal bool m_Active = true;
        internal bool m_Started;
        internal float m_Elapsed;

        internal TweenCallback m_OnComplete;

        internal Tween()
        {
            TweenManager.Add(this);
        }

        bool TargetDestroyed()
        {
            UnityEngine.Object obj = m_Target as UnityEngine.Object;
            return !ReferenceEquals(obj, null) && obj == null;
        }

        /// <summary>Reads the start values when the tween first starts, after its delay.</summary>
        internal abstract void Startup();

        /// <summary>Sets the tweened value at a position after the delay.</summary>
        internal abstract void Apply(float position);

        /// <summary>One frame of the tween manager.</summary>
        internal void Tick(float dt)
        {
            if (!m_Active)
                return;
            if (TargetDestroyed())
            {
                DoKill();
                return;
            }
            if (m_DelayElapsed < m_Delay)
            {
                m_DelayElapsed += dt;
                if (m_DelayElapsed < m_Delay - Epsilon)
                    return;
                dt = Mathf.Max(0f, m_DelayElapsed - m_Delay);
                m_DelayElapsed = m_Delay;
            }
            if (!m_Started)
            {
                m_Started = true;
                Startup();
            }
            float duration = Mathf.Max(0f, m_Duration);
            m_Elapsed += dt;
            bool done = m_Elapsed >= duration - Epsilon;
            if (done)
                m_Elapsed = duration;
            Apply(m_Elapsed);
            if (!done)
                return;
            if (m_OnComplete != null)
            {
                try
                {
                    m_OnComplete();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
            DoKill();
        }

        internal void DoKill()
        {
            if (!m_Active)
                return;
            m_Active = false;
            TweenManager.Remove(this);
        }
    }
}
