// The pointer dispatcher of the plain stand-in of the Unity engine (Unity's input module and ExecuteEvents):
// the player's click/press/drag/release/type commands become UI events on the target and up its parents.
using System;
using System.Collections.Generic;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    public static class PointerInput
    {
        static GameObject s_Pressed;
        static PointerEventData s_Data;

        /// <summary>The UI object under a held press (what a GraphicRaycaster reports), null otherwise.</summary>
        public static GameObject overObject { get; private set; }

        /// <summary>False for a missing or inactive object, one under a CanvasGroup that is not interactable or
        /// does not block raycasts, or one whose Selectable is not interactable.</summary>
        public static bool CanUse(GameObject target)
        {
            if (target == null || !target.activeInHierarchy)
                return false;
            for (Transform t = target.transform; t != null; t = t.parent)
            {
                foreach (CanvasGroup g in t.GetComponents<CanvasGroup>())
                {
                    if (g.enabled && (!g.interactable || !g.blocksRaycasts))
                        return false;
                }
            }
            Selectable s = target.GetComponentInParent<Selectable>();
            return s == null || !s.enabled || s.IsInteractable();
        }

        /// <summary>A touch on the target: enter, down, up, click, exit. Refused (false) when CanUse is false.</summary>
        public static bool Click(GameObject target)
        {
            if (!CanUse(target))
                return false;
            Vector2 at = target.transform.position;
            Press(target, at);
            Release(at);
            return true;
        }

        /// <summary>Presses on the target (null: on no UI object, which clears the selection).</summary>
        public static void Press(GameObject target, Vector2 screenPos)
        {
            EventSystem es = EventSystem.current;
            s_Data = new PointerEventData(es) { position = screenPos, pressPosition = screenPos };
            s_Data.pointerCurrentRaycast = s_Data.pointerPressRaycast = new RaycastResult { gameObject = target };
            s_Pressed = target != null && target.activeInHierarchy ? target : null;
            overObject = s_Pressed;
            // As Unity's input module: a press away from the selected object deselects it; a Selectable selects itself on down.
            Selectable sel = s_Pressed == null ? null : s_Pressed.GetComponentInParent<Selectable>();
            if (sel == null || es.currentSelectedGameObject != sel.gameObject)
                es.SetSelectedGameObject(null);
            if (s_Pressed == null)
                return;
            for (Transform t = s_Pressed.transform; t != null; t = t.parent)
                Execute<IPointerEnterHandler>(t.gameObject, h => h.OnPointerEnter(s_Data));
            s_Data.pointerPress = ExecuteHierarchy<IPointerDownHandler>(h => h.OnPointerDown(s_Data));
        }

        /// <summary>Moves a held press: begin drag on the first move, then drag.</summary>
        public static void Drag(Vector2 screenPos)
        {
            if (s_Data == null)
                return;
            s_Data.delta = screenPos - s_Data.position;
            s_Data.position = screenPos;
            if (!s_Data.dragging)
            {
                s_Data.dragging = true;
                s_Data.pointerDrag = ExecuteHierarchy<IBeginDragHandler>(h => h.OnBeginDrag(s_Data));
            }
            ExecuteHierarchy<IDragHandler>(h => h.OnDrag(s_Data));
        }

        /// <summary>Ends a held press: up, end drag if it dragged, click if it did not, exit.</summary>
        public static void Release(Vector2 screenPos)
        {
            PointerEventData data = s_Data;
            if (data == null)
                return;
            data.delta = screenPos - data.position;
            data.position = screenPos;
            ExecuteHierarchy<IPointerUpHandler>(h => h.OnPointerUp(data));
            if (data.dragging)
                ExecuteHierarchy<IEndDragHandler>(h => h.OnEndDrag(data));
            else
                ExecuteHierarchy<IPointerClickHandler>(h => h.OnPointerClick(data));
            for (Transform t = s_Pressed == null ? null : s_Pressed.transform; t != null; t = t.parent)
                Execute<IPointerExitHandler>(t.gameObject, h => h.OnPointerExit(data));
            s_Pressed = null;
            s_Data = null;
            overObject = null;
        }

        /// <summary>Types into the target's InputField: sets its text (onValueChanged) and ends the edit (onEndEdit).</summary>
        public static bool Type(GameObject target, string text)
        {
            InputField field = target == null ? null : target.GetComponent<InputField>();
            if (field == null || !CanUse(target))
                return false;
            EventSystem.current.SetSelectedGameObject(target);
            field.text = text;
            field.onEndEdit.Invoke(field.text);
            return true;
        }

        // ExecuteEvents.ExecuteHierarchy: the first object up from the pressed one with a handler of that kind gets it.
        static GameObject ExecuteHierarchy<T>(Action<T> call) where T : class, IEventSystemHandler
        {
            for (Transform t = s_Pressed == null ? null : s_Pressed.transform; t != null; t = t.parent)
            {
                if (Execute(t.gameObject, call))
                    return t.gameObject;
            }
            return null;
        }

        // ExecuteEvents.Execute: every active and enabled handler of that kind on the object.
        static bool Execute<T>(GameObject go, Action<T> call) where T : class, IEventSystemHandler
        {
            List<T> handlers = new List<T>();
            foreach (Component c in go.GetComponents<Component>())
            {
                if (c is T h && (!(c is Behaviour b) || b.isActiveAndEnabled))
                    handlers.Add(h);
            }
            foreach (T h in handlers)
                call(h);
            return handlers.Count > 0;
        }
    }
}
