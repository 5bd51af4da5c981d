// Stand-in for UnityEngine.EventSystems (EventSystem, PointerEventData, RaycastResult, the pointer and drag handler
// interfaces): plain stand-in of the Unity engine, written from the game's callers. PointerInput sends the events.
using System;

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler
    {
    }

    public interface IPointerEnterHandler : IEventSystemHandler
    {
        void OnPointerEnter(PointerEventData eventData);
    }

    public interface IPointerExitHandler : IEventSystemHandler
    {
        void OnPointerExit(PointerEventData eventData);
    }

    public interface IPointerDownHandler : IEventSystemHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }

    public interface IPointerUpHandler : IEventSystemHandler
    {
        void OnPointerUp(PointerEventData eventData);
    }

    public interface IPointerClickHandler : IEventSystemHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }

    public interface IBeginDragHandler : IEventSystemHandler
    {
        void OnBeginDrag(PointerEventData eventData);
    }

    public interface IDragHandler : IEventSystemHandler
    {
        void OnDrag(PointerEventData eventData);
    }

    public interface IEndDragHandler : IEventSystemHandler
    {
        void OnEndDrag(PointerEventData eventData);
    }

    public struct RaycastResult
    {
        public GameObject gameObject;
    }

    public class BaseEventData
    {
        /// <summary>
        /// The event system argument is dropped here, while Unity's BaseEventData keeps it.
        /// </summary>
        public BaseEventData(EventSystem eventSystem)
        {
        }
    }

    public class PointerEventData : BaseEventData
    {
        public enum InputButton
        {
            Left = 0,
            Right = 1,
            Middle = 2
        }

        public Vector2 position;
        public Vector2 delta;
        public Vector2 pressPosition;
        public InputButton button;
        public bool dragging;
        public GameObject pointerPress;
        public GameObject pointerDrag;
        public RaycastResult pointerCurrentRaycast;
        public RaycastResult pointerPressRaycast;

        public PointerEventData(EventSystem eventSystem) : base(eventSystem)
        {
        }
    }

    public class EventSystem : MonoBehaviour
    {
        static EventSystem s_Current;
        [NonSerialized]
        GameObject m_Selected;

        /// <summary>The scene's EventSystem, or a plain one made on first use when the scene has none.</summary>
        public static EventSystem current
        {
            get
            {
                // Unity gives null when no EventSystem is enabled; this stub makes a detached one
                // instead.
                if (s_Current == null)
                    s_Current = new EventSystem();
                return s_Current;
            }
            set { s_Current = value; }
        }

        void OnEnable()
        {
            s_Current = this;
        }

        void OnDisable()
        {
            if (s_Current == this)
                s_Current = null;
        }

        public GameObject currentSelectedGameObject
        {
            get { return m_Selected; }
        }

        public void SetSelectedGameObject(GameObject selected)
        {
            // Only stores the object, while Unity also sends deselect and select events.
            m_Selected = selected;
        }

        /// <summary>True while a press made through PointerInput is held on a UI object.</summary>
        public bool IsPointerOverGameObject()
        {
            GameObject over = PointerInput.overObject;
            return over != null && over.activeInHierarchy;
        }

        public bool IsPointerOverGameObject(int pointerId)
        {
            // The pointer id is ignored, unlike Unity, which checks that pointer.
            return IsPointerOverGameObject();
        }
    }
}
