// Stand-in for UnityEngine.Input and the immediate-mode UnityEngine.GUI, driven by simulation
// calls (Input.SimulateKeyDown/SimulateTouch/EndTouch, GUI.QueuePress) instead of a device.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0,
        Return = 13,
        Escape = 27,
        L = 108,
        KeypadEnter = 271,
        LeftControl = 306,
        LeftAlt = 308
    }

    public enum TouchPhase
    {
        Began = 0,
        Moved = 1,
        Stationary = 2,
        Ended = 3,
        Canceled = 4
    }

    public struct Touch
    {
        public int fingerId;
        public Vector2 position;
        public TouchPhase phase;
    }

    public static class Input
    {
        static readonly object gate = new object();
        static readonly HashSet<KeyCode> queuedKeys = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> frameKeys = new HashSet<KeyCode>();
        static bool queuedMouseDown;
        static bool frameMouseDown;
        static Touch touch;
        static bool touching;

        public static Vector3 mousePosition { get; private set; }

        /// <summary>
        /// At most one touch exists here, so this is 0 or 1; Unity counts every finger on the
        /// screen.
        /// </summary>
        public static int touchCount { get { return touching ? 1 : 0; } }

        // Down (GetKeyDown and GetKey) during the next frame only.
        public static void SimulateKeyDown(params KeyCode[] keys)
        {
            lock (gate)
            {
                queuedKeys.UnionWith(keys);
            }
        }

        // One touch; mousePosition follows it; Began also presses mouse button 0 for a frame.
        public static void SimulateTouch(Vector2 position, TouchPhase phase)
        {
            lock (gate)
            {
                touch = new Touch { position = position, phase = phase };
                touching = true;
                mousePosition = position;
                queuedMouseDown |= phase == TouchPhase.Began;
            }
        }

        public static void EndTouch()
        {
            lock (gate)
            {
                touching = false;
            }
        }

        internal static void BeginFrame()
        {
            lock (gate)
            {
                frameKeys.UnionWith(queuedKeys);
                queuedKeys.Clear();
                frameMouseDown = queuedMouseDown;
                queuedMouseDown = false;
            }
        }

        internal static void EndFrame()
        {
            lock (gate)
            {
                frameKeys.Clear();
                frameMouseDown = false;
            }
        }

        public static bool GetKey(KeyCode key)
        {
            return frameKeys.Contains(key);
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return frameKeys.Contains(key);
        }

        public static bool GetMouseButtonDown(int button)
        {
            // Only button 0 is ever down, and only after a Began touch; Unity also reports buttons
            // 1 and 2.
            return button == 0 && frameMouseDown;
        }

        // Without a touch: a default Touch, not an exception.
        public static Touch GetTouch(int index)
        {
            return touching && index == 0 ? touch : default(Touch);
        }
    }

    public static class GUI
    {
        static readonly List<string> queued = new List<string>();
        static List<string> drawing = new List<string>();

        // The button captions drawn during the last OnGUI pass.
        public static IList<string> Captions { get; private set; } = new List<string>();

        // The next GUI.Button (or Toggle) with that caption is pressed, once.
        public static void QueuePress(string caption)
        {
            lock (queued)
            {
                queued.Add(caption);
            }
        }

        internal static void BeginPass()
        {
            drawing = new List<string>();
        }

        internal static void EndPass()
        {
            Captions = drawing.AsReadOnly();
        }

        static bool Pressed(string caption)
        {
            drawing.Add(caption);
            lock (queued)
            {
                return queued.Remove(caption);
            }
        }

        public static bool Button(Rect position, string text)
        {
            // The rect is ignored and presses come from QueuePress, matched by caption; Unity
            // hit-tests the rect.
            return Pressed(text);
        }

        public static bool Toggle(Rect position, bool value, string text)
        {
            return Pressed(text) ? !value : value;
        }

        public static string TextArea(Rect position, string text)
        {
            // Returns the text unchanged; Unity returns the text as the user has edited it.
            return text;
        }
    }
}
