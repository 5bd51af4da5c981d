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

        public static TweenerCore<Vector2> To(DOGetter<Vector2> getter, DOSetter<Vector2> setter, Vector2 endValue, float duration)
        {
            return new TweenerCore<Vector2>(getter, setter, endValue, duration, Vector2.LerpUnclamped);
        }

        public static TweenerCore<Vector3> To(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration)
        {
            return new TweenerCore<Vector3>(getter, setter, endValue, duration, Vector3Plugin.Lerp);
        }

        public static TweenerCore<Color> To(DOGetter<Color> getter, DOSetter<Color> setter, Color endValue, float duration)
        {
            return new TweenerCore<Color>(getter, setter, endValue, duration, Color.LerpUnclamped);
        }

        public static Sequence Sequence()
        {
            return new Sequence();
        }

        /// <summary>Kills the tweens whose target or id is the given object; returns how many.</summary>
        public static int Kill(object targetOrId, bool complete = false)
        {
            if (targetOrId == null)
                return 0;
            return TweenManager.KillWhere(t => ReferenceEquals(t.m_Target, targetOrId) || Equals(t.m_Id, targetOrId), complete);
        }

        public static int KillAll(bool complete = false)
        {
            return TweenManager.KillWhere(t => true, complete);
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

        internal static int KillWhere(Func<Tween, bool> match, bool complete)
        {
            int count = 0;
            foreach (Tween t in s_Tweens.ToArray())
            {
                if (t.m_Active && match(t))
                {
                    t.DoKill(complete);
                    count++;
                }
            }
            return count;
        }

        static void Update(float scaledDt, float unscaledDt)
        {
            foreach (Tween t in s_Tweens.ToArray())
            {
                if (t.m_Active && t.m_Parent == null)
                    t.Tick(scaledDt, unscaledDt);
            }
        }
    }
}

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();

    public delegate void DOSetter<in T>(T value);

    /// <summary>Tweens one value from what the getter reads at start to the end value, through the setter.</summary>
    public class TweenerCore<T> : Tweener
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

        internal override void Apply(float position, int loop, bool forward)
        {
            float f = m_Duration > 0f ? Mathf.Clamp01(position / m_Duration) : 1f;
            if (m_LoopType == LoopType.Incremental)
                f += loop;
            m_Setter(m_Lerp(m_StartValue, m_EndValue, f));
        }
    }
}

namespace DG.Tweening.Plugins
{
    public static class Vector3Plugin
    {
        public static Vector3 Lerp(Vector3 from, Vector3 to, float t)
        {
            return Vector3.LerpUnclamped(from, to, t);
        }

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
