// Stand-in for DOTween's static DOTween class, its tween manager and the generic tweener (DG.Tweening.Core, .Plugins, .Plugins.Options); plain stand-in of the Unity engine, written from the game's callers.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using DG.Tweening.Plugins;
using DG.Tweening.Plugins.Options;
using UnityEngine;

namespace DG.Tweening
{
    public static class DOTween
    {
        public static TweenerCore<float> To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            return new TweenerCore<float>(getter, setter, endValue, duration, Mathf.LerpUnclamped);
        }

        /// <summary>Kills the tweens whose target is the given object; returns how many.</summary>
        public static int Kill(object target)
        {
            if (target == null)
                return 0;
            // Only tweens whose target is this very object are killed here. DOTween's Kill also
            // matches tweens by their id, and it takes a complete flag that this stub lacks.
            return TweenManager.KillWhere(t => ReferenceEquals(t.m_Target, target));
        }

        public static int KillAll()
        {
            return TweenManager.KillWhere(t => true);
        }
    }

    /// <summary>The running top-level tweens, advanced once a frame on Engine.onTweenUpdate.</summary>
    internal static class TweenManager
    {
        static readonly List<Tween> s_Tweens = new List<Tween>();
        static bool s_Hooked;

        internal static void Add(Tween t)
        {
            if (!s_Hooked)
            {
                s_Hooked = true;
                Engine.onTweenUpdate += Update;
            }
            s_Tweens.Add(t);
        }

        internal static void Remove(Tween t)
        {
            s_Tweens.Remove(t);
        }

        internal static int KillWhere(Func<Tween, bool> match)
        {
            int count = 0;
            foreach (Tween t in s_Tweens.ToArray())
            {
                if (t.m_Active && match(t))
                {
                    t.DoKill();
                    count++;
                }
            }
            return count;
        }

        static void Update(float dt)
        {
            foreach (Tween t in s_Tweens.ToArray())
            {
                if (t.m_Active)
                    t.Tick(dt);
            }
        }
    }
}

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();

    public delegate void DOSetter<in T>(T value);

    /// <summary>Tweens one value from what the getter reads at start to the end value, through the setter.</summary>
    public class TweenerCore<T> : Tween
    {
        internal DOGetter<T> m_Getter;
        internal DOSetter<T> m_Setter;
        internal T m_StartValue;
        internal T m_EndValue;
        internal Func<T, T, float, T> m_Lerp;
        internal Func<T, T, T> m_PrepareStart;

        internal TweenerCore(DOGetter<T> getter, DOSetter<T> setter, T endValue, float duration, Func<T, T, float, T> lerp)
        {
            m_Getter = getter;
            m_Setter = setter;
            m_EndValue = endValue;
            m_Duration = duration;
            m_Lerp = lerp;
        }

        internal override void Startup()
        {
            m_StartValue = m_Getter();
            if (m_PrepareStart != null)
                m_StartValue = m_PrepareStart(m_StartValue, m_EndValue);
        }

        internal override void Apply(float position)
        {
            // The fraction grows linearly with elapsed time and no ease curve is applied. DOTween
            // eases tweens with OutQuad unless told otherwise.
            float f = m_Duration > 0f ? Mathf.Clamp01(position / m_Duration) : 1f;
            m_Setter(m_Lerp(m_StartValue, m_EndValue, f));
        }
    }
}

namespace DG.Tweening.Plugins
{
    public static class Vector3Plugin
    {
        public static Vector3 Lerp(Vector3 from, Vector3 to, float t, VectorOptions options)
        {
            Vector3 v = Vector3.LerpUnclamped(from, to, t);
            if (options.snapping)
                v = new Vector3(Mathf.Round(v.x), Mathf.Round(v.y), Mathf.Round(v.z));
            return v;
        }
    }
}

namespace DG.Tweening.Plugins.Options
{
    public struct VectorOptions
    {
        public bool snapping;
    }
}
