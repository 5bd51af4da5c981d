// Stand-in for DOTween's shortcut extensions on Transform and Component (plain stand-in of the Unity engine, written from the game's callers).
using DG.Tweening.Core;
using DG.Tweening.Plugins;
using DG.Tweening.Plugins.Options;
using UnityEngine;

namespace DG.Tweening
{
    public enum RotateMode
    {
        /// <summary>Each angle takes the short way round.</summary>
        Fast,
        /// <summary>The angles go from the start values to the end values as given.</summary>
        FastBeyond360
    }

    public static class ShortcutExtensions
    {
        /// <summary>Moves the transform's world position to endValue; snapping rounds to whole units.</summary>
        public static TweenerCore<Vector3> DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            VectorOptions options = new VectorOptions { snapping = snapping };
            TweenerCore<Vector3> t = new TweenerCore<Vector3>(() => target.position, v => target.position = v, endValue, duration,
                (a, b, f) => Vector3Plugin.Lerp(a, b, f, options));
            t.m_Target = target;
            return t;
        }

        /// <summary>Turns the transform's world euler angles to endValue.</summary>
        public static TweenerCore<Vector3> DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            TweenerCore<Vector3> t = new TweenerCore<Vector3>(() => target.eulerAngles, v => target.eulerAngles = v, endValue, duration, Vector3.LerpUnclamped);
            t.m_Target = target;
            if (mode == RotateMode.Fast)
            {
                // Start from the angles nearest to the end, so that each axis turns by at most 180 degrees.
                t.m_PrepareStart = (start, end) => end - new Vector3(Mathf.DeltaAngle(start.x, end.x), Mathf.DeltaAngle(start.y, end.y), Mathf.DeltaAngle(start.z, end.z));
            }
            return t;
        }

        /// <summary>Kills the tweens whose target is this component; returns how many.</summary>
        public static int DOKill(this Component target)
        {
            return DOTween.Kill(target);
        }
    }
}
