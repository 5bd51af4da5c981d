// Stand-in for UnityEngine.Input: the player's typed pointer and key commands become this frame's input
// (plain stand-in of the Unity engine).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0,
        Backspace = 8,
        Tab = 9,
        Return = 13,
        Escape = 27,
        Space = 32,
        A = 97,
        D = 100,
        S = 115,
        W = 119,
        UpArrow = 273,
        DownArrow = 274,
        RightArrow = 275,
        LeftArrow = 276
    }

    public static class Input
    {
        static readonly bool[] s_Held = new bool[3];
        static readonly bool[] s_Down = new bool[3];
        static readonly bool[] s_Up = new bool[3];
        static readonly Queue<Action> s_Pending = new Queue<Action>();
        static readonly HashSet<KeyCode> s_KeysDown = new HashSet<KeyCode>();

        public static Vector3 mousePosition { get; private set; }
        public static Vector2 mouseScrollDelta
        {
            // Always zero here, unlike Unity, which reports the scroll wheel's movement this
            // frame.
            get { return Vector2.zero; }
        }

        public static int touchCount
        {
            // Always 0 here, so touch input never appears, unlike Unity, which counts the current
            // touches.
            get { return 0; }
        }

        static Input()
        {
            Engine.onFrameStart += BeginFrame;
        }

        // One queued change is applied a frame, so that a press and its release fall in different frames.
        static void BeginFrame()
        {
            Array.Clear(s_Down, 0, 3);
            Array.Clear(s_Up, 0, 3);
            s_KeysDown.Clear();
            if (s_Pending.Count > 0)
                s_Pending.Dequeue()();
        }

        public static bool pending
        {
            get { return s_Pending.Count > 0; }
        }

        public static void SimulatePress(Vector2 position, int button = 0)
        {
            s_Pending.Enqueue(() =>
            {
                mousePosition = position;
                s_Held[button] = true;
                s_Down[button] = true;
            });
        }

        public static void SimulateMove(Vector2 position)
        {
            s_Pending.Enqueue(() => mousePosition = position);
        }

        public static void SimulateRelease(int button = 0)
        {
            s_Pending.Enqueue(() =>
            {
                s_Held[button] = false;
                s_Up[button] = true;
            });
        }

        public static void SimulateKey(KeyCode key)
        {
            s_Pending.Enqueue(() => s_KeysDown.Add(key));
        }

        public static bool GetMouseButton(int button)
        {
            return s_Held[button];
        }

        public static bool GetMouseButtonDown(int button)
        {
            return s_Down[button];
        }

        public static bool GetMouseButtonUp(int button)
        {
            return s_Up[button];
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return s_KeysDown.Contains(key);
        }
    }
}
