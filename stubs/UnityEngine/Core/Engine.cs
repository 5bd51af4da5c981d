// The frame loop of the plain stand-in of the Unity engine: scene objects, message calls, coroutines, invokes, destroys.
// The player (stubs/UnityPlayer) calls Engine.Step once a frame; tests do the same in-process.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Engine
    {
        static readonly List<GameObject> s_Roots = new List<GameObject>();
        static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        static readonly List<InvokeEntry> s_Invokes = new List<InvokeEntry>();
        static readonly List<KeyValuePair<float, Object>> s_Destroys = new List<KeyValuePair<float, Object>>();
        static readonly ConcurrentQueue<Action> s_NextFrame = new ConcurrentQueue<Action>();
        static float s_FixedAccumulator;

        /// <summary>Called once per fixed step after FixedUpdate (physics).</summary>
        public static event Action<float> onFixedStep;
        /// <summary>Called once per frame after coroutines with the delta time (tweens).</summary>
        public static event Action<float> onTweenUpdate;
        /// <summary>Called at the start of each frame, before FixedUpdate (input).</summary>
        public static event Action onFrameStart;
        /// <summary>Called when the scene's objects are unloaded.</summary>
        public static event Action onSceneUnload;

        class InvokeEntry
        {
            public MonoBehaviour target;
            public string method;
            public float time;
            public float repeat;
        }

        public static void RunNextFrame(Action action)
        {
            s_NextFrame.Enqueue(action);
        }

        internal static void AddRoot(GameObject go)
        {
            if (!s_Roots.Contains(go))
                s_Roots.Add(go);
        }

        internal static void RemoveRoot(GameObject go)
        {
            s_Roots.Remove(go);
        }

        internal static int RootIndex(GameObject go)
        {
            return s_Roots.IndexOf(go);
        }

        public static GameObject[] Roots()
        {
            return s_Roots.Where(g => !g.m_Destroyed).ToArray();
        }

        public static List<GameObject> AllSceneObjects()
        {
            List<GameObject> all = new List<GameObject>();
            foreach (GameObject root in s_Roots.ToArray())
                Collect(root.transform, all);
            return all;
        }

        static void Collect(Transform t, List<GameObject> all)
        {
            if (t.m_Destroyed)
                return;
            all.Add(t.gameObject);
            foreach (Transform child in t.m_Children.ToArray())
                Collect(child, all);
        }

        // An object built outside the scene (a prefab or a layout) enters it: messages start for its active part.
        public static void MarkInScene(params GameObject[] gos)
        {
            foreach (GameObject go in gos)
            {
                List<GameObject> tree = new List<GameObject>();
                Collect(go.transform, tree);
                foreach (GameObject g in tree)
                    g.m_InScene = true;
                if (go.transform.parent == null)
                    AddRoot(go);
            }
            foreach (GameObject go in gos)
            {
                if (go.activeInHierarchy)
                    Activate(go);
            }
        }

        internal static void Activate(GameObject go)
        {
            if (!go.m_ActiveSelf || go.m_Destroyed)
                return;
            foreach (Component c in go.m_Components.ToArray())
            {
                if (!go.activeInHierarchy)
                    return;
                Awaken(c);
            }
            foreach (Transform child in go.transform.m_Children.ToArray())
                Activate(child.gameObject);
        }

        internal static void Awaken(Component c)
        {
            if (c.m_Destroyed)
                return;
            if (!c.m_Awoken)
            {
                c.m_Awoken = true;
                if (c is MonoBehaviour)
                    Messages.Call(c, "Awake", null);
            }
            if (c is Behaviour b && b.enabled && c.gameObject.activeInHierarchy)
                CallEnable(b);
        }

        internal static void CallEnable(Behaviour b)
        {
            if (b.m_EnableCalled)
                return;
            b.m_EnableCalled = true;
            if (b is MonoBehaviour)
                Messages.Call(b, "OnEnable", null);
        }

        internal static void CallDisable(Behaviour b)
        {
            if (!b.m_EnableCalled)
                return;
            b.m_EnableCalled = false;
            if (b is MonoBehaviour)
                Messages.Call(b, "OnDisable", null);
        }

        internal static void Deactivate(GameObject go)
        {
            foreach (Transform child in go.transform.m_Children.ToArray())
            {
                if (child.gameObject.m_ActiveSelf)
                    Deactivate(child.gameObject);
            }
            foreach (Component c in go.m_Components.ToArray())
            {
                if (c is Behaviour b)
                    CallDisable(b);
                if (c is MonoBehaviour mb)
                    StopCoroutines(mb, r => true);
            }
        }

        internal static void DestroyLater(Object obj, float delay)
        {
            s_Destroys.Add(new KeyValuePair<float, Object>(Time.time + delay, obj));
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.m_Destroyed)
                return;
            GameObject go = obj as GameObject;
            if (go != null)
            {
                foreach (Transform child in go.transform.m_Children.ToArray())
                    DestroyNow(child.gameObject);
                foreach (Component c in go.m_Components.ToArray())
                    DestroyComponent(c);
                go.transform.DetachForDestroy();
                go.m_Destroyed = true;
                return;
            }
            Component comp = obj as Component;
            if (comp != null)
            {
                // Destroying a Transform is silently ignored in this stub; Unity logs an error
                // saying the Transform can't be destroyed and that Destroy should be called on the
                // game object instead.
                if (comp is Transform)
                    return;
                DestroyComponent(comp);
                comp.gameObject.m_Components.Remove(comp);
                return;
            }
            obj.m_Destroyed = true;
        }

        static void DestroyComponent(Component c)
        {
            if (c.m_Destroyed)
                return;
            if (c is Behaviour b)
                CallDisable(b);
            if (c is MonoBehaviour mb)
            {
                StopCoroutines(mb, r => true);
                CancelInvoke(mb, null);
                if (c.m_Awoken)
                    Messages.Call(c, "OnDestroy", null);
            }
            c.m_Destroyed = true;
        }

        /// <summary>Destroys every scene object but those kept by DontDestroyOnLoad.</summary>
        public static void UnloadScene()
        {
            if (onSceneUnload != null)
                onSceneUnload();
            foreach (GameObject root in s_Roots.ToArray())
            {
                if (!root.m_DontDestroy)
                    DestroyNow(root);
            }
        }

        /// <summary>Forgets everything: a fresh start for the player or a test.</summary>
        public static void Reset()
        {
            foreach (GameObject root in s_Roots.ToArray())
                DestroyNow(root);
            s_Roots.Clear();
            s_Coroutines.Clear();
            s_Invokes.Clear();
            s_Destroys.Clear();
            while (s_NextFrame.TryDequeue(out Action a))
            {
            }
            s_FixedAccumulator = 0f;
            Time.Reset();
        }

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine c = new Coroutine(owner, routine);
            s_Coroutines.Add(c);
            c.Advance();
            return c;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> match)
        {
            foreach (Coroutine c in s_Coroutines.ToArray())
            {
                if (c.m_Owner == owner && match(c))
                    c.Stop();
            }
        }

        static void ResumeCoroutines(Coroutine.Phase phase)
        {
            foreach (Coroutine c in s_Coroutines.ToArray())
            {
                if (!c.m_Done && c.m_Owner != null && !c.m_Owner.m_Destroyed)
                    c.Resume(phase);
            }
            s_Coroutines.RemoveAll(c => c.m_Done);
        }

        // ---- invokes ----

        internal static void AddInvoke(MonoBehaviour target, string method, float time, float repeat)
        {
            s_Invokes.Add(new InvokeEntry { target = target, method = method, time = Time.time + time, repeat = repeat });
        }

        internal static void CancelInvoke(MonoBehaviour target, string method)
        {
            s_Invokes.RemoveAll(i => i.target == target && (method == null || i.method == method));
        }

        static void RunInvokes()
        {
            foreach (InvokeEntry entry in s_Invokes.ToArray())
            {
                if (entry.time > Time.time || !s_Invokes.Contains(entry))
                    continue;
                if (entry.repeat > 0f)
                    entry.time += entry.repeat;
                else
                    s_Invokes.Remove(entry);
                if (entry.target != null)
                    Messages.Call(entry.target, entry.method, null);
            }
        }

        // ---- the frame ----

        static IEnumerable<MonoBehaviour> ActiveBehaviours()
        {
            foreach (GameObject go in AllSceneObjects())
            {
                if (!go.activeInHierarchy)
                    continue;
                foreach (Component c in go.m_Components.ToArray())
                {
                    if (c is MonoBehaviour mb && mb.enabled && mb.m_Awoken && !mb.m_Destroyed)
                        yield return mb;
                }
            }
        }

        static void CallAll(List<MonoBehaviour> behaviours, string message)
        {
            foreach (MonoBehaviour mb in behaviours)
            {
                if (!mb.m_Destroyed && mb.isActiveAndEnabled)
                    Messages.Call(mb, message, null);
            }
        }

        /// <summary>Runs one frame of Time.frameTime seconds.</summary>
        public static void Step()
        {
            // What was destroyed between frames (by the player's input or a test) goes first, as at the end of the frame
            // in which Unity would have handled that input.
            FlushDestroys();
            Time.BeginFrame();
            while (s_NextFrame.TryDequeue(out Action action))
                action();
            if (onFrameStart != null)
                onFrameStart();

            List<MonoBehaviour> behaviours = ActiveBehaviours().ToList();
            foreach (MonoBehaviour mb in behaviours)
            {
                if (!mb.m_Started && !mb.m_Destroyed && mb.isActiveAndEnabled)
                {
                    mb.m_Started = true;
                    object result = Messages.Invoke(mb, "Start", null);
                    if (result is IEnumerator routine)
                        mb.StartCoroutine(routine);
                }
            }

            if (Time.timeScale > 0f)
            {
                s_FixedAccumulator += Time.deltaTime;
                while (s_FixedAccumulator >= Time.fixedDeltaTime - 1e-6f)
                {
                    s_FixedAccumulator -= Time.fixedDeltaTime;
                    Time.fixedTime += Time.fixedDeltaTime;
                    Time.inFixedStep = true;
                    CallAll(ActiveBehaviours().ToList(), "FixedUpdate");
                    if (onFixedStep != null)
                        onFixedStep(Time.fixedDeltaTime);
                    ResumeCoroutines(Coroutine.Phase.FixedUpdate);
                    Time.inFixedStep = false;
                }
            }

            behaviours = ActiveBehaviours().Where(mb => mb.m_Started).ToList();
            CallAll(behaviours, "Update");
            RunInvokes();
            ResumeCoroutines(Coroutine.Phase.Update);
            if (onTweenUpdate != null)
                onTweenUpdate(Time.deltaTime);
            CallAll(behaviours, "LateUpdate");
            // Here OnRenderObject runs once a frame on each started, active and enabled behaviour,
            // with no camera involved; Unity calls it after a camera has rendered the scene, once
            // for each camera.
            CallAll(behaviours, "OnRenderObject");
            ResumeCoroutines(Coroutine.Phase.EndOfFrame);

            FlushDestroys();
        }

        static void FlushDestroys()
        {
            foreach (KeyValuePair<float, Object> entry in s_Destroys.ToArray())
            {
                if (entry.Key <= Time.time)
                {
                    s_Destroys.Remove(entry);
                    DestroyNow(entry.Value);
                }
            }
        }

        /// <summary>Runs frames for the given seconds of unscaled time.</summary>
        public static void Run(float seconds)
        {
            int frames = Mathf.Max(1, Mathf.RoundToInt(seconds / Time.frameTime));
            for (int i = 0; i < frames; i++)
                Step();
        }
    }
}
