// Stand-in for UnityEngine.UI.ScrollRect: plain stand-in of the Unity engine, written from the game's callers.
// A drag moves the content along the enabled axes; at its end the content springs back within its scroll range
// (the content's size beyond the viewport's), as Unity's elastic movement does, at once.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ScrollRect : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        [Serializable]
        public class ScrollRectEvent : UnityEvent<Vector2>
        {
        }

        public RectTransform content;
        public RectTransform viewport;
        public bool horizontal = true;
        public bool vertical = true;
        public ScrollRectEvent onValueChanged = new ScrollRectEvent();
        // Where the content is in its scroll range, (0, 1) = left, top; onValueChanged passes it.
        [SerializeField]
        Vector2 m_NormalizedPosition = new Vector2(0f, 1f);
        // The content's position at normalized (0, 1), worked out when a drag begins.
        [NonSerialized]
        Vector2 m_Origin;

        // How far the content can scroll along each axis.
        Vector2 Range()
        {
            Rect view = (viewport != null ? viewport : (RectTransform)transform).rect;
            return new Vector2(Mathf.Max(0f, content.rect.width - view.width), Mathf.Max(0f, content.rect.height - view.height));
        }

        public virtual void OnBeginDrag(PointerEventData eventData)
        {
            if (content == null)
                return;
            Vector2 range = Range();
            m_Origin = content.anchoredPosition + new Vector2(m_NormalizedPosition.x * range.x, -(1f - m_NormalizedPosition.y) * range.y);
        }

        public virtual void OnDrag(PointerEventData eventData)
        {
            if (content == null)
                return;
            content.anchoredPosition += new Vector2(horizontal ? eventData.delta.x : 0f, vertical ? eventData.delta.y : 0f);
            onValueChanged.Invoke(m_NormalizedPosition);
        }

        public virtual void OnEndDrag(PointerEventData eventData)
        {
            if (content == null)
                return;
            Vector2 range = Range();
            Vector2 p = content.anchoredPosition;
            p.x = Mathf.Clamp(p.x, m_Origin.x - range.x, m_Origin.x);
            p.y = Mathf.Clamp(p.y, m_Origin.y, m_Origin.y + range.y);
            content.anchoredPosition = p;
            Vector2 n = m_NormalizedPosition;
            if (range.x > 0f)
                n.x = (m_Origin.x - p.x) / range.x;
            if (range.y > 0f)
                n.y = 1f - (p.y - m_Origin.y) / range.y;
            m_NormalizedPosition = n;
            onValueChanged.Invoke(n);
        }
    }
}
