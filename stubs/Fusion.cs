// Stand-in for Photon Fusion's NetworkProjectConfig (Fusion can't be had here): the JSON of the
// project's NetworkProjectConfig.fusion, the cached global config, and the "Run Weaver" menu item,
// which logs the assemblies it would weave and touches no IL.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEditor;
using UnityEngine;

namespace Fusion
{
    public class NetworkProjectConfig
    {
        static NetworkProjectConfig _global;

        public string[] AssembliesToWeave;

        // The file's other settings, written back as they were read
        [JsonExtensionData]
        IDictionary<string, JToken> OtherSettings { get; set; }

        // The project's config, read once and kept until UnloadGlobal
        public static NetworkProjectConfig Global
        {
            get
            {
                if (_global == null)
                {
                    string path = AssetDatabase.FindAssets("NetworkProjectConfig")
                        .Select(AssetDatabase.GUIDToAssetPath)
                        .FirstOrDefault(p => p.EndsWith(".fusion"));
                    _global = path == null ? null : Deserialize(File.ReadAllText(path));
                }
                return _global;
            }
        }

        public static NetworkProjectConfig Deserialize(string json) => JsonConvert.DeserializeObject<NetworkProjectConfig>(json);

        public static string Serialize(NetworkProjectConfig config) => JsonConvert.SerializeObject(config, Formatting.Indented);

        public static void UnloadGlobal() => _global = null;

        [MenuItem("Tools/Fusion/Run Weaver")]
        static void RunWeaver()
        {
            Debug.Log($"[Fusion] Weaver: would weave {string.Join(", ", Global?.AssembliesToWeave ?? new string[0])}");
        }
    }
}
