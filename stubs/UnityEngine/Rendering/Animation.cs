// Stand-in for UnityEngine.Animator, AnimatorStateInfo, RuntimeAnimatorController, AnimationClip and the legacy
// Animation: data holders. An animator keeps the state last played; its clips are named in the
// layout (Animator.clipNames = [Name, Name:seconds]); nothing moves. The controller's transitions on an int parameter
// (Animator.transitions = [Param=value:Clip]) and the clips' animation events (Animator.events = [Clip:seconds:Method],
// the method sent to the animator's object) are named in the layout too. Part of the plain stand-in of the Unity engine,
// written from the game's callers.
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine
{
    public enum AnimatorUpdateMode
    {
        Normal = 0,
        AnimatePhysics = 1,
        UnscaledTime = 2
    }

    public class AnimationClip : Object
    {
        /// <summary>Seconds; a clip named in a layout without a length lasts one second.</summary>
        public float length = 1f;

        public AnimationClip()
        {
        }

        /// <summary>A clip from a layout entry "Name" or "Name:seconds".</summary>
        internal static AnimationClip FromEntry(string entry)
        {
            AnimationClip clip = new AnimationClip();
            int colon = entry.IndexOf(':');
            clip.name = colon < 0 ? entry : entry.Substring(0, colon);
            if (colon >= 0)
                clip.length = float.Parse(entry.Substring(colon + 1), CultureInfo.InvariantCulture);
            return clip;
        }
    }

    public class RuntimeAnimatorController : Object
    {
        public AnimationClip[] clips = new AnimationClip[0];

        public RuntimeAnimatorController()
        {
        }

        public AnimationClip[] animationClips
        {
            get { return (AnimationClip[])clips.Clone(); }
        }
    }

    public struct AnimatorStateInfo
    {
        internal float m_Length;
        internal float m_Time;

        public float length
        {
            get { return m_Length; }
        }

        /// <summary>Played time in clip lengths (1 = played once).</summary>
        public float normalizedTime
        {
            get { return m_Length > 0f ? m_Time / m_Length : 0f; }
        }
    }

    public class Animator : Behaviour
    {
        /// <summary>The controller's clips as the layout names them: "Name" or "Name:seconds".</summary>
        public string[] clipNames = new string[0];
        RuntimeAnimatorController m_Controller;
        public float speed = 1f;
        public AnimatorUpdateMode updateMode = AnimatorUpdateMode.Normal;
        /// <summary>"Param=value:Clip": setting the int parameter to the value plays the clip.</summary>
        public string[] transitions = new string[0];
        /// <summary>"Clip:seconds:Method": the method is sent to this object when the clip, played, reaches that time.</summary>
        public string[] events = new string[0];

        [System.NonSerialized]
        string m_State;
        [System.NonSerialized]
        float m_StateStart;
        [System.NonSerialized]
        float m_EventTime = -1f;
        [System.NonSerialized]
        bool m_Watching;

        /// <summary>The controller set in code or the layout, else one holding the clips named in clipNames.</summary>
        public RuntimeAnimatorController runtimeAnimatorController
        {
            get
            {
                if (m_Controller == null)
                {
                    m_Controller = new RuntimeAnimatorController();
                    m_Controller.name = name;
                    List<AnimationClip> clips = new List<AnimationClip>();
                    foreach (string entry in clipNames ?? new string[0])
                        clips.Add(AnimationClip.FromEntry(entry));
                    m_Controller.clips = clips.ToArray();
                }
                return m_Controller;
            }
            set { m_Controller = value; }
        }

        // No layout names a transition on a trigger or a bool, and nothing reads them back: they change nothing.
        public void SetTrigger(string name)
        {
        }

        public void SetBool(string name, bool value)
        {
        }

        public void SetInteger(string name, int value)
        {
            string condition = name + "=" + value.ToString(CultureInfo.InvariantCulture) + ":";
            foreach (string entry in transitions ?? new string[0])
            {
                if (entry.StartsWith(condition))
                    Play(entry.Substring(condition.Length));
            }
        }

        /// <summary>Records stateName as the current state, from its start.</summary>
        public void Play(string stateName)
        {
            Play(stateName, -1, 0f);
        }

        public void Play(string stateName, int layer, float normalizedTime = 0f)
        {
            m_State = stateName;
            m_StateStart = Time.time - normalizedTime * ClipLength(stateName);
            m_EventTime = -1f;
            WatchEvents();
        }

        // Playing a state with events: they are looked at once a frame (at its start) until the state has passed them all.
        void WatchEvents()
        {
            if (!m_Watching && events != null && System.Array.Exists(events, e => e.StartsWith(m_State + ":")))
            {
                m_Watching = true;
                Engine.onFrameStart += FireEvents;
            }
        }

        // The events of the state played whose time has come since the last frame.
        void FireEvents()
        {
            if (this == null)
            {
                Engine.onFrameStart -= FireEvents;
                return;
            }
            if (!isActiveAndEnabled)
                return;
            string state = m_State;
            float last = m_EventTime;
            float now = (Time.time - m_StateStart) * speed;
            m_EventTime = now;
            bool pending = false;
            foreach (string entry in events)
            {
                string[] parts = entry.Split(':');
                if (parts.Length != 3 || parts[0] != state)
                    continue;
                float at = float.Parse(parts[1], CultureInfo.InvariantCulture);
                if (at > now)
                    pending = true;
                else if (at > last)
                    SendMessage(parts[2], null, SendMessageOptions.DontRequireReceiver);
                if (m_State != state)
                    return;
            }
            if (!pending)
            {
                m_Watching = false;
                Engine.onFrameStart -= FireEvents;
            }
        }

        float ClipLength(string stateName)
        {
            foreach (AnimationClip clip in runtimeAnimatorController.animationClips)
            {
                if (clip != null && clip.name == stateName)
                    return clip.length;
            }
            return 1f;
        }

        /// <summary>The state last played, else the first clip's (the default state); clips not named last one second.</summary>
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            string state = m_State;
            if (state == null)
            {
                AnimationClip[] clips = runtimeAnimatorController.animationClips;
                state = clips.Length > 0 && clips[0] != null ? clips[0].name : string.Empty;
            }
            return new AnimatorStateInfo
            {
                m_Length = ClipLength(state),
                m_Time = (Time.time - m_StateStart) * speed
            };
        }
    }

    public class Animation : Behaviour
    {
        public AnimationClip clip;
        [System.NonSerialized]
        string m_Playing;
        [System.NonSerialized]
        float m_End;

        public bool isPlaying
        {
            get { return m_Playing != null && Time.time < m_End; }
        }

        /// <summary>Plays the default clip (an unnamed one-second clip when the layout gives none).</summary>
        public bool Play()
        {
            m_Playing = clip != null ? clip.name : string.Empty;
            m_End = Time.time + (clip != null ? clip.length : 1f);
            return true;
        }

        public void Stop()
        {
            m_Playing = null;
        }
    }
}
