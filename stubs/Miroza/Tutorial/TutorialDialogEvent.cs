// The framework's dialog step (Miroza.Tutorial): shows a text from LocalizationConfig by id, or a literal text, in the
// TutorialUIManager's dialog and ends when the player clicks "Next" (or after "time" seconds, or on a tap anywhere on the
// screen, when set); part of the replacement of the Miroza framework.
using System;
using System.Collections;
using UnityEngine;

namespace Miroza.Tutorial
{
    public class TutorialDialogEvent : TutorialEvent
    {
        [Json("id", "", "文本ID (LocalizationConfig)")]
        public int _textId;
        [Json("text", "", "文本 (有则不用ID)")]
        public string _text = string.Empty;
        [Json("time", "", "自动关闭秒数 (0: 点击关闭)")]
        public float _time;
        [Json("tap", "", "点击屏幕任意处关闭")]
        public bool _tap;

        Coroutine m_AutoClose;
        Coroutine m_TapClose;

        public override void Init(TutorialManager manager, Action<TutorialEvent> shootEvent)
        {
            base.Init(manager, shootEvent);
            string text = string.IsNullOrEmpty(_text) ? LocalizationConfig.Instance.GetStringById(_textId) : _text;
            TutorialUIManager.Instance.ShowDialog(text, Shoot);
            if (_time > 0f)
                m_AutoClose = TutorialUIManager.Instance.StartCoroutine(AutoClose());
            if (_tap)
                m_TapClose = TutorialUIManager.Instance.StartCoroutine(TapClose());
        }

        IEnumerator AutoClose()
        {
            yield return new WaitForSeconds(_time);
            m_AutoClose = null;
            Shoot();
        }

        // A touch released on the screen (after the frame the dialog came in) ends the step.
        IEnumerator TapClose()
        {
            do
                yield return null;
            while (!InputUtils.OnReleased(0));
            m_TapClose = null;
            Shoot();
        }

        public override void Cancel()
        {
            if (m_AutoClose != null)
                TutorialUIManager.Instance.StopCoroutine(m_AutoClose);
            m_AutoClose = null;
            if (m_TapClose != null)
                TutorialUIManager.Instance.StopCoroutine(m_TapClose);
            m_TapClose = null;
            TutorialUIManager.Instance.HideDialog();
        }
    }
}
