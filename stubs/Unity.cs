// Stand-in for the Unity engine, which does not run here: only the members that the plug-in calls,
// plus the host's part (keys, time, clicks, typing, drags) that the example and the tests drive.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Only the function keys exist here, numbered from zero; Unity's KeyCode has many more keys,
    /// and their numeric values differ.
    /// </summary>
    public enum KeyCode { F1, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12 }
    public enum TextAnchor { UpperLeft, MiddleCenter }
    public enum TextureFormat { ARGB32 }
    public enum TextureWrapMode { Repeat, Clamp }
    public enum FilterMode { Point, Bilinear }
    public enum HideFlags { None, HideAndDontSave }

    public class Object
    {
        public string name;
        public HideFlags hideFlags;
    }

    public class MonoBehaviour : Object { }

    /// <summary>
    /// Key state of the current frame. GetKeyDown and GetKeyUp hold for the frame after the host
    /// pressed or released the key; EndFrame clears them.
    /// </summary>
    public static class Input
    {
        private static readonly HashSet<KeyCode> _held = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> _down = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> _up = new HashSet<KeyCode>();

        public static bool GetKey(KeyCode key) { return _held.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return _down.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return _up.Contains(key); }

        public static void Press(KeyCode key)
        {
            if (_held.Add(key)) _down.Add(key);
        }

        public static void Release(KeyCode key)
        {
            if (_held.Remove(key)) _up.Add(key);
        }

        public static void EndFrame()
        {
            _down.Clear();
            _up.Clear();
        }
    }

    public static class Time
    {
        public static float unscaledTime { get; private set; }
        public static float realtimeSinceStartup { get; private set; }

        /// <summary>
        /// Both clocks move only when the host calls Advance; in Unity, realtimeSinceStartup
        /// follows the real clock.
        /// </summary>
        public static void Advance(float seconds)
        {
            unscaledTime += seconds;
            realtimeSinceStartup += seconds;
        }
    }

    public static class Screen
    {
        /// <summary>
        /// These are settable so tests can shrink the screen; in Unity, Screen.width and
        /// Screen.height are read-only.
        /// </summary>
        public static int width { get; set; } = 1920;
        public static int height { get; set; } = 1080;
    }

    public static class Cursor
    {
        public static bool visible { get; set; } = true;
    }

    public static class Debug
    {
        /// <summary>
        /// Errors go to standard error here rather than to Unity's log.
        /// </summary>
        public static void LogError(object message) { Console.Error.WriteLine(message); }
    }

    public static class Mathf
    {
        /// <summary>
        /// Math.Clamp throws when min is greater than max; Unity's Mathf.Clamp does not throw.
        /// </summary>
        public static float Clamp(float value, float min, float max) { return Math.Clamp(value, min, max); }
        public static float Clamp01(float value) { return Math.Clamp(value, 0f, 1f); }
        public static float Max(float a, float b) { return Math.Max(a, b); }
        public static float Sqrt(float f) { return MathF.Sqrt(f); }
    }

    public struct Rect
    {
        public float x, y, width, height;

        public Rect(float x, float y, float width, float height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }

        public override string ToString() { return $"({x}, {y}, {width}, {height})"; }
    }

    public class RectOffset
    {
        public int left, right, top, bottom;

        public RectOffset(int left, int right, int top, int bottom)
        {
            this.left = left;
            this.right = right;
            this.top = top;
            this.bottom = bottom;
        }
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a = 1f)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static Color Lerp(Color from, Color to, float t)
        {
            t = Mathf.Clamp01(t);
            return new Color(from.r + (to.r - from.r) * t, from.g + (to.g - from.g) * t,
                from.b + (to.b - from.b) * t, from.a + (to.a - from.a) * t);
        }
    }

    public class Font : Object
    {
        /// <summary>The host's list of the fonts installed on the machine; none until it names some.</summary>
        public static string[] InstalledNames = new string[0];

        public static string[] GetOSInstalledFontNames() { return InstalledNames; }

        public static Font CreateDynamicFontFromOSFont(string fontname, int size)
        {
            // The size argument is ignored, and any name gives a font, installed or not.
            return new Font { name = fontname };
        }
    }

    /// <summary>
    /// Keeps the pixels that SetPixels gives it. Apply is the GPU upload and does nothing here.
    /// </summary>
    public class Texture2D : Object
    {
        private Color[] _pixels;
        public int width { get; }
        public int height { get; }
        public TextureWrapMode wrapMode;
        public FilterMode filterMode;

        public Texture2D(int width, int height, TextureFormat format, bool mipChain)
        {
            this.width = width;
            this.height = height;
            _pixels = new Color[width * height];
        }

        /// <summary>
        /// Any array length is accepted here; Unity's SetPixels rejects an array that does not
        /// match the texture size.
        /// </summary>
        public void SetPixels(Color[] colors) { _pixels = (Color[])colors.Clone(); }
        /// <summary>
        /// Coordinates outside the texture throw here; Unity's GetPixel clamps or repeats them
        /// according to wrapMode.
        /// </summary>
        public Color GetPixel(int x, int y) { return _pixels[y * width + x]; }
        public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { }
    }

    public class GUIStyleState
    {
        public Texture2D background;
        public Color textColor;
    }

    public class GUIStyle
    {
        public GUIStyleState normal = new GUIStyleState();
        public GUIStyleState hover = new GUIStyleState();
        public GUIStyleState active = new GUIStyleState();
        public GUIStyleState focused = new GUIStyleState();
        public RectOffset padding = new RectOffset(0, 0, 0, 0);
        public RectOffset border = new RectOffset(0, 0, 0, 0);
        public RectOffset margin = new RectOffset(0, 0, 0, 0);
        public int fontSize;
        public Font font;
        public TextAnchor alignment;
        public bool wordWrap;

        public GUIStyle() { }

        public GUIStyle(GUIStyle other)
        {
            normal = Copy(other.normal);
            hover = Copy(other.hover);
            active = Copy(other.active);
            focused = Copy(other.focused);
            padding = other.padding;
            border = other.border;
            margin = other.margin;
            fontSize = other.fontSize;
            font = other.font;
            alignment = other.alignment;
            wordWrap = other.wordWrap;
        }

        private static GUIStyleState Copy(GUIStyleState s)
        {
            return new GUIStyleState { background = s.background, textColor = s.textColor };
        }
    }

    public class GUISkin
    {
        public GUIStyle label = new GUIStyle();
        public GUIStyle textField = new GUIStyle();
        public GUIStyle button = new GUIStyle();
    }

    public class GUIContent
    {
        public static readonly GUIContent none = new GUIContent();
    }

    public class GUILayoutOption { }

    /// <summary>One control that the last frame drew; controls of one horizontal group share a Row.</summary>
    public class DrawnControl
    {
        public string Kind;
        public string Text;
        public GUIStyle Style;
        public Rect Rect;
        public int Row;

        public override string ToString()
        {
            return Kind == "Button" ? "[" + Text + "]"
                : Kind == "TextField" ? "<" + Text + ">"
                : Kind == "Window" ? "== window " + Rect + " =="
                : Text;
        }
    }

    /// <summary>
    /// Immediate-mode GUI with nothing rendered: each control is recorded in Drawn, and the host's
    /// pending click, typing and drag are answered during the next Frame.
    /// </summary>
    public static class GUI
    {
        public delegate void WindowFunction(int id);

        public static GUISkin skin { get; } = new GUISkin();
        public static readonly List<DrawnControl> Drawn = new List<DrawnControl>();

        private static string _click;
        private static readonly Dictionary<int, string> _typed = new Dictionary<int, string>();
        private static float _dragX, _dragY;
        private static bool _dragPending, _dragged;
        private static int _fields, _row, _horizontal;

        public static void Click(string text) { _click = text; }
        public static void Type(int field, string text) { _typed[field] = text; }

        public static void Drag(float dx, float dy)
        {
            _dragX = dx;
            _dragY = dy;
            _dragPending = true;
        }

        /// <summary>
        /// Runs the plug-in's OnGUI as Unity does: once for the host's input event, if any, then once
        /// to repaint. Input that it did not take is dropped with the frame.
        /// </summary>
        public static void Frame(Action onGui)
        {
            bool input = _click != null || _typed.Count > 0 || _dragPending;
            for (int pass = input ? 0 : 1; pass < 2; pass++)
            {
                Drawn.Clear();
                _fields = _row = _horizontal = 0;
                onGui();
                _click = null;
                _typed.Clear();
                _dragPending = false;
            }
        }

        internal static DrawnControl Record(string kind, string text, GUIStyle style)
        {
            var control = new DrawnControl { Kind = kind, Text = text, Style = style, Row = _horizontal > 0 ? _row : ++_row };
            Drawn.Add(control);
            return control;
        }

        internal static void BeginRow() { if (_horizontal++ == 0) _row++; }
        internal static void EndRow() { _horizontal--; }

        internal static bool Pressed(string text)
        {
            if (_click != text) return false;
            _click = null;
            return true;
        }

        internal static string Field(string text)
        {
            return _typed.TryGetValue(++_fields, out string typed) ? typed : text;
        }

        public static Rect Window(int id, Rect clientRect, WindowFunction func, GUIContent content, GUIStyle style)
        {
            var window = Record("Window", "", style);
            _dragged = false;
            func(id);
            if (_dragged)
            {
                clientRect.x += _dragX;
                clientRect.y += _dragY;
            }
            window.Rect = clientRect;
            return clientRect;
        }

        public static void Label(Rect position, string text, GUIStyle style)
        {
            Record("Label", text, style).Rect = position;
        }

        /// <summary>The host's drag grabs the window 8 px inside its top left corner.</summary>
        public static void DragWindow(Rect position)
        {
            _dragged = _dragPending && position.x <= 8f && 8f < position.x + position.width
                && position.y <= 8f && 8f < position.y + position.height;
        }
    }

    public static class GUILayout
    {
        public static void Space(float pixels) { }
        public static void Label(string text, GUIStyle style) { GUI.Record("Label", text, style); }
        public static void BeginVertical() { }
        public static void EndVertical() { }
        public static void BeginHorizontal() { GUI.BeginRow(); }
        public static void EndHorizontal() { GUI.EndRow(); }
        public static GUILayoutOption Height(float height) { return new GUILayoutOption(); }

        public static bool Button(string text, GUIStyle style, params GUILayoutOption[] options)
        {
            GUI.Record("Button", text, style);
            return GUI.Pressed(text);
        }

        public static string TextField(string text, GUIStyle style)
        {
            text = GUI.Field(text);
            GUI.Record("TextField", text, style);
            return text;
        }
    }
}
