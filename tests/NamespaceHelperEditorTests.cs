using System.IO;
using System.Text.RegularExpressions;
using UnityEditor;
using UnityEngine;
using Object = UnityEngine.Object;
using Xunit;

public class NamespaceHelperEditorTests
{
    Editor _editor;
    string _output;

    // The helper asset in this folder, and its inspector drawn once; the last one is destroyed, as the host does
    void Inspect(string folder)
    {
        // The first test expects one "Scan Project" per Refresh after a second Inspect, so the
        // editor being replaced must be destroyed first.
        if (_editor != null) Object.DestroyImmediate(_editor);
        NamespaceHelper helper = new NamespaceHelper();
        // Saving the asset in the folder under test gives the helper a path there. Each Inspect
        // creates a fresh asset.
        AssetDatabase.CreateAsset(helper, folder + "/NamespaceHelper.asset");
        _editor = Editor.CreateEditor(helper);
        Draw();
    }

    /// <summary>
    /// The last output is kept so that Click and Type can find a control's number by its printed
    /// text.
    /// </summary>
    void Draw() => _output = Project.Output(() => EditorHost.Draw(_editor.OnInspectorGUI));

    void Click(string control)
    {
        // Control numbers shift as foldouts open and close, so they are looked up in the latest
        // drawing.
        EditorHost.Click(Project.Control(_output, control));
        Draw();
    }

    void Type(string control, string text)
    {
        EditorHost.Type(Project.Control(_output, control), text);
        Draw();
    }

    [Fact]
    public void InspectorScansAssignsCleansTypingAndFollowsTheProject()
    {
        Project.OpenGame();
        Inspect("Assets/Game");
        Assert.IsType<NamespaceHelperEditor>(_editor);
        Assert.Contains("Auto assign ASMDEF asset.", _output);
        Assert.Contains("TextField Namespace: Game", _output);

        // The leading digit, the space and the empty segment are removed, leaving "MyMod.Core".
        Type("TextField Namespace: Game", "1My Mod..Core");
        Assert.Contains("TextField Namespace: MyMod.Core", _output);

        Click("Foldout Assembly Definition Asset (closed)");
        Click("Foldout Scripts (closed)");
        Assert.Contains("ObjectField AssemblyDefinitionAsset: Assets/Game/Game.asmdef", _output);
        Assert.Contains("ObjectField MonoScript: Assets/Game/AI/Enemy.cs\n[9] TextField Game.AI", _output);

        // A script added after the inspector is open must show on the next drawing once the
        // project is refreshed.
        Project.Write("Assets/Game/Boss.cs", "namespace Game.Boss { }");
        AssetDatabase.Refresh();
        Draw();
        Assert.Contains("ObjectField MonoScript: Assets/Game/Boss.cs", _output);

        Inspect("Assets/Game");
        Assert.Single(Regex.Matches(Project.Output(AssetDatabase.Refresh), "Scan Project"));
    }

    [Fact]
    public void RenameAllButtonRenamesAndTheNextDrawingShowsIt()
    {
        Project.OpenGame();
        Inspect("Assets/Game");
        Type("TextField Namespace: Game", "Studio");
        Click("Foldout Assembly Definition Asset (closed)");
        Click("Button Rename All");

        Assert.StartsWith("namespace Studio.AI\n", File.ReadAllText("Assets/Game/AI/Enemy.cs"));
        Assert.Equal("Studio", NamespaceHelperUtility.GetAsmdefName("Assets/Game/Studio.asmdef"));
        Assert.Contains("ObjectField AssemblyDefinitionAsset: Assets/Game/Studio.asmdef", _output);
    }

    [Fact]
    public void AsmdefRenameLeavesTheScripts()
    {
        Project.OpenGame();
        Inspect("Assets/Game");
        Click("Foldout Assembly Definition Asset (closed)");
        Type("TextField Game", "Core");
        Click("Button Rename");

        Assert.Equal("Core", NamespaceHelperUtility.GetAsmdefRootNamespace("Assets/Game/Core.asmdef"));
        // The asmdef's .meta is renamed along with it.
        Assert.True(File.Exists("Assets/Game/Core.asmdef.meta"));
        Assert.StartsWith("namespace Game.AI\n", File.ReadAllText("Assets/Game/AI/Enemy.cs"));
    }

    [Fact]
    public void ScriptRowRenamesThatScriptOnly()
    {
        Project.OpenGame();
        Inspect("Assets/Game");
        Click("Foldout Scripts (closed)");
        Type("TextField Game.AI", "Some.Where");
        Click("Button Rename");

        Assert.StartsWith("namespace Some.Where\n", File.ReadAllText("Assets/Game/AI/Enemy.cs"));
        Assert.StartsWith("namespace Game\n", File.ReadAllText("Assets/Game/Player.cs"));
        Assert.Contains("TextField Some.Where", _output);
    }

    [Fact]
    public void RenameAllScriptsGivesThemTheRootNamespace()
    {
        Project.OpenGame();
        Inspect("Assets/Game");
        Click("Foldout Scripts (closed)");
        Click("Button Rename all scripts");

        Assert.StartsWith("namespace Game\n", File.ReadAllText("Assets/Game/AI/Enemy.cs"));
        // Renaming the scripts leaves the asmdef file unchanged.
        Assert.Equal("{\"name\":\"Game\"}", File.ReadAllText("Assets/Game/Game.asmdef"));
    }

    [Fact]
    public void InspectorWarnsWithoutASingleAsmdef()
    {
        Project.OpenGame("Assets/Game/Tools/Tools.asmdef", "{\"name\":\"Tools\"}");
        Inspect("Assets/Game");
        // The warning is the last line drawn.
        Assert.Equal("HelpBox Warning: More than one AssemblyDefinition found !", _output.Trim().Split('\n')[^1]);

        Directory.CreateDirectory("Assets/Empty");
        Inspect("Assets/Empty");
        Assert.Contains("HelpBox Warning: No AssemblyDefinition file found", _output);
    }
}
