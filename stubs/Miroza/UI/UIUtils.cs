// Working replacement of the maker's UI helpers (Miroza.UI), written from the game's callers.
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Miroza.UI
{
    public static class UIUtils
    {
        static Transform Find(string path, Transform root)
        {
            Transform t = root.Find(path);
            if (t == null)
                Debug.LogError("UIUtils: no " + path + " under " + root.name);
            return t;
        }

        /// <summary>Adds the action to the click of the button at the path under root (a Button is added if it has none).</summary>
        public static Button RegisterButton(string path, UnityAction action, Transform root)
        {
            Transform t = Find(path, root);
            if (t == null)
                return null;
            Button button = t.GetComponent<Button>() ?? t.gameObject.AddComponent<Button>();
            button.onClick.AddListener(action);
            return button;
        }

        public static void RemoveOnClickListeners(string path, Transform root)
        {
            Transform t = Find(path, root);
            Button button = t == null ? null : t.GetComponent<Button>();
            if (button != null)
                button.onClick.RemoveAllListeners();
        }

        public static void SetText(string path, string text, Transform root)
        {
            Transform t = Find(path, root);
            if (t != null)
                t.GetComponent<Text>().text = text;
        }

        public static void DestroyChildren(Transform parent)
        {
            foreach (Transform child in parent)
                Object.Destroy(child.gameObject);
        }

        /// <summary>True while the pointer is on a UI object.</summary>
        public static bool IsClickUI()
        {
            return EventSystem.current.IsPointerOverGameObject();
        }

        public static Vector3 GetCenterPosInWorldFromRectTf(Transform rectTransform, float scale)
        {
            RectTransform rt = (RectTransform)rectTransform;
            return rt.TransformPoint(rt.rect.center);
        }
    }
}
