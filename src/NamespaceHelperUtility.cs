using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
using UnityEditor;
using UnityEngine;

// Rename script namespaces in bulk. The backup folder next to the asmdef holds
// a copy (*.txt) of the previous version of every modified file.
//
// The asmdef to work on is found through the single NamespaceHelper asset of the project.
//
// Entry points:
// - the NamespaceHelper.asset inspector
// - the command line, so it can run from a script:
//   Unity.exe -BatchMode -projectPath <path> -executeMethod NamespaceHelperUtility.RenameFromCommandLine -namespace <Name>

public static class NamespaceHelperUtility
{
    #region Constants

    /// <summary>
    /// The backup folder lies inside the scripts folder. Copies end in .txt, so they are not picked
    /// up as MonoScript assets.
    /// </summary>
    public const string BackupFolderName = "#Scripts Backup";
    public const int    MaxNameLength    = 40;

    private const string LogPrefix = "[NamespaceHelper]";

    // The first namespace declaration of a cs file
    private static readonly Regex NamespaceDeclaration = new Regex(
        @"^(\s*namespace\s+)([A-Za-z_]\w*(?:\.[A-Za-z_]\w*)*)", RegexOptions.Multiline);

    #endregion

    #region Renaming

    // Rename the root namespace of the project, and move all the scripts under it.
    // The asmdef is found the same way as everywhere else : the single NamespaceHelper asset.
    public static bool RenameAll(string newNamespace)
    {
        string asmdefPath = FindWorldAsmdef();
        if (asmdefPath == null) return false;

        return RenameAll(asmdefPath, newNamespace);
    }
    
    public static bool RenameAll(string asmdefPath, string newNamespace)
    {
        // Check that the new name is valid
        if (!IsValidName(newNamespace, out string error))
        {
            Debug.LogError($"{LogPrefix} Invalid namespace \"{newNamespace}\": {error}");
            return false;
        }

        // The asmdef give us the namespace to change, and the folder of the scripts
        if (string.IsNullOrEmpty(asmdefPath) || !File.Exists(asmdefPath))
        {
            Debug.LogError($"{LogPrefix} Assembly definition not found: \"{asmdefPath}\".");
            return false;
        }

        // Make sure that the new asmdef does not already exist somewhere else
        if (!CanRenameAsmdef(asmdefPath, newNamespace))
        {
            return false;
        }

        // This is read before SetAsmdefName rewrites the file. Read afterwards, it would return
        // the new name and no declaration would match the old prefix.
        string oldNamespace = GetAsmdefRootNamespace(asmdefPath);
        string[] scripts = GetScriptPaths(asmdefPath);

        int changedScripts = 0;
        foreach (string scriptPath in scripts)
        {
            // Scripts are rewritten before the asmdef, and their changes are not undone if
            // SetAsmdefName fails. This is why the name clash check above comes first.
            if (RenameScriptNamespace(scriptPath, oldNamespace, newNamespace, asmdefPath))
            {
                changedScripts++;
            }
        }

        string newAsmdefPath = SetAsmdefName(asmdefPath, newNamespace);
        AssetDatabase.Refresh();

        Debug.Log($"{LogPrefix} Renamed \"{oldNamespace}\" to \"{newNamespace}\": " +
                  $"{changedScripts} of {scripts.Length} scripts changed, asmdef is now \"{newAsmdefPath}\".");
        // Success depends only on the asmdef step. Zero changed scripts still counts as success.
        return newAsmdefPath != null;
    }

    // Called from the command line : Unity.exe -executeMethod NamespaceHelperUtility.RenameFromCommandLine -namespace <Name>
    public static void RenameFromCommandLine()
    {
        string newNamespace = null;
        string[] args = System.Environment.GetCommandLineArgs();
        // The loop stops one short of the end so args[i + 1] always exists. A trailing
        // "-namespace" with no value is ignored, and when the flag appears twice the last one
        // wins.
        for (int i = 0; i < args.Length - 1; i++)
        {
            if (args[i] == "-namespace") newNamespace = args[i + 1];
        }

        bool success = newNamespace != null && RenameAll(newNamespace);
        if (newNamespace == null)
        {
            Debug.LogError($"{LogPrefix} Missing argument: -namespace <Name>.");
        }

        // Only batch mode exits, with code 1, so a calling script can see the failure. In the
        // interactive editor a failure is only logged.
        if (Application.isBatchMode && !success)
        {
            EditorApplication.Exit(1);
        }
    }

    // What the namespaces look like now
    public static string GetStatus()
    {
        string asmdefPath = FindWorldAsmdef();
        if (asmdefPath == null) return $"{LogPrefix} No world asmdef found (see the error above).";

        string rootNamespace = GetAsmdefRootNamespace(asmdefPath);
        string[] scripts = GetScriptPaths(asmdefPath);

        StringBuilder report = new StringBuilder();
        report.AppendLine($"{LogPrefix} Asmdef: {asmdefPath}");
        report.AppendLine($"Assembly name: {GetAsmdefName(asmdefPath)}, root namespace: {rootNamespace}, scripts: {scripts.Length}");

        int outside = 0;
        foreach (string scriptPath in scripts)
        {
            string scriptNamespace = GetScriptNamespace(scriptPath);
            // A script with no namespace counts as outside unless the root namespace is empty too.
            if (!IsInNamespace(scriptNamespace, rootNamespace))
            {
                report.AppendLine($"Outside the root namespace: {scriptPath} " +
                                  $"({(scriptNamespace.Length == 0 ? "no namespace" : scriptNamespace)})");
                outside++;
            }
        }

        report.AppendLine(outside == 0
            ? "All scripts are in the root namespace."
            : $"{outside} scripts outside the root namespace.");

        string result = report.ToString();
        Debug.Log(result);
        return result;
    }
    
    #endregion

    #region Namespaces

    // Valid namespace : letters, digits and dots, each part starting with a letter
    public static bool IsValidName(string name, out string error)
    {
        error = null;
        // The checks run in order (empty, length, pattern), and the first failure gives the
        // message.
        if (string.IsNullOrEmpty(name))
        {
            error = "it is empty.";
        }
        else if (name.Length > MaxNameLength)
        {
            error = $"it is longer than {MaxNameLength} characters.";
        }
        else if (!Regex.IsMatch(name, @"^[A-Za-z][A-Za-z0-9]*(\.[A-Za-z][A-Za-z0-9]*)*$"))
        {
            error = "use only letters, digits and dots, and start each part with a letter.";
        }
        return error == null;
    }

    // Clean a namespace : remove invalid characters, remove empty parts
    // and digits at the beginning of a part.
    public static string FormatNamespace(string namespaceName)
    {
        if (string.IsNullOrEmpty(namespaceName))
        {
            return string.Empty;
        }

        // Remove everything except letters, digits and dots
        string clean = Regex.Replace(namespaceName, @"[^A-Za-z0-9\.]", "");
        // Collapse repeated dots and split
        string[] parts = Regex.Replace(clean, @"\.{2,}", ".")
                              .Split(new[] { '.' }, System.StringSplitOptions.RemoveEmptyEntries);

        string formatted = string.Empty;
        foreach (string part in parts)
        {
            // A part cannot start with a digit
            string sub = Regex.Replace(part, @"^\d+", "");
            // A part made only of digits disappears: "A.123.B" becomes "A.B".
            if (sub.Length != 0)
            {
                formatted += sub + ".";
            }
        }

        // This removes the dot left by the last append: "Mod.Core." becomes "Mod.Core".
        return formatted.Trim('.');
    }

    // The namespace of a script, based on its first namespace declaration
    public static string GetScriptNamespace(string scriptPath)
    {
        // Only the first match counts. A file-scoped "namespace X;" also matches, since the
        // pattern stops after the name.
        Match match = NamespaceDeclaration.Match(File.ReadAllText(scriptPath));
        return match.Success ? match.Groups[2].Value : string.Empty;
    }

    // Replace the namespace declarations of a script
    public static bool SetScriptNamespace(string scriptPath, string newNamespace, string asmdefPath)
    {
        return RewriteScriptNamespaces(scriptPath, asmdefPath,
            oldName => newNamespace);
    }

    #endregion

    #region .asmdef

    // Replace the name of an assembly definition (and the root namespace, to keep it consistent)
    public static string SetAsmdefName(string asmdefPath, string newName)
    {
        if (string.IsNullOrEmpty(asmdefPath) || !File.Exists(asmdefPath))
        {
            Debug.LogError($"{LogPrefix} Assembly definition not found: \"{asmdefPath}\".");
            return null;
        }

        if (!CanRenameAsmdef(asmdefPath, newName))
        {
            return null;
        }

        // Unity paths use forward slashes
        asmdefPath = asmdefPath.Replace('\\', '/');

        // The copy is taken before the JSON is rewritten, so the backup holds the old name.
        SaveBackup(asmdefPath, asmdefPath);

        // The name and the root namespace can differ, keep both in sync
        JObject root = JObject.Parse(File.ReadAllText(asmdefPath));
        root["name"] = newName;
        root["rootNamespace"] = newName;
        // JObject.ToString writes indented JSON, so the file's original layout is not kept.
        File.WriteAllText(asmdefPath, root.ToString());

        // An asmdef must have the same name as its file
        string newAsmdefPath = GetRenamedAsmdefPath(asmdefPath, newName);
        // The comparison is ordinal so a change of case only, for example "mymod" to "MyMod",
        // still renames the file.
        if (!string.Equals(asmdefPath, newAsmdefPath, System.StringComparison.Ordinal))
        {
            // The move goes through a temporary name because a case-only rename on a
            // case-insensitive file system would otherwise target the same file. The .meta file
            // follows so the asset keeps its GUID.
            string tempPath = asmdefPath + ".renaming";
            File.Move(asmdefPath, tempPath);
            File.Move(tempPath, newAsmdefPath);
            File.Move(asmdefPath + ".meta", tempPath + ".meta");
            File.Move(tempPath + ".meta", newAsmdefPath + ".meta");
        }

        return newAsmdefPath;
    }

    // The name of the assembly, like "MyMod.UserCode"
    public static string GetAsmdefName(string asmdefPath)
    {
        JObject root = JObject.Parse(File.ReadAllText(asmdefPath));
        return root["name"]?.ToString() ?? string.Empty;
    }

    // The root namespace, equal to the name of the assembly when there is one
    public static string GetAsmdefRootNamespace(string asmdefPath)
    {
        JObject root = JObject.Parse(File.ReadAllText(asmdefPath));
        string rootNamespace = root["rootNamespace"]?.ToString();
        // Example: {"name":"MyMod.UserCode","rootNamespace":""} returns "MyMod.UserCode".
        return string.IsNullOrEmpty(rootNamespace) ? (root["name"]?.ToString() ?? string.Empty) : rootNamespace;
    }

    // Every cs file under the asmdef folder (the asmdef is at the root of the world scripts folder)
    public static string[] GetScriptPaths(string asmdefPath)
    {
        string folder = Path.GetDirectoryName(asmdefPath).Replace('\\', '/');
        string[] guids = AssetDatabase.FindAssets("t:MonoScript", new[] { folder });
        string[] paths = new string[guids.Length];
        for (int i = 0; i < guids.Length; i++)
        {
            paths[i] = AssetDatabase.GUIDToAssetPath(guids[i]);
        }
        return paths;
    }
    
    #endregion

    #region Internals

    // The asmdef to work on : the only one in the world scripts folder (where the NamespaceHelper asset lives)
    public static string FindWorldAsmdef()
    {
        string[] helpers = AssetDatabase.FindAssets("t:NamespaceHelper");
        // Zero or several helper assets are an error, so no asmdef is guessed.
        if (helpers.Length != 1)
        {
            Debug.LogError($"{LogPrefix} Expected exactly one NamespaceHelper asset in the project, found {helpers.Length}. " +
                           $"Create one in the world scripts folder (Assets > Create > - Community Modules > NamespaceHelper), " +
                           $"or call RenameAll(asmdefPath, newNamespace).");
            return null;
        }

        string folder = Path.GetDirectoryName(AssetDatabase.GUIDToAssetPath(helpers[0])).Replace('\\', '/');
        // Asmdefs in sub-folders count too, so a nested asmdef makes this fail.
        string[] asmdefs = AssetDatabase.FindAssets("t:AssemblyDefinitionAsset", new[] { folder });
        if (asmdefs.Length != 1)
        {
            Debug.LogError($"{LogPrefix} Expected exactly one assembly definition in \"{folder}\" and its sub-folders, found {asmdefs.Length}.");
            return null;
        }

        return AssetDatabase.GUIDToAssetPath(asmdefs[0]);
    }

    private static string GetRenamedAsmdefPath(string asmdefPath, string newName)
    {
        return Path.Combine(Path.GetDirectoryName(asmdefPath), newName + ".asmdef").Replace('\\', '/');
    }

    // Renaming the root namespace also renames the asmdef, make sure the new name is free
    private static bool CanRenameAsmdef(string asmdefPath, string newName)
    {
        string newAsmdefPath = GetRenamedAsmdefPath(asmdefPath, newName);
        // The current path is compared without case, so a case-only rename is not blocked by
        // File.Exists finding the asmdef itself.
        if (!string.Equals(asmdefPath.Replace('\\', '/'), newAsmdefPath, System.StringComparison.OrdinalIgnoreCase)
            && File.Exists(newAsmdefPath))
        {
            Debug.LogError($"{LogPrefix} Cannot rename the asmdef: \"{newAsmdefPath}\" already exists.");
            return false;
        }
        return true;
    }

    // Replace the oldNamespace at the beginning of a namespace declaration
    private static bool RenameScriptNamespace(string scriptPath, string oldNamespace, string newNamespace, string asmdefPath)
    {
        return RewriteScriptNamespaces(scriptPath, asmdefPath, oldName =>
            oldNamespace.Length == 0 || !oldName.StartsWith(oldNamespace + ".")
                ? newNamespace
                : newNamespace + oldName.Substring(oldNamespace.Length));
    }

    // Rewrite the namespace declarations of a script : getNewName takes the old namespace,
    // for example "Old.Sub", and returns the new one, like "New.Sub"
    private static bool RewriteScriptNamespaces(string scriptPath, string asmdefPath, System.Func<string, string> getNewName)
    {
        string source = File.ReadAllText(scriptPath);
        string result = NamespaceDeclaration.Replace(source, match =>
            match.Groups[1].Value + getNewName(match.Groups[2].Value));

        // Files that do not change are neither backed up nor written, so Unity does not reimport
        // them.
        if (result == source)
        {
            return false;
        }

        SaveBackup(scriptPath, asmdefPath);
        File.WriteAllText(scriptPath, result);
        return true;
    }

    // True when namespace equals or is a sub-namespace of root, but not a sibling like RootOther
    private static bool IsInNamespace(string scriptNamespace, string rootNamespace)
    {
        // With root "Game": "Game" and "Game.AI" are inside, "GameOther" is not.
        return scriptNamespace == rootNamespace || scriptNamespace.StartsWith(rootNamespace + ".");
    }

    // Keep a copy of the previous version of a modified file
    private static void SaveBackup(string sourcePath, string asmdefPath)
    {
        string folder = Path.Combine(Path.GetDirectoryName(asmdefPath), BackupFolderName);
        Directory.CreateDirectory(folder);
        string timeStamp = System.DateTime.Now.ToString("yyyyMMdd-HHmmss");
        // The copy is named after the file plus the local time to the second, for example
        // "Player.cs._yyyyMMdd-HHmmss.txt", and a number when that name is already taken in that
        // second (a file of the same name elsewhere), "Player.cs._yyyyMMdd-HHmmss_2.txt".
        string backupPath = Path.Combine(folder, Path.GetFileName(sourcePath) + "._" + timeStamp + ".txt");
        for (int n = 2; File.Exists(backupPath); n++)
        {
            backupPath = Path.Combine(folder, Path.GetFileName(sourcePath) + "._" + timeStamp + "_" + n + ".txt");
        }
        File.Copy(sourcePath, backupPath, overwrite: true);
    }
    
    #endregion
}
