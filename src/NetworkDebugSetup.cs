/*
 * Makes sure the Fusion project config lists the assembly in AssemblyName among the assemblies to
 * weave, adding it and running the weaver if it is absent.
 */
using System.IO;
using System.Linq;
using UnityEditor;
using UnityEngine;
using Fusion;

[InitializeOnLoad]
public static class NetworkDebugSetup
{
    private const string AssemblyName = "RaldaVio.Network";

    static NetworkDebugSetup()
    {
        // Deferred until the editor finishes loading so the asset database can be queried; this
        // runs after each domain reload.
        EditorApplication.delayCall += Ensure;
    }

    [MenuItem("Community/Setup Debug Networking")]
    private static void ManualSetup() => Ensure();

    private static void Ensure()
    {
        if (Application.isPlaying) return;
        
        // The name search may return other assets; only the first path ending in .fusion is used.
        string configPath = AssetDatabase.FindAssets("NetworkProjectConfig")
            .Select(AssetDatabase.GUIDToAssetPath)
            .FirstOrDefault(p => p.EndsWith(".fusion", System.StringComparison.OrdinalIgnoreCase));

        if (string.IsNullOrEmpty(configPath))
        {
            Debug.LogWarning("[NetworkDebugSetup] Fusion config error, NetworkProjectConfig.fusion not found.");
            return;
        }
   
        var config = NetworkProjectConfig.Deserialize(File.ReadAllText(configPath));
        var list = config.AssembliesToWeave != null ? new System.Collections.Generic.List<string>(config.AssembliesToWeave) : new System.Collections.Generic.List<string>();
      
        // The match ignores case, so a differently cased entry counts as present and nothing is
        // written.
        if (list.Any(a => string.Equals(a, AssemblyName, System.StringComparison.OrdinalIgnoreCase)))
        {
                Debug.Log("[NetworkDebugSetup] Fusion config is valid.");
                return;
        }
    
        list.Add(AssemblyName);
        config.AssembliesToWeave = list.ToArray();
        File.WriteAllText(configPath, NetworkProjectConfig.Serialize(config));
        AssetDatabase.ImportAsset(configPath);
        // Drops the cached global config so the next access reads the new file before the weaver
        // runs.
        Fusion.NetworkProjectConfig.UnloadGlobal();
        Debug.Log($"[NetworkDebugSetup] Added '{AssemblyName}' to AssembliesToWeave.");
       
        EditorApplication.ExecuteMenuItem("Tools/Fusion/Run Weaver");
    }
}
