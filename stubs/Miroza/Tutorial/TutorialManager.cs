// Working replacement of the maker's TutorialManager (Miroza.Tutorial): runs res/Tutorial/<name>.json, a JSON array of
// steps {"type": "StepClassName", ...[Json] fields}, in order; part of the replacement of the Miroza framework, written
// from the game's callers.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using LitJson;
using UnityEngine;

namespace Miroza.Tutorial
{
    /// <summary>A running tutorial: what GetCurrentScript returns while one runs.</summary>
    public class TutorialScript
    {
        public string Name { get; private set; }
        /// <summary>The index of the next step to start.</summary>
        public int StepIndex { get; internal set; }
        internal readonly JsonData m_Steps;
        internal readonly Action m_OnDone;
        internal readonly List<TutorialAction> m_Actions = new List<TutorialAction>();
        internal TutorialEvent m_Event;

        internal TutorialScript(string name, JsonData steps, Action onDone)
        {
            Name = name;
            m_Steps = steps;
            m_OnDone = onDone;
        }

        public int StepCount
        {
            get { return m_Steps.Count; }
        }

        public override string ToString()
        {
            return "Tutorial " + Name + " (" + StepIndex + "/" + StepCount + ")";
        }
    }

    public class TutorialManager
    {
        static TutorialManager s_Instance;
        static readonly Dictionary<string, Type> s_StepTypes = new Dictionary<string, Type>();
        static MethodInfo s_ToObject;

        TutorialScript m_Current;

        public static TutorialManager Instance
        {
            get
            {
                if (s_Instance == null)
                {
                    s_Instance = new TutorialManager();
                    Engine.onFrameStart += s_Instance.Tick;
                }
                return s_Instance;
            }
        }

        /// <summary>The running tutorial, or null.</summary>
        public TutorialScript GetCurrentScript()
        {
            return m_Current;
        }

        /// <summary>
        /// Starts res/Tutorial/<name>.json (a running tutorial is stopped first); its first step starts next frame and
        /// onDone is called after the last. False, and nothing changes, when there is no such tutorial.
        /// </summary>
        public bool StartTutorial(string name, Action onDone = null)
        {
            string file = FindFile(name);
            if (file == null)
                return false;
            JsonData steps;
            try
            {
                steps = JsonMapper.ToObject(File.ReadAllText(file));
            }
            catch (Exception e)
            {
                Debug.LogError("Tutorial " + name + ": " + e.Message);
                return false;
            }
            if (!steps.IsArray)
            {
                Debug.LogError("Tutorial " + name + ": not a JSON array of steps");
                return false;
            }
            StopTutorial();
            m_Current = new TutorialScript(name, steps, onDone);
            return true;
        }

        /// <summary>Ends the running tutorial at once without calling its onDone.</summary>
        public void StopTutorial()
        {
            TutorialScript script = m_Current;
            if (script == null)
                return;
            m_Current = null;
            EndStep(script);
        }

        /// <summary>A new start of the game: forgets the running tutorial without ending its steps (their objects are gone).</summary>
        public void Reset()
        {
            m_Current = null;
        }

        // Unity's resource paths ignore case ("APP/Game_P3_101" is "App/Game_P3_101"): each part is matched without it.
        static string FindFile(string name)
        {
            if (string.IsNullOrEmpty(name))
                return null;
            string exact = Path.Combine(Resources.root, "Tutorial", name + ".json");
            if (File.Exists(exact))
                return exact;
            string dir = Path.Combine(Resources.root, "Tutorial");
            string[] parts = (name + ".json").Split('/', '\\');
            for (int i = 0; i < parts.Length; i++)
            {
                if (!Directory.Exists(dir))
                    return null;
                bool last = i == parts.Length - 1;
                IEnumerable<string> entries = last ? Directory.GetFiles(dir) : Directory.GetDirectories(dir);
                dir = entries.FirstOrDefault(e => string.Equals(Path.GetFileName(e), parts[i], StringComparison.OrdinalIgnoreCase));
                if (dir == null)
                    return null;
            }
            return dir;
        }

        // Once a frame: when the running tutorial's event has shot (or none started yet), go on to the next event.
        void Tick()
        {
            TutorialScript script = m_Current;
            if (script == null || script.m_Event != null)
                return;
            while (script == m_Current && script.m_Event == null)
            {
                if (script.StepIndex >= script.StepCount)
                {
                    m_Current = null;
                    EndStep(script);
                    try
                    {
                        if (script.m_OnDone != null)
                            script.m_OnDone();
                    }
                    catch (Exception e)
                    {
                        Debug.LogException(e);
                    }
                    return;
                }
                JsonData data = script.m_Steps[script.StepIndex];
                script.StepIndex++;
                object step = CreateStep(script.Name, data);
                TutorialAction action = step as TutorialAction;
                if (action != null)
                {
                    script.m_Actions.Add(action);
                    try
                    {
                        action.Begin();
                    }
                    catch (Exception e)
                    {
                        Debug.LogException(e);
                    }
                    continue;
                }
                TutorialEvent tutorialEvent = step as TutorialEvent;
                if (tutorialEvent == null)
                    continue;
                script.m_Event = tutorialEvent;
                try
                {
                    tutorialEvent.Init(this, OnShoot);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    OnShoot(tutorialEvent);
                }
            }
        }

        // The current event happened: it and the actions before it end now; the next step starts next frame.
        void OnShoot(TutorialEvent tutorialEvent)
        {
            TutorialScript script = m_Current;
            if (script == null || script.m_Event != tutorialEvent)
                return;
            EndStep(script);
            script.m_Event = null;
        }

        static void EndStep(TutorialScript script)
        {
            TutorialEvent tutorialEvent = script.m_Event;
            if (tutorialEvent != null)
            {
                try
                {
                    tutorialEvent.Cancel();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
            foreach (TutorialAction action in script.m_Actions)
            {
                try
                {
                    action.End();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
            script.m_Actions.Clear();
        }

        // A step object of the type named by "type" (a TutorialEvent or TutorialAction in any loaded assembly) with its [Json] fields set.
        static object CreateStep(string scriptName, JsonData data)
        {
            string typeName = data.IsObject ? data.TryGetString("type") : null;
            Type type = typeName == null ? null : FindStepType(typeName);
            if (type == null)
            {
                Debug.LogError("Tutorial " + scriptName + ": no step type " + (typeName ?? data.ToJson()));
                return null;
            }
            object step = Activator.CreateInstance(type, true);
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    JsonAttribute attribute = field.GetCustomAttribute<JsonAttribute>();
                    if (attribute == null || !data.Keys.Contains(attribute.Key))
                        continue;
                    try
                    {
                        field.SetValue(step, ReadValue(data[attribute.Key], field.FieldType));
                    }
                    catch (Exception e)
                    {
                        Debug.LogError("Tutorial " + scriptName + ": " + typeName + "." + attribute.Key + ": " + e.Message);
                    }
                }
            }
            return step;
        }

        static object ReadValue(JsonData value, Type type)
        {
            if (s_ToObject == null)
                s_ToObject = typeof(JsonMapper).GetMethods().First(m => m.Name == "ToObject" && m.IsGenericMethodDefinition);
            string json = value == null ? "null" : value.ToJson();
            try
            {
                return s_ToObject.MakeGenericMethod(type).Invoke(null, new object[] { json });
            }
            catch (TargetInvocationException e)
            {
                throw e.InnerException;
            }
        }

        static Type FindStepType(string name)
        {
            Type found;
            if (s_StepTypes.TryGetValue(name, out found))
                return found;
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type[] types;
                try
                {
                    types = assembly.GetTypes();
                }
                catch (ReflectionTypeLoadException e)
                {
                    types = e.Types.Where(t => t != null).ToArray();
                }
                found = types.FirstOrDefault(t => (t.Name == name || t.FullName == name) && !t.IsAbstract
                    && (typeof(TutorialEvent).IsAssignableFrom(t) || typeof(TutorialAction).IsAssignableFrom(t)));
                if (found != null)
                    break;
            }
            if (found != null)
                s_StepTypes[name] = found;
            return found;
        }
    }
}
