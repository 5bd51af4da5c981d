// Stand-in for DOTween's shortcut extensions on UI graphics (plain stand-in of the Unity engine, written from the game's callers).
using DG.Tweening.Core;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class ShortcutExtensions46
    {
        /// <summary>Fades the image's colour alpha to endValue.</summary>
        public static TweenerCore<float> DOFade(this Image target, float endValue, float duration)
        {
            TweenerCore<float> t = DOTween.To(() => target.color.a, a =>
            {
                Color c = target.color;
                c.a = a;
                target.color = c;
            }, endValue, duration);
            t.m_Target = target;
            return t;
        }
    }
}
