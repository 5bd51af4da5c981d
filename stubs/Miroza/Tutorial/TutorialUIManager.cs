// Working replacement of the maker's TutorialUIManager (Miroza.Tutorial): the tutorial layer under the page manager's
// canvas ("UIRoot/TutorialUI"), with the dialog "Switch/Tutorial" (its "Text" and "Next" button), the focus pointer,
// arrows and moving fingers; part of the replacement of the Miroza framework, written from the game's callers.
using System;
using System.Collections;
using System.Collections.Generic;
using Miroza.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Miroza.Tutorial
{
    public class TutorialUIManager : MonoBehaviour
    {
        static TutorialUIManager s_Instance;

        [NonSerialized]
        Transform m_Switch;
        [NonSerialized]
        GameObject m_Dialog;
        [NonSerialized]
        Text m_DialogText;
        [NonSerialized]
        GameObject m_Pointer;
        [NonSerialized]
        GameObject m_Mask;
        [NonSerialized]
        Coroutine m_PointerMove;
        [NonSerialized]
        Action m_OnNext;
        [NonSerialized]
        readonly Dictionary<GameObject, Coroutine> m_Moves = new Dictionary<GameObject, Coroutine>();

        /// <summary>The tutorial layer, made under the page manager's canvas the first time.</summary>
        public static TutorialUIManager Instance
        {
            get
            {
                if (s_Instance == null)
                {
                    GameObject go = NewUI("TutorialUI", PageManager.Instance.transform);
                    s_Instance = go.AddComponent<TutorialUIManager>();
                    s_Instance.Build();
                }
                return s_Instance;
            }
        }

        /// <summary>The object that holds everything the tutorial shows; Show and Hide switch it.</summary>
        public Transform SwitchTransform
        {
            get { return m_Switch; }
        }

        static GameObject NewUI(string name, Transform parent)
        {
            GameObject go = new GameObject(name);
            go.transform.SetParent(parent, false);
            return go;
        }

        static void Stretch(GameObject go)
        {
            RectTransform rt = (RectTransform)go.transform;
            rt.anchorMin = Vector2.zero;
            rt.anchorMax = Vector2.one;
            rt.sizeDelta = Vector2.zero;
        }

        void Build()
        {
            Stretch(gameObject);
            m_Switch = NewUI("Switch", transform).transform;
            Stretch(m_Switch.gameObject);

            m_Mask = NewUI("Mask", m_Switch);
            Stretch(m_Mask);
            Image maskImage = m_Mask.AddComponent<Image>();
            maskImage.color = new Color(0f, 0f, 0f, 0.5f);
            maskImage.raycastTarget = false;
            m_Mask.SetActive(false);

            m_Pointer = NewUI("Pointer", m_Switch);
            m_Pointer.AddComponent<Image>().raycastTarget = false;
            m_Pointer.SetActive(false);

            m_Dialog = NewUI("Tutorial", m_Switch);
            RectTransform dialogRect = (RectTransform)m_Dialog.transform;
            dialogRect.anchorMin = new Vector2(0.1f, 0f);
            dialogRect.anchorMax = new Vector2(0.9f, 0f);
            dialogRect.pivot = new Vector2(0.5f, 0f);
            dialogRect.sizeDelta = new Vector2(0f, 240f);
            m_Dialog.AddComponent<Image>();
            GameObject text = NewUI("Text", m_Dialog.transform);
            Stretch(text);
            m_DialogText = text.AddComponent<Text>();
            GameObject next = NewUI("Next", m_Dialog.transform);
            RectTransform nextRect = (RectTransform)next.transform;
            nextRect.anchorMin = new Vector2(1f, 0f);
            nextRect.anchorMax = new Vector2(1f, 0f);
            nextRect.pivot = new Vector2(1f, 0f);
            nextRect.sizeDelta = new Vector2(120f, 80f);
            next.AddComponent<Image>();
            next.AddComponent<Button>().onClick.AddListener(OnNextClick);
            m_Dialog.SetActive(false);
        }

        /// <summary>Shows the tutorial layer, on top of the pages.</summary>
        public void Show()
        {
            transform.SetAsLastSibling();
            m_Switch.gameObject.SetActive(true);
        }

        /// <summary>Hides the tutorial layer (a paused game does); what it holds stays.</summary>
        public void Hide()
        {
            m_Switch.gameObject.SetActive(false);
        }

        /// <summary>Shows the dialog with the text; onNext is called once when the player clicks "Next" (shown only with an onNext).</summary>
        public void ShowDialog(string text, Action onNext)
        {
            transform.SetAsLastSibling();
            m_DialogText.text = text;
            m_OnNext = onNext;
            m_Dialog.transform.Find("Next").gameObject.SetActive(onNext != null);
            m_Dialog.SetActive(true);
        }

        public void HideDialog()
        {
            m_OnNext = null;
            m_Dialog.SetActive(false);
        }

        void OnNextClick()
        {
            Action onNext = m_OnNext;
            HideDialog();
            if (onNext != null)
                onNext();
        }

        static float CanvasScale(Canvas canvas)
        {
            return canvas == null ? 1f : canvas.transform.localScale.x;
        }

        // The way an arrow or pointer turned by angle degrees points (0: down, at what is below it).
        static Vector3 PointDirection(float angle)
        {
            return Quaternion.Euler(0f, 0f, angle) * Vector3.down;
        }

        static Vector3 Center(Transform target)
        {
            RectTransform rt = target as RectTransform;
            if (rt == null)
                return target.position;
            Vector3[] corners = new Vector3[4];
            rt.GetWorldCorners(corners);
            return (corners[0] + corners[2]) * 0.5f;
        }

        /// <summary>
        /// Puts an arrow turned by angle next to the target, moving to and fro by moveRange pixels of the canvas, and
        /// adds it to arrows (the caller destroys it).
        /// </summary>
        public void ArrowAnimation(Transform target, Canvas canvas, float moveRange, float angle, List<GameObject> arrows)
        {
            GameObject arrow = NewUI("Arrow", m_Switch);
            arrow.AddComponent<Image>().raycastTarget = false;
            arrow.transform.localEulerAngles = new Vector3(0f, 0f, angle);
            arrows.Add(arrow);
            StartCoroutine(Bob(arrow.transform, target, PointDirection(angle), moveRange * CanvasScale(canvas)));
        }

        // Keeps the object pointing at the target from range away along the direction, bobbing half a second each way.
        IEnumerator Bob(Transform mover, Transform target, Vector3 direction, float range)
        {
            float time = 0f;
            while (mover != null && target != null)
            {
                float back = range > 0f ? Mathf.PingPong(time * 2f, 1f) * range : 0f;
                mover.position = Center(target) - direction * back;
                time += Time.unscaledDeltaTime;
                yield return null;
            }
        }

        /// <summary>
        /// Moves the object from one point to the other at speed (the part of the way per second), starting over at the
        /// end, or back and forth with pingPong, until it is destroyed or moved again.
        /// </summary>
        public void GameObjectMove(GameObject go, Vector2 from, Vector2 to, float speed, bool pingPong)
        {
            Coroutine running;
            if (m_Moves.TryGetValue(go, out running))
                StopCoroutine(running);
            go.transform.position = from;
            m_Moves[go] = StartCoroutine(Move(go, from, to, speed, pingPong));
        }

        IEnumerator Move(GameObject go, Vector2 from, Vector2 to, float speed, bool pingPong)
        {
            float progress = 0f;
            bool forward = true;
            while (go != null)
            {
                yield return null;
                if (go == null)
                    break;
                progress += (forward ? 1f : -1f) * speed * Time.deltaTime;
                if (progress >= 1f)
                {
                    if (pingPong)
                    {
                        progress = 1f;
                        forward = false;
                    }
                    else
                        progress = 0f;
                }
                else if (progress <= 0f)
                {
                    progress = 0f;
                    forward = true;
                }
                go.transform.position = Vector2.Lerp(from, to, progress);
            }
            m_Moves.Remove(go);
        }

        /// <summary>
        /// Shows the pointer on the target, turned by angle, moving to and fro by moveRange pixels when isMove, over a
        /// dark mask when showMask.
        /// </summary>
        public void ShowFocusPointer(RectTransform target, Canvas canvas, float angle, bool isMove, float moveRange, bool showMask)
        {
            HideFocusPointer();
            transform.SetAsLastSibling();
            m_Mask.SetActive(showMask);
            m_Pointer.SetActive(true);
            m_Pointer.transform.localEulerAngles = new Vector3(0f, 0f, angle);
            m_PointerMove = StartCoroutine(Bob(m_Pointer.transform, target, PointDirection(angle), isMove ? moveRange * CanvasScale(canvas) : 0f));
        }

        public void HideFocusPointer()
        {
            if (m_PointerMove != null)
                StopCoroutine(m_PointerMove);
            m_PointerMove = null;
            m_Pointer.SetActive(false);
            m_Mask.SetActive(false);
        }

        void OnDestroy()
        {
            if (s_Instance == this)
                s_Instance = null;
        }
    }
}
