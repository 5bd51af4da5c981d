// Stand-in for DOTween's TweenSettingsExtensions: settings and callbacks of a tween (plain stand-in of the Unity engine, written from the game's callers).
using UnityEngine;

namespace DG.Tweening
{
    public static class TweenSettingsExtensions
    {
        /// <summary>The stand-in moves every ease linearly.</summary>
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            return t;
        }

        /// <summary>Waits this many seconds before the tween starts (and reads its start value).</summary>
        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            if (t != null && !t.m_Started)
                t.m_Delay = Mathf.Max(0f, delay);
            return t;
        }

        /// <summary>Called once when the tween reaches its end.</summary>
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            if (t != null)
                t.m_OnComplete = action;
            return t;
        }
    }
}
