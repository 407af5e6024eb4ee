// Stand-in for the part of Unity's UnityEngine API that src/ calls (Unity can't be had here).
// Debug writes to the console; GUILayout.Button prints what it draws and takes the host's click
// (see EditorHost).
using System;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        // The GUID of the asset it was loaded from or saved to, null otherwise
        internal string guid;

        // Calls the object's OnDestroy, as Unity does when it destroys an object
        public static void DestroyImmediate(Object obj)
        {
            obj.GetType().GetMethod("OnDestroy", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(obj, null);
        }
    }

    public class ScriptableObject : Object
    {
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class CreateAssetMenuAttribute : Attribute
    {
        public string fileName;
        public string menuName;
    }

    public class SpaceAttribute : Attribute
    {
    }

    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header)
        {
        }
    }

    public class TextAreaAttribute : Attribute
    {
        public TextAreaAttribute(int minLines, int maxLines)
        {
        }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogWarning(object message) => Console.WriteLine($"Warning: {message}");
        public static void LogError(object message) => Console.WriteLine($"Error: {message}");
    }

    public static class Application
    {
        // There is no play mode here
        public static bool isPlaying => false;
        // Set by the host for -batchmode
        public static bool isBatchMode;
    }

    public struct Color
    {
        public float r, g, b, a;
        public static Color white => new Color { r = 1, g = 1, b = 1, a = 1 };
    }

    public enum FontStyle
    {
        Normal,
        Bold
    }

    public class GUIStyleState
    {
        public Color textColor;
    }

    public class GUIStyle
    {
        public int fontSize;
        public FontStyle fontStyle;
        public GUIStyleState normal = new GUIStyleState();
    }

    public class GUILayoutOption
    {
    }

    public static class GUI
    {
        // Set when input changes a control
        public static bool changed;
    }

    public static class GUILayout
    {
        public static bool Button(string text, params GUILayoutOption[] options)
        {
            bool clicked = EditorHost.Input(out int control, out _);
            EditorHost.Print($"[{control}] Button {text}");
            return clicked;
        }

        public static GUILayoutOption Width(float width) => new GUILayoutOption();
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
    }

    public struct Vector4
    {
        public float x, y, z, w;

        public Vector4(float x, float y, float z, float w)
        {
            this.x = x;
            this.y = y;
            this.z = z;
            this.w = w;
        }

        public override string ToString() => FormattableString.Invariant($"({x}, {y}, {z}, {w})");
    }

    public static class Mathf
    {
        public static float Ceil(float f) => MathF.Ceiling(f);
    }
}
