// Stand-in for the part of Unity's editor GUI that src/ calls (Unity can't be had here): each
// drawing call prints one line of what it draws, and each control that takes input carries the
// number by which the host hands it a click or typed text (see EditorHost).
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using Object = UnityEngine.Object;

namespace UnityEditor
{
    public static class EditorGUIUtility
    {
        /// <summary>
        /// In Unity, setting either width to 0 restores its default. Here they are plain fields,
        /// and 0 stays 0.
        /// </summary>
        public static float labelWidth = 150;
        public static float fieldWidth = 50;
    }

    public static class EditorGUI
    {
        static readonly Stack<bool> ChangeChecks = new Stack<bool>();

        public static bool showMixedValue;

        public static void BeginChangeCheck()
        {
            ChangeChecks.Push(GUI.changed);
            GUI.changed = false;
        }

        public static bool EndChangeCheck()
        {
            bool changed = GUI.changed;
            GUI.changed |= ChangeChecks.Pop();
            return changed;
        }

        // Typed text is the two values, "min max", kept within the limits
        public static void MinMaxSlider(Rect position, string label, ref float minValue, ref float maxValue, float minLimit, float maxLimit)
        {
            if (EditorHost.Input(out int control, out string typed) && typed != null)
            {
                string[] values = typed.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                float min = Math.Clamp(float.Parse(values[0], CultureInfo.InvariantCulture), minLimit, maxLimit);
                float max = Math.Clamp(float.Parse(values[1], CultureInfo.InvariantCulture), min, maxLimit);
                GUI.changed |= min != minValue || max != maxValue;
                minValue = min;
                maxValue = max;
            }
            EditorHost.Print(FormattableString.Invariant(
                $"[{control}] MinMaxSlider {label}: {minValue} {maxValue} (label width {EditorGUIUtility.labelWidth}, field width {EditorGUIUtility.fieldWidth})"));
        }
    }

    public static class EditorGUILayout
    {
        public static void HelpBox(string message, MessageType type) => EditorHost.Print($"HelpBox {type}: {message}");

        /// <summary>
        /// Unity adds the space to the layout. This stub draws nothing.
        /// </summary>
        public static void Space(float width)
        {
        }

        public static void LabelField(string label) => EditorHost.Print($"Label: {label}");

        /// <summary>
        /// The style is ignored here, unlike in Unity.
        /// </summary>
        public static void LabelField(string label, GUIStyle style) => LabelField(label);

        /// <summary>
        /// No layout happens in this stub, so controls in a horizontal group print one a line as
        /// usual.
        /// </summary>
        public static void BeginHorizontal()
        {
        }

        public static void EndHorizontal()
        {
        }

        public static string TextField(string text) => TextField(null, text);

        public static string TextField(string label, string text)
        {
            if (EditorHost.Input(out int control, out string typed) && typed != null)
            {
                GUI.changed |= typed != text;
                text = typed;
            }
            EditorHost.Print(label == null ? $"[{control}] TextField {text}" : $"[{control}] TextField {label} {text}");
            return text;
        }

        // Typed text is the path of the asset to load
        public static Object ObjectField(Object obj, Type objType, bool allowSceneObjects)
        {
            if (EditorHost.Input(out int control, out string typed) && typed != null)
            {
                Object asset = AssetDatabase.LoadAssetAtPath<Object>(typed);
                asset = objType.IsInstanceOfType(asset) ? asset : null;
                GUI.changed |= asset != obj;
                obj = asset;
            }
            EditorHost.Print($"[{control}] ObjectField {objType.Name}: {(obj == null ? "None" : AssetDatabase.GetAssetPath(obj))}");
            return obj;
        }

        public static bool BeginFoldoutHeaderGroup(bool foldout, string content)
        {
            if (EditorHost.Input(out int control, out _))
            {
                foldout = !foldout;
            }
            EditorHost.Print($"[{control}] Foldout {content} ({(foldout ? "open" : "closed")})");
            return foldout;
        }

        public static void EndFoldoutHeaderGroup()
        {
        }
    }
}
