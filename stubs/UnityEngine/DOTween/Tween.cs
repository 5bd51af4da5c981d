// Stand-in for DOTween's Tween, Tweener, TweenCallback, Ease and LoopType (plain stand-in of the Unity engine, written from the game's callers).
using System;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    // Every ease exists; the stand-in moves all of them linearly.
    public enum Ease
    {
        Unset,
        Linear,
        InSine,
        OutSine,
        InOutSine,
        InQuad,
        OutQuad,
        InOutQuad,
        InCubic,
        OutCubic,
        InOutCubic,
        InQuart,
        OutQuart,
        InOutQuart,
        InQuint,
        OutQuint,
        InOutQuint,
        InExpo,
        OutExpo,
        InOutExpo,
        InCirc,
        OutCirc,
        InOutCirc,
        InElastic,
        OutElastic,
        InOutElastic,
        InBack,
        OutBack,
        InOutBack,
        InBounce,
        OutBounce,
        InOutBounce,
        Flash,
        InFlash,
        OutFlash,
        InOutFlash
    }

    public enum LoopType
    {
        Restart,
        Yoyo,
        Incremental
    }

    /// <summary>
    /// A tween or a sequence: a delay, then loops of one duration each. Top-level tweens advance on
    /// Engine.onTweenUpdate; tweens inside a sequence are moved by their sequence.
    /// </summary>
    public abstract class Tween
    {
        internal const float Epsilon = 0.0001f;

        internal float m_Duration;
        internal float m_Delay;
        internal float m_DelayElapsed;
        internal int m_Loops = 1;
        internal LoopType m_LoopType = LoopType.Restart;
        internal Ease m_Ease = Ease.OutQuad;
        internal bool m_Unscaled;
        internal bool m_AutoKill = true;
        internal object m_Id;
        internal object m_Target;
        internal Sequence m_Parent;
        internal float m_SequenceTime = float.NegativeInfinity;

        internal bool m_Active = true;
        internal bool m_Playing = true;
        internal bool m_Started;
        internal bool m_Completed;
        internal float m_Elapsed;
        internal int m_LoopIndex;

        internal TweenCallback m_OnStart;
        internal TweenCallback m_OnUpdate;
        internal TweenCallback m_OnComplete;
        internal TweenCallback m_OnKill;

        internal Tween()
        {
            TweenManager.Add(this);
        }

        /// <summary>Time of all loops after the delay (infinite loops: infinity).</summary>
        internal float LoopsDuration
        {
            get
            {
                if (m_Duration <= 0f)
                    return 0f;
                return m_Loops < 0 ? float.PositiveInfinity : m_Duration * m_Loops;
            }
        }

        /// <summary>The place the tween takes on a sequence's timeline: delay and all loops.</summary>
        internal float FullDuration
        {
            get { return m_Delay + Mathf.Max(0f, m_Duration) * Math.Max(1, m_Loops); }
        }

        internal bool TargetDestroyed()
        {
            UnityEngine.Object obj = m_Target as UnityEngine.Object;
            return !ReferenceEquals(obj, null) && obj == null;
        }

        internal static void Call(TweenCallback callback)
        {
            if (callback == null)
                return;
            try
            {
                callback();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        /// <summary>Reads the start values (tweeners) when the tween first starts, after its delay.</summary>
        internal virtual void Startup()
        {
        }

        /// <summary>Sets the tweened value at a position inside one loop; loop is the loop's index.</summary>
        internal abstract void Apply(float position, int loop, bool forward);

        /// <summary>A new loop begins (sequences put their children back).</summary>
        internal virtual void OnNewLoop(bool forward)
        {
        }

        internal virtual void OnKilled()
        {
        }

        void Begin()
        {
            m_Started = true;
            Startup();
            Call(m_OnStart);
        }

        /// <summary>One frame of the tween manager for a top-level tween.</summary>
        internal void Tick(float scaledDt, float unscaledDt)
        {
            if (!m_Active || !m_Playing || m_Completed)
                return;
            if (TargetDestroyed())
            {
                DoKill(false);
                return;
            }
            float dt = m_Unscaled ? unscaledDt : scaledDt;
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
                Begin();
                if (!m_Active)
                    return;
            }
            float loops = LoopsDuration;
            m_Elapsed += dt;
            bool done = m_Elapsed >= loops - Epsilon;
            if (done)
                m_Elapsed = loops;
            GotoElapsed(m_Elapsed, true);
            if (done && m_Active && !m_Completed)
                Finish();
        }

        /// <summary>Moves to a time after the delay, over all loops, and sets the value there.</summary>
        internal void GotoElapsed(float elapsed, bool fireUpdate)
        {
            int loop = 0;
            float local = 0f;
            if (m_Duration > 0f)
            {
                loop = (int)(elapsed / m_Duration);
                local = elapsed - loop * m_Duration;
                if (m_Loops > 0 && loop >= m_Loops)
                {
                    loop = m_Loops - 1;
                    local = m_Duration;
                }
            }
            if (loop != m_LoopIndex)
            {
                if (loop > m_LoopIndex)
                    ApplyLoop(m_Duration, m_LoopIndex);
                m_LoopIndex = loop;
                OnNewLoop(!IsBackwardLoop(loop));
            }
            ApplyLoop(local, loop);
            if (fireUpdate)
                Call(m_OnUpdate);
        }

        bool IsBackwardLoop(int loop)
        {
            return m_LoopType == LoopType.Yoyo && loop % 2 == 1;
        }

        void ApplyLoop(float local, int loop)
        {
            bool backward = IsBackwardLoop(loop);
            Apply(backward ? m_Duration - local : local, loop, !backward);
        }

        /// <summary>Moves a tween inside a sequence to time t of its own place (delay included).</summary>
        internal void GotoInSequence(float t, bool forward)
        {
            if (!m_Active || TargetDestroyed())
                return;
            float loops = Mathf.Max(0f, m_Duration) * Math.Max(1, m_Loops);
            float full = m_Delay + loops;
            float previous = m_SequenceTime;
            m_SequenceTime = t;
            if (previous >= full - Epsilon && t >= full - Epsilon)
                return;
            if (previous < m_Delay - Epsilon && t < m_Delay - Epsilon)
                return;
            if (!m_Started)
            {
                if (t < m_Delay - Epsilon)
                    return;
                Begin();
                if (!m_Active)
                    return;
            }
            float elapsed = Mathf.Clamp(t - m_Delay, 0f, loops);
            if (elapsed >= loops - Epsilon)
                elapsed = loops;
            m_Elapsed = elapsed;
            GotoElapsed(elapsed, true);
            if (elapsed >= loops)
            {
                if (forward && !m_Completed)
                {
                    m_Completed = true;
                    Call(m_OnComplete);
                }
            }
            else
            {
                m_Completed = false;
            }
        }

        void Finish()
        {
            m_Completed = true;
            Call(m_OnComplete);
            if (m_AutoKill && m_Active)
                DoKill(false);
        }

        void GoToEnd()
        {
            if (!m_Started)
            {
                Begin();
                if (!m_Active)
                    return;
            }
            m_DelayElapsed = m_Delay;
            m_Elapsed = m_Loops < 0 ? m_Duration * (m_LoopIndex + 1) : LoopsDuration;
            GotoElapsed(m_Elapsed, true);
        }

        internal void DoComplete()
        {
            if (!m_Active || m_Completed || m_Parent != null)
                return;
            GoToEnd();
            if (m_Active && !m_Completed)
                Finish();
        }

        internal void DoKill(bool complete)
        {
            if (!m_Active || m_Parent != null)
                return;
            if (complete && !m_Completed)
            {
                GoToEnd();
                if (!m_Active)
                    return;
                m_Completed = true;
                Call(m_OnComplete);
                if (!m_Active)
                    return;
            }
            m_Active = false;
            m_Playing = false;
            TweenManager.Remove(this);
            OnKilled();
            Call(m_OnKill);
        }

        /// <summary>For a coroutine: waits while the tween is alive and not complete.</summary>
        internal sealed class Waiter : CustomYieldInstruction
        {
            readonly Tween m_Tween;

            public Waiter(Tween tween)
            {
                m_Tween = tween;
            }

            public override bool keepWaiting
            {
                get { return m_Tween.m_Active && !m_Tween.m_Completed; }
            }
        }
    }

    public abstract class Tweener : Tween
    {
        internal Tweener()
        {
        }
    }
}
