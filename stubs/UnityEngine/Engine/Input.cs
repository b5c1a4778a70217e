// Stand-in for UnityEngine.Input: the mouse and keys come from the command stream; there are no touches.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        None,
        Backspace,
        Tab,
        Return,
        Escape,
        Space,
        UpArrow,
        DownArrow,
        RightArrow,
        LeftArrow,
        M,
        T,
        V,
        Mouse0,
        Mouse1
    }

    public enum TouchPhase
    {
        Began,
        Moved,
        Stationary,
        Ended,
        Canceled
    }

    public struct Touch
    {
        public int fingerId;
        public Vector2 position;
        public Vector2 deltaPosition;
        public TouchPhase phase;
    }

    public static class Input
    {
        internal static readonly bool[] Held = new bool[3];
        internal static readonly bool[] Down = new bool[3];
        internal static readonly bool[] Up = new bool[3];
        internal static readonly HashSet<KeyCode> KeysDown = new HashSet<KeyCode>();

        public static Vector3 mousePosition { get; internal set; }

        public static int touchCount
        {
            get { return 0; }
        }

        public static Touch GetTouch(int index)
        {
            throw new ArgumentException("Index out of bounds.");
        }

        public static bool GetMouseButton(int button)
        {
            return Held[button];
        }

        public static bool GetMouseButtonDown(int button)
        {
            return Down[button];
        }

        public static bool GetMouseButtonUp(int button)
        {
            return Up[button];
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return KeysDown.Contains(key);
        }

        public static bool GetKey(KeyCode key)
        {
            // A keyboard key reads as held only in the frame it went down, because EndFrame clears
            // KeysDown, while Unity's GetKey stays true for as long as the key is held.
            return KeysDown.Contains(key) || (key == KeyCode.Mouse0 && Held[0]) || (key == KeyCode.Mouse1 && Held[1]);
        }

        public static bool GetKey(string name)
        {
            if (name.StartsWith("mouse "))
                return Held[int.Parse(name.Substring(6))];
            // An unknown key name gives false here, where Unity throws an ArgumentException.
            return Enum.TryParse(name, true, out KeyCode key) && GetKey(key);
        }

        /// <summary>Clears what lasts one frame only.</summary>
        internal static void EndFrame()
        {
            Array.Clear(Down, 0, Down.Length);
            Array.Clear(Up, 0, Up.Length);
            KeysDown.Clear();
        }
    }
}
