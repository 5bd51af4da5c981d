// Stand-in for DOTween's TweenSettingsExtensions and TweenExtensions: settings, callbacks and control of a tween (plain stand-in of the Unity engine, written from the game's callers).
using UnityEngine;

namespace DG.Tweening
{
    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            if (t != null)
                t.m_Ease = ease;
            return t;
        }

        /// <summary>Waits this many seconds before the tween starts (and reads its start value).</summary>
        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            if (t != null && !t.m_Started)
                t.m_Delay = Mathf.Max(0f, delay);
            return t;
        }

        /// <summary>Loops: -1 is infinite, 0 or 1 play once.</summary>
        public static T SetLoops<T>(this T t, int loops) where T : Tween
        {
            if (t != null && !t.m_Started)
                t.m_Loops = loops < 0 ? -1 : Mathf.Max(1, loops);
            return t;
        }

        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
        {
            if (t != null && !t.m_Started)
                t.m_LoopType = loopType;
            return SetLoops(t, loops);
        }

        /// <summary>true: the tween runs on unscaled time (it goes on while Time.timeScale is 0).</summary>
        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween
        {
            if (t != null)
                t.m_Unscaled = isIndependentUpdate;
            return t;
        }

        public static T SetAutoKill<T>(this T t, bool autoKillOnCompletion = true) where T : Tween
        {
            if (t != null)
                t.m_AutoKill = autoKillOnCompletion;
            return t;
        }

        public static T SetId<T>(this T t, object id) where T : Tween
        {
            if (t != null)
                t.m_Id = id;
            return t;
        }

        public static T SetTarget<T>(this T t, object target) where T : Tween
        {
            if (t != null)
                t.m_Target = target;
            return t;
        }

        public static T OnStart<T>(this T t, TweenCallback action) where T : Tween
        {
            if (t != null)
                t.m_OnStart = action;
            return t;
        }

        public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween
        {
            if (t != null)
                t.m_OnUpdate = action;
            return t;
        }

        /// <summary>Called once when the tween reaches its end (also when killed with complete).</summary>
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            if (t != null)
                t.m_OnComplete = action;
            return t;
        }

        public static T OnKill<T>(this T t, TweenCallback action) where T : Tween
        {
            if (t != null)
                t.m_OnKill = action;
            return t;
        }
    }

    public static class TweenExtensions
    {
        /// <summary>Stops the tween for good; with complete it first jumps to the end and calls OnComplete.</summary>
        public static void Kill(this Tween t, bool complete = false)
        {
            if (t != null)
                t.DoKill(complete);
        }

        /// <summary>Jumps to the end, calls OnComplete and, with autoKill, kills the tween.</summary>
        public static void Complete(this Tween t)
        {
            if (t != null)
                t.DoComplete();
        }

        public static T Pause<T>(this T t) where T : Tween
        {
            if (t != null && t.m_Active && t.m_Parent == null)
                t.m_Playing = false;
            return t;
        }

        public static T Play<T>(this T t) where T : Tween
        {
            if (t != null && t.m_Active && t.m_Parent == null)
                t.m_Playing = true;
            return t;
        }

        public static bool IsActive(this Tween t)
        {
            return t != null && t.m_Active;
        }

        public static bool IsPlaying(this Tween t)
        {
            return t != null && t.m_Active && t.m_Playing && !t.m_Completed;
        }

        /// <summary>A yield instruction for a coroutine: it waits until the tween completes or is killed.</summary>
        public static CustomYieldInstruction WaitForCompletion(this Tween t)
        {
            if (t == null)
                return null;
            return new Tween.Waiter(t);
        }
    }
}
