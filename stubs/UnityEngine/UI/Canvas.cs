// Stand-in for UnityEngine's Canvas, CanvasGroup and RenderMode and UnityEngine.UI's CanvasScaler and GraphicRaycaster:
// plain stand-in of the Unity engine, written from the game's callers.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public enum RenderMode
    {
        ScreenSpaceOverlay = 0,
        ScreenSpaceCamera = 1,
        WorldSpace = 2
    }

    public sealed class Canvas : Behaviour
    {
        public RenderMode renderMode;
        public int sortingOrder;
    }

    public sealed class CanvasGroup : Behaviour
    {
        [SerializeField]
        float m_Alpha = 1f;
        public bool interactable = true;
        public bool blocksRaycasts = true;

        public float alpha
        {
            get { return m_Alpha; }
            set { m_Alpha = Mathf.Clamp01(value); }
        }
    }
}

namespace UnityEngine.UI
{
    /// <summary>Scales its root canvas with the screen size, as Unity's "Scale With Screen Size" mode: the canvas sits at
    /// the screen's centre with a scale s and a size of screen / s, so that UI world positions are screen pixels.</summary>
    [RequireComponent(typeof(Canvas))]
    public class CanvasScaler : MonoBehaviour
    {
        public enum ScreenMatchMode
        {
            MatchWidthOrHeight = 0,
            Expand = 1,
            Shrink = 2
        }

        public Vector2 referenceResolution = new Vector2(800f, 600f);
        public ScreenMatchMode screenMatchMode;
        public float matchWidthOrHeight;

        void OnEnable()
        {
            Handle();
        }

        void Update()
        {
            Handle();
        }

        void Handle()
        {
            Canvas canvas = GetComponent<Canvas>();
            if (canvas == null || canvas.renderMode == RenderMode.WorldSpace)
                return;
            if (transform.parent != null && transform.parent.GetComponentInParent<Canvas>() != null)
                return;
            float w = Screen.width / referenceResolution.x, h = Screen.height / referenceResolution.y;
            float s;
            if (screenMatchMode == ScreenMatchMode.Expand)
                s = Mathf.Min(w, h);
            else if (screenMatchMode == ScreenMatchMode.Shrink)
                s = Mathf.Max(w, h);
            else
                s = Mathf.Pow(2f, Mathf.Lerp(Mathf.Log(w, 2f), Mathf.Log(h, 2f), matchWidthOrHeight));
            RectTransform rt = (RectTransform)transform;
            rt.localScale = new Vector3(s, s, s);
            rt.sizeDelta = new Vector2(Screen.width / s, Screen.height / s);
            rt.position = new Vector3(Screen.width * rt.pivot.x, Screen.height * rt.pivot.y, rt.position.z);
        }
    }

    /// <summary>Reports the UI object under a held press (PointerInput.overObject) when it lies under this canvas.</summary>
    [RequireComponent(typeof(Canvas))]
    public class GraphicRaycaster : MonoBehaviour
    {
        public void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
        {
            GameObject over = PointerInput.overObject;
            if (isActiveAndEnabled && over != null && over.activeInHierarchy && over.transform.IsChildOf(transform))
                resultAppendList.Add(new RaycastResult { gameObject = over });
        }
    }
}
