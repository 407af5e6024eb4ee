/*
 * Provides an inspector that renames C# namespaces for the scripts under one assembly definition,
 * with a ScriptableObject that marks the folder to work in and holds a reference to that asmdef.
 * The editor scans the helper asset's folder and sub-folders. When it finds exactly one asmdef, it
 * fills parallel arrays of script paths, file names, MonoScript references and current namespaces,
 * all indexed from the same GUID list. Buttons pass the edited names to NamespaceHelperUtility,
 * which rewrites the files and the asmdef. An AssetDatabase refresh then lets projectChanged
 * rescan, so the lists show the new state.
 */
using System.IO;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEditor;
using UnityEditorInternal;

[CreateAssetMenu(fileName = "NamespaceHelper", menuName = "- Community Modules/NamespaceHelper")]
public class NamespaceHelper : ScriptableObject
{
    /// <summary>
    /// Filled in by CheckASMDEFAsset while empty if an asmdef sits directly in the helper asset's
    /// own folder, or set by hand in the inspector.
    /// </summary>
    public AssemblyDefinitionAsset ASMDEFAsset;
}

[CustomEditor(typeof(NamespaceHelper))]
public class NamespaceHelperEditor : Editor
{
    [Header("V1.3 [2026, 10, 15]")]
    
    string _asmdefAssetGuid = string.Empty;
    string _asmdefAssetPath;
    string _rootNamespace;

    /// <summary>
    /// The four arrays are parallel: index i of each refers to the same script, because ScanProject
    /// builds all of them from one GUID list.
    /// </summary>
    string[] _scriptsPath      = new string[ 0 ];
    string[] _scriptsName      = new string[ 0 ];
    string[] _scriptsNameSpace = new string[ 0 ];
    MonoScript[] _scripts       = new MonoScript[ 0 ];

    /// <summary>
    /// Set once the first inspector draw has run Setup; after that, rescans come only from
    /// projectChanged.
    /// </summary>
    bool _initFlag;
    /// <summary>
    /// When either flag is set the inspector shows only a warning, and the script arrays keep
    /// whatever the last successful scan stored.
    /// </summary>
    bool _multipleASMDEFsFound;
    bool _asmdefNotFound;

    bool    _sectionAsmdef;
    bool    _sectionScripts;
    GUIStyle _fontStyle;

    /// <summary>
    /// The editor rescans whenever project assets change, so the lists follow files that are added,
    /// moved or renamed elsewhere, until it is destroyed.
    /// </summary>
    NamespaceHelperEditor()
    {
        EditorApplication.projectChanged += Setup;
    }
    void OnDestroy()
    {
        EditorApplication.projectChanged -= Setup;
    }
    void Setup()
    {
        _fontStyle       = new GUIStyle { fontSize = 18 };
        _fontStyle.normal.textColor = Color.white;
        _fontStyle.fontStyle        = FontStyle.Bold;
        ScanProject();
    }
    void ScanProject()
    {
        Debug.Log("[NamespaceHelperEditor] Scan Project");

        NamespaceHelper so = target as NamespaceHelper;
        
        // Find all ASMDEF in the project
        string[] ASMDEFGuids = GetASMDEFsInProject( so );
        // Exactly one asmdef is required because the root namespace and every rename are tied to
        // it; zero or several only set a warning flag.
        int numASMDEFFound = ASMDEFGuids.Length;
        if (numASMDEFFound > 1)
        {
            _multipleASMDEFsFound = true;
            _asmdefNotFound       = false;
        }
        else if (numASMDEFFound == 0)
        {
            _multipleASMDEFsFound = false;
            _asmdefNotFound       = true;
        }
        else
        {
            _multipleASMDEFsFound = false;
            _asmdefNotFound       = false;
            
            _asmdefAssetGuid = ASMDEFGuids[0];
            _asmdefAssetPath = AssetDatabase.GUIDToAssetPath(_asmdefAssetGuid);
            // The assembly's name field, not its rootNamespace field, seeds the namespace text
            // field.
            _rootNamespace   = NamespaceHelperUtility.GetAsmdefName(_asmdefAssetPath);

            string[] guids              = GetAllScriptGUID(so);
            _scriptsPath      = GetScriptsPath( guids );
            _scriptsName      = GetScriptsName( guids );
            _scripts          = GetScriptsReference( guids ); 
            // Namespaces are read from the file text, so each scan opens every script under the
            // folder.
            _scriptsNameSpace = GetScriptsNameSpace( _scriptsPath );
        }
    }

    public override void OnInspectorGUI()
    {
        // The first draw builds the font style and runs the first scan.
        if (!_initFlag)
        {
            Setup(); 
            _initFlag = true;
        }
        
        NamespaceHelper so = target as NamespaceHelper;

        // Runs on every draw but only acts while the reference is empty.
        CheckASMDEFAsset(so);
        
        if (_multipleASMDEFsFound)
        {
            EditorGUILayout.HelpBox("More than one AssemblyDefinition found !", MessageType.Warning);
            return;
        }

        if (_asmdefNotFound)
        {
            EditorGUILayout.HelpBox($"No AssemblyDefinition file found in folder or sub-folders", MessageType.Warning);
            return;
        }
            
        EditorGUILayout.Space(6);
        
        {
            _fontStyle.fontSize = 18;
            EditorGUILayout.LabelField("Namespace Helper", _fontStyle);
            EditorGUILayout.LabelField("Rename the namespace of all your scripts in one click !");
        }
        
        EditorGUILayout.Space(6);

        EditorGUILayout.BeginHorizontal();
        _rootNamespace = EditorGUILayout.TextField("Namespace:", _rootNamespace);
        // Cleaning on every frame keeps the field valid while typing; for example "1My..Game!"
        // loses the symbol, has its dots collapsed and its leading digit stripped, giving
        // "My.Game".
        _rootNamespace = NamespaceHelperUtility.FormatNamespace(_rootNamespace);

        if (GUILayout.Button("Rename All", GUILayout.Width(80)))
        {
            if (_asmdefAssetGuid.Length == 0 || _rootNamespace.Length == 0)
            {
                // Nothing to rename
            }
            else
            {
                // Renames declarations under the old root while keeping sub-namespace suffixes,
                // then renames the asmdef and its file, backing up each changed file first.
                NamespaceHelperUtility.RenameAll(_asmdefAssetPath, _rootNamespace);
            }
        }
        EditorGUILayout.EndHorizontal();
        
        EditorGUILayout.Space(6);

        _sectionAsmdef = EditorGUILayout.BeginFoldoutHeaderGroup(_sectionAsmdef, "Assembly Definition Asset");
        if (_sectionAsmdef)
        {
            EditorGUILayout.LabelField("This is the *.asmdef file of your project");
            
            EditorGUILayout.Space(6);
            EditorGUILayout.BeginHorizontal();
        
            EditorGUI.BeginChangeCheck();
            so.ASMDEFAsset = EditorGUILayout.ObjectField(so.ASMDEFAsset, typeof(AssemblyDefinitionAsset), false) as AssemblyDefinitionAsset;
            if (EditorGUI.EndChangeCheck())
            {
                // Marked dirty, as the auto-assignment is, so a reference set by hand is saved too
                EditorUtility.SetDirty(so);
            }
            // Every Begin call must be closed before returning, or IMGUI reports mismatched layout
            // groups; this return also hides the Scripts section until an asmdef is assigned.
            if (so.ASMDEFAsset == null)
            {
                EditorGUILayout.EndHorizontal();
                EditorGUILayout.EndFoldoutHeaderGroup();
                return;
            }
            
            _rootNamespace = EditorGUILayout.TextField(_rootNamespace);
            _rootNamespace = NamespaceHelperUtility.FormatNamespace(_rootNamespace);
            
            if (GUILayout.Button("Rename", GUILayout.Width(60)))
            {
                if (_asmdefAssetGuid.Length == 0 || _rootNamespace.Length == 0)
                {
                    // Nothing to rename
                }
                else
                {
                    // Writes both name and rootNamespace into the asmdef and renames the file to
                    // match, unless another asmdef already has that file name; scripts are left
                    // untouched.
                    NamespaceHelperUtility.SetAsmdefName(_asmdefAssetPath, _rootNamespace);
                    // Imports the edited files; the resulting project change rescans the lists.
                    AssetDatabase.Refresh();
                }
            }
            EditorGUILayout.EndHorizontal();
        }
        EditorGUILayout.EndFoldoutHeaderGroup();
        
        EditorGUILayout.Space(6);
        
        _sectionScripts = EditorGUILayout.BeginFoldoutHeaderGroup(_sectionScripts, "Scripts");
        if (_sectionScripts)
        {
            EditorGUILayout.LabelField("Here is the list of all the scripts under the Assembly Definition Asset (Same folder or lower)");
            EditorGUILayout.LabelField("You can individually rename the namespace of scripts here.");
            
            EditorGUILayout.Space(6);
            EditorGUILayout.BeginHorizontal();
            EditorGUILayout.LabelField("Scripts");
            EditorGUILayout.LabelField("NameSpace");
            EditorGUILayout.EndHorizontal();
        
            for (int i = 0; i < _scriptsName.Length; i++)
            {
                // Guards the index into _scripts in case the arrays differ in length.
                if (i >= _scripts.Length) continue;
                
                EditorGUILayout.BeginHorizontal();
                
                EditorGUILayout.ObjectField(_scripts[i], typeof(MonoScript), false);
                // Edits here stay in memory only and, unlike the root field, are not passed
                // through FormatNamespace; the next rescan overwrites them.
                _scriptsNameSpace[i] = EditorGUILayout.TextField(_scriptsNameSpace[i]);
                
                if (GUILayout.Button("Rename", GUILayout.Width(60)))
                {
                    // Every namespace declaration in the file becomes exactly this text; the file
                    // is backed up first, and nothing is written if the text is unchanged.
                    NamespaceHelperUtility.SetScriptNamespace(_scriptsPath[i], _scriptsNameSpace[i], _asmdefAssetPath);
                    AssetDatabase.Refresh();
                }
                EditorGUILayout.EndHorizontal();
            }
            
            EditorGUILayout.Space(6);
            EditorGUILayout.BeginHorizontal();
            if (GUILayout.Button("Rename all scripts", GUILayout.Width(160)))
            {
                for (int i = 0; i < _scriptsPath.Length; i++)
                {
                    if (_rootNamespace.Length == 0)
                    {
                        // No change
                    }
                    else
                    {
                        // Sets every declaration to the bare root, so "Old.Sub" also becomes the
                        // root, unlike Rename All, which keeps suffixes.
                        NamespaceHelperUtility.SetScriptNamespace(_scriptsPath[i], _rootNamespace, _asmdefAssetPath);
                    }
                }
                // A single refresh after the loop rather than one per file.
                AssetDatabase.Refresh();
            }
            EditorGUILayout.EndHorizontal();
        }
        EditorGUILayout.EndFoldoutHeaderGroup();
    }
    
    // Get All Script GUID in project
    string[] GetAllScriptGUID(NamespaceHelper so)
    {
        // An unsaved helper has no asset path; returning an empty array leaves the lists empty.
        string o_path = AssetDatabase.GetAssetPath(so);
        if (o_path.Length == 0)
        {
            return new string[0];
        }
        // FindAssets searches this folder and all of its sub-folders.
        string o_folder = Path.GetDirectoryName(o_path);

        // Find all scripts
        return AssetDatabase.FindAssets("t:MonoScript", new[] { o_folder });
    }
    
    string[] GetScriptsPath(string[] guids)
    {
        string[] paths = new string[guids.Length];
            
        for (int i = 0; i < guids.Length; i++)
        {
            paths[i] = AssetDatabase.GUIDToAssetPath(guids[i]);
        }

        return paths;
    }

    string[] GetScriptsName(string[] guids)
    {
        string[] names = new string[guids.Length];
        
        for (int i = 0; i < guids.Length; i++)
        {
            string path     = AssetDatabase.GUIDToAssetPath(guids[i]);
            // The file name includes its extension, for example "Player.cs"; only the array's
            // length is used, as the bound of the script loop.
            names[i] = Path.GetFileName(path);
        }
        
        return names;
    }
    
    MonoScript[] GetScriptsReference(string[] guids)
    {
        MonoScript[] scripts = new MonoScript[guids.Length];
        
        for (int i = 0; i < guids.Length; i++)
        {
            string path     = AssetDatabase.GUIDToAssetPath(guids[i]);
            // Null if the path doesn't load as a MonoScript; the row's object field is then empty.
            scripts[i] = AssetDatabase.LoadAssetAtPath<MonoScript>(path);
        }
        
        return scripts;
    }
    
    string[] GetScriptsNameSpace(string[] paths)
    {
        string[] namespaces = new string[paths.Length];
        for (int i = 0; i < paths.Length; i++)
        {
            namespaces[i] = NamespaceHelperUtility.GetScriptNamespace(paths[i]);
        }
        return namespaces;
    }
    
    // Automatically assign ASMDEF based on current folder
    void CheckASMDEFAsset(NamespaceHelper so)
    {
        if (so.ASMDEFAsset == null)
        {
            string path = AssetDatabase.GetAssetPath(so);
            if (path.Length == 0)
            {
                return;
            }
            string folder     =  Path.GetDirectoryName(path);
            string[] guids    = AssetDatabase.FindAssets("t:AssemblyDefinitionAsset", new[] { folder });
            foreach (string guid in guids)
            {
                string ASMDEFAssetPath = AssetDatabase.GUIDToAssetPath(guid);
                string ASMDEFAssetFolder = Path.GetDirectoryName(ASMDEFAssetPath);
                // FindAssets also returns asmdefs in sub-folders; this comparison keeps only those
                // directly beside the helper, and if there are several, the last one loaded wins.
                if (string.Equals(folder, ASMDEFAssetFolder, System.StringComparison.OrdinalIgnoreCase))
                {
                    var ASMDEFAsset = AssetDatabase.LoadAssetAtPath<AssemblyDefinitionAsset>(ASMDEFAssetPath);
                    if (ASMDEFAsset != null)
                    {
                        so.ASMDEFAsset = ASMDEFAsset;
                        // Marking the asset dirty lets Unity save the assigned reference.
                        EditorUtility.SetDirty(so);
                        Debug.Log("[NamespaceHelperEditor] Auto assign ASMDEF asset.");
                    }
                }
            }
        }
    }
    
    /// <summary>
    /// Unlike CheckASMDEFAsset, this also counts asmdefs in sub-folders, so a nested one makes the
    /// scan report several.
    /// </summary>
    string[] GetASMDEFsInProject(NamespaceHelper so)
    {
        string o_path = AssetDatabase.GetAssetPath(so);
        if (o_path.Length == 0)
        {
            return new string[0];
        }
        string o_folder = Path.GetDirectoryName(o_path);
        
        // Find all ASMDEF
        return AssetDatabase.FindAssets("t:AssemblyDefinitionAsset", new[] { o_folder });
    }
}
