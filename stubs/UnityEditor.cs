// Stand-in for the part of Unity's UnityEditor API that src/ calls (Unity can't be had here).
// Assets are the real files under Assets/ of the working directory (the project folder), found
// through the GUIDs of their .meta files; .asset files hold their object as JSON.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
using UnityEditorInternal;
using UnityEngine;
using Object = UnityEngine.Object;

namespace UnityEditor
{
    public class MonoScript : Object
    {
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class CustomEditorAttribute : Attribute
    {
        public Type inspectedType;

        public CustomEditorAttribute(Type inspectedType)
        {
            this.inspectedType = inspectedType;
        }
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class MenuItemAttribute : Attribute
    {
        public string menuItem;

        public MenuItemAttribute(string itemName)
        {
            menuItem = itemName;
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class InitializeOnLoadAttribute : Attribute
    {
    }

    public enum MessageType
    {
        None,
        Info,
        Warning,
        Error
    }

    public class Editor : ScriptableObject
    {
        public Object target;

        // The [CustomEditor] class for the object's type, else the default inspector
        public static Editor CreateEditor(Object obj)
        {
            Type type = EditorHost.Types.FirstOrDefault(t => t.GetCustomAttribute<CustomEditorAttribute>()?.inspectedType == obj.GetType());
            Editor editor = type == null ? new Editor() : (Editor)Activator.CreateInstance(type, nonPublic: true);
            editor.target = obj;
            return editor;
        }

        // The default inspector: a text field for each public string field of the target, the element
        // count of each array
        public virtual void OnInspectorGUI()
        {
            foreach (FieldInfo field in target.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                object value = field.GetValue(target);
                if (field.FieldType == typeof(string))
                {
                    string text = EditorGUILayout.TextField(field.Name, (string)value);
                    if (text != (string)value)
                    {
                        field.SetValue(target, text);
                        EditorUtility.SetDirty(target);
                    }
                }
                else if (field.FieldType.IsArray)
                {
                    EditorGUILayout.LabelField($"{field.Name}: {((Array)value)?.Length ?? 0} elements");
                }
            }
        }
    }

    public static class EditorApplication
    {
        public static Action delayCall;
        public static Action projectChanged;

        // Runs the static method of the loaded code marked [MenuItem(menuItemPath)]
        public static bool ExecuteMenuItem(string menuItemPath)
        {
            MethodInfo method = EditorHost.Types
                .SelectMany(t => t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                .FirstOrDefault(m => m.GetCustomAttribute<MenuItemAttribute>()?.menuItem == menuItemPath);
            if (method == null)
            {
                Debug.LogError($"ExecuteMenuItem failed: there is no menu named '{menuItemPath}'.");
                return false;
            }
            method.Invoke(null, null);
            return true;
        }

        public static void Exit(int returnValue) => Environment.Exit(returnValue);
    }

    public static class AssetDatabase
    {
        static readonly Dictionary<string, string> Paths  = new Dictionary<string, string>(); // GUID → path
        static readonly Dictionary<string, Object> Loaded = new Dictionary<string, Object>(); // GUID → object

        // Imports the project: a .meta with a new GUID beside every file and folder under Assets/
        // that has none, then the GUID of each is read
        public static void Refresh()
        {
            Paths.Clear();
            foreach (string entry in Directory.EnumerateFileSystemEntries("Assets", "*", SearchOption.AllDirectories))
            {
                string path = entry.Replace('\\', '/');
                if (path.EndsWith(".meta")) continue;
                if (!File.Exists(path + ".meta"))
                {
                    File.WriteAllText(path + ".meta", $"guid: {Guid.NewGuid():N}\n");
                }
                Paths[Regex.Match(File.ReadAllText(path + ".meta"), @"guid:\s*(\w+)").Groups[1].Value] = path;
            }
            EditorApplication.projectChanged?.Invoke();
        }

        /// <summary>
        /// The path is ignored and the whole project is imported again, whereas Unity imports only
        /// that asset.
        /// </summary>
        public static void ImportAsset(string path) => Refresh();

        public static string[] FindAssets(string filter, string[] searchInFolders = null)
        {
            string[] folders = searchInFolders ?? new[] { "Assets" };
            return Paths.Where(p => folders.Any(f => p.Value.StartsWith(f.TrimEnd('/') + "/")) && Matches(p.Value, filter))
                        .OrderBy(p => p.Value, StringComparer.Ordinal)
                        .Select(p => p.Key)
                        .ToArray();
        }

        public static string GUIDToAssetPath(string guid) => Paths.TryGetValue(guid, out string path) ? path : string.Empty;

        public static string GetAssetPath(Object assetObject) => assetObject?.guid == null ? string.Empty : GUIDToAssetPath(assetObject.guid);

        // The same object each time for one asset, null when T does not fit
        public static T LoadAssetAtPath<T>(string assetPath) where T : Object
        {
            string guid = Paths.FirstOrDefault(p => p.Value == assetPath).Key;
            if (guid == null) return null;
            if (!Loaded.TryGetValue(guid, out Object asset))
            {
                asset = Path.GetExtension(assetPath) switch
                {
                    ".cs"     => new MonoScript(),
                    ".asmdef" => new AssemblyDefinitionAsset(),
                    ".asset"  => ReadAsset(assetPath),
                    _         => null
                };
                if (asset == null) return null;
                asset.guid = guid;
                Loaded[guid] = asset;
            }
            return asset as T;
        }

        public static void CreateAsset(Object asset, string path)
        {
            WriteAsset(asset, path);
            Refresh();
            asset.guid = Paths.First(p => p.Value == path).Key;
            Loaded[asset.guid] = asset;
        }

        // The object's type name, its public string, number and bool fields, and the GUID of each
        // asset that it references
        internal static void WriteAsset(Object asset, string path)
        {
            JObject fields = new JObject();
            foreach (FieldInfo field in asset.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                if (field.FieldType == typeof(string) || field.FieldType.IsPrimitive)
                {
                    fields[field.Name] = new JValue(field.GetValue(asset));
                }
                else if (typeof(Object).IsAssignableFrom(field.FieldType))
                {
                    fields[field.Name] = ((Object)field.GetValue(asset))?.guid;
                }
            }
            File.WriteAllText(path, new JObject { ["type"] = asset.GetType().FullName, ["fields"] = fields }.ToString());
        }

        // A new object of the saved type (its field initialisers run), the saved values set over them
        static Object ReadAsset(string path)
        {
            JObject root = JObject.Parse(File.ReadAllText(path));
            Type type = EditorHost.FindType((string)root["type"]);
            Object asset = (Object)Activator.CreateInstance(type);
            foreach (JProperty saved in ((JObject)root["fields"]).Properties())
            {
                FieldInfo field = type.GetField(saved.Name);
                if (field != null && typeof(Object).IsAssignableFrom(field.FieldType))
                {
                    field.SetValue(asset, LoadAssetAtPath<Object>(GUIDToAssetPath((string)saved.Value)));
                }
                else
                {
                    field?.SetValue(asset, saved.Value.ToObject(field.FieldType));
                }
            }
            return asset;
        }

        static bool Matches(string path, string filter)
        {
            if (filter == "t:MonoScript") return path.EndsWith(".cs");
            if (filter == "t:AssemblyDefinitionAsset") return path.EndsWith(".asmdef");
            if (filter.StartsWith("t:"))
            {
                return path.EndsWith(".asset") && (string)JObject.Parse(File.ReadAllText(path))["type"] == filter.Substring(2);
            }
            return Path.GetFileNameWithoutExtension(path).Contains(filter, StringComparison.OrdinalIgnoreCase);
        }
    }

    public static class EditorUtility
    {
        // Saves the asset again
        public static void SetDirty(Object target)
        {
            string path = AssetDatabase.GetAssetPath(target);
            if (path.EndsWith(".asset"))
            {
                AssetDatabase.WriteAsset(target, path);
            }
        }
    }

    public class MaterialEditor
    {
    }

    public class MaterialProperty
    {
        Vector4 _vectorValue;

        public MaterialProperty(Vector4 vectorValue)
        {
            _vectorValue = vectorValue;
        }

        /// <summary>
        /// Always false in this stub, where Unity reports whether the selected materials differ.
        /// </summary>
        public bool hasMixedValue => false;

        public Vector4 vectorValue
        {
            get => _vectorValue;
            set
            {
                _vectorValue = value;
                // Unity logs nothing on a set. The log lets a run show whether a drawer wrote the
                // property.
                Debug.Log($"Material property set to {value}");
            }
        }
    }

    public abstract class MaterialPropertyDrawer
    {
        public virtual void OnGUI(Rect position, MaterialProperty prop, string label, MaterialEditor editor)
        {
        }
    }
}

namespace UnityEditorInternal
{
    public class AssemblyDefinitionAsset : Object
    {
    }
}
