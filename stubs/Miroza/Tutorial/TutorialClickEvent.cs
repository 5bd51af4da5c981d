// The framework's wait-for-click step (Miroza.Tutorial): points at the UI object at "path" (under the UI root, or a
// full scene path) and ends when the player clicks it; part of the replacement of the Miroza framework.
using System;
using Miroza.UI;
using UnityEngine;

namespace Miroza.Tutorial
{
    public class TutorialClickEvent : TutorialEvent
    {
        [Json("path", "", "对象路径 (UIRoot下)")]
        public string _path = string.Empty;
        [Json("ptr", "", "显示指针")]
        public bool _enablePointer = true;
        [Json("agl", "ptr", "指针角度")]
        public float _pointerAngle;
        [Json("range", "ptr", "移动幅度(单位:像素)")]
        public float _moveRange = 20f;

        UGUIEventListener m_Listener;

        public override void Init(TutorialManager manager, Action<TutorialEvent> shootEvent)
        {
            base.Init(manager, shootEvent);
            Transform target = PageManager.Instance.transform.Find(_path);
            if (target == null)
            {
                GameObject found = GameObject.Find(_path);
                target = found == null ? null : found.transform;
            }
            if (target == null)
            {
                LogManager.LogWarning("Tutorial: no object to click at " + _path);
                Shoot();
                return;
            }
            m_Listener = UGUIEventListener.Get(target.gameObject);
            m_Listener.onClick += OnClick;
            if (_enablePointer)
                TutorialUIManager.Instance.ShowFocusPointer((RectTransform)target, PageManager.Instance.GetComponent<Canvas>(), _pointerAngle, true, _moveRange, false);
        }

        void OnClick(GameObject go)
        {
            Shoot();
        }

        public override void Cancel()
        {
            if (m_Listener != null)
                m_Listener.onClick -= OnClick;
            m_Listener = null;
            if (_enablePointer)
                TutorialUIManager.Instance.HideFocusPointer();
        }
    }
}
