/*
 * Tests for the namespace tool. Each test opens a fresh project holding Game.asmdef, Player.cs,
 * AI/Enemy.cs and the outside script Assets/Other.cs. It then calls NamespaceHelperUtility
 * directly, or runs it in batch mode through the example host. Afterwards it reads the files back
 * to check namespaces, asmdef names, meta text and backups.
 */
using System.IO;
using UnityEditor;
using Xunit;

public class NamespaceHelperUtilityTests
{
    /// <summary>
    /// The -executeMethod target that the example host runs in batch mode.
    /// </summary>
    const string Rename = "NamespaceHelperUtility.RenameFromCommandLine";

    [Fact]
    public void BatchRenameMovesTheScriptsAndTheAsmdefAndExitsOneOnFailure()
    {
        Project.OpenGame();
        AssetDatabase.CreateAsset(new NamespaceHelper(), "Assets/Game/NamespaceHelper.asset");
        // The meta text is saved so the test can check that the renamed asmdef's meta keeps the
        // same contents.
        string meta = File.ReadAllText("Assets/Game/Game.asmdef.meta");

        // A name starting with a digit and a missing -namespace argument both exit with 1 and
        // leave Game.asmdef where it was.
        Assert.Equal(1, Project.RunExample("", "-batchmode", "-executeMethod", Rename, "-namespace", "1Bad").ExitCode);
        Assert.Equal(1, Project.RunExample("", "-batchmode", "-executeMethod", Rename).ExitCode);
        Assert.True(File.Exists("Assets/Game/Game.asmdef"));

        Assert.Equal(0, Project.RunExample("", "-batchmode", "-executeMethod", Rename, "-namespace", "Studio.Game").ExitCode);
        // Scripts under Assets/Game take the new root, and Game.AI keeps its suffix as
        // Studio.Game.AI. Assets/Other.cs is not under the asmdef folder, so it stays in Game.
        Assert.StartsWith("namespace Studio.Game\n", File.ReadAllText("Assets/Game/Player.cs"));
        Assert.StartsWith("namespace Studio.Game.AI\n", File.ReadAllText("Assets/Game/AI/Enemy.cs"));
        Assert.StartsWith("namespace Game\n", File.ReadAllText("Assets/Other.cs"));
        Assert.False(File.Exists("Assets/Game/Game.asmdef"));
        Assert.Equal("Studio.Game", NamespaceHelperUtility.GetAsmdefRootNamespace("Assets/Game/Studio.Game.asmdef"));
        Assert.Equal(meta, File.ReadAllText("Assets/Game/Studio.Game.asmdef.meta"));
        Assert.Equal(3, Directory.GetFiles("Assets/Game/" + NamespaceHelperUtility.BackupFolderName, "*.txt").Length);
    }

    [Fact]
    public void StatusNamesTheScriptsOutsideTheRootNamespace()
    {
        Project.OpenGame("Assets/Game/GameOther.cs", "namespace GameOther { }");
        AssetDatabase.CreateAsset(new NamespaceHelper(), "Assets/Game/NamespaceHelper.asset");

        string status = NamespaceHelperUtility.GetStatus();

        // The count of 3 is Player.cs, Enemy.cs and the added GameOther.cs; Other.cs is not
        // counted. GameOther begins with "Game" but is still reported as outside the root, so
        // plain text prefixes don't count as inside.
        Assert.Contains("Assembly name: Game, root namespace: Game, scripts: 3", status);
        Assert.Contains("Outside the root namespace: Assets/Game/GameOther.cs (GameOther)", status);
        Assert.Contains("1 scripts outside the root namespace.", status);
    }

    [Fact]
    public void InvalidNamesAreRefusedAndTypedNamesCleaned()
    {
        Assert.False(NamespaceHelperUtility.IsValidName("", out string error));
        Assert.Equal("it is empty.", error);
        // 41 characters is one more than the 40-character limit.
        Assert.False(NamespaceHelperUtility.IsValidName(new string('A', 41), out error));
        Assert.Contains("longer than 40", error);
        Assert.False(NamespaceHelperUtility.IsValidName("Studio.1Game", out error));
        Assert.True(NamespaceHelperUtility.IsValidName("Studio.Game2", out _));

        // Spaces, empty segments and leading digits are dropped. "1My Mod..Core" gives
        // "MyMod.Core", and the all-digit segment in "A.123.B." vanishes along with the trailing
        // dot.
        Assert.Equal("MyMod.Core", NamespaceHelperUtility.FormatNamespace("1My Mod..Core"));
        Assert.Equal("A.B", NamespaceHelperUtility.FormatNamespace("A.123.B."));
    }

    [Fact]
    public void RenameKeepsSubNamespacesAndMovesOthersUnderTheRoot()
    {
        Project.OpenGame("Assets/Game/GameOther.cs", "namespace GameOther { }");

        // The sub-namespace Game.AI becomes New.AI. GameOther is outside the root, so it becomes
        // exactly New rather than New.GameOther.
        Assert.True(NamespaceHelperUtility.RenameAll("Assets/Game/Game.asmdef", "New"));

        Assert.StartsWith("namespace New.AI\n", File.ReadAllText("Assets/Game/AI/Enemy.cs"));
        Assert.Equal("namespace New { }", File.ReadAllText("Assets/Game/GameOther.cs"));
    }

    [Fact]
    public void RenameIsRefusedWhenTheTargetAsmdefExists()
    {
        // A New.asmdef already in the folder makes RenameAll return false and change nothing:
        // scripts and Game.asmdef keep their text.
        Project.OpenGame("Assets/Game/New.asmdef", "{\"name\":\"New\"}");

        Assert.False(NamespaceHelperUtility.RenameAll("Assets/Game/Game.asmdef", "New"));

        Assert.StartsWith("namespace Game\n", File.ReadAllText("Assets/Game/Player.cs"));
        Assert.Equal("{\"name\":\"Game\"}", File.ReadAllText("Assets/Game/Game.asmdef"));
    }

    [Fact]
    public void RenameThatOnlyChangesCaseRenamesTheFiles()
    {
        Project.OpenGame();
        string meta = File.ReadAllText("Assets/Game/Game.asmdef.meta");

        // Only the case differs from Game, yet the file is still renamed to GAME.asmdef with its
        // meta, and exactly one asmdef remains.
        Assert.True(NamespaceHelperUtility.RenameAll("Assets/Game/Game.asmdef", "GAME"));

        Assert.Equal(new[] { "Assets/Game/GAME.asmdef" }, Directory.GetFiles("Assets/Game", "*.asmdef"));
        Assert.Equal(meta, File.ReadAllText("Assets/Game/GAME.asmdef.meta"));
        Assert.StartsWith("namespace GAME.AI\n", File.ReadAllText("Assets/Game/AI/Enemy.cs"));
    }

    [Fact]
    public void RootNamespaceFallsBackToTheName()
    {
        // An empty rootNamespace falls back to the asmdef's name.
        Project.Open("Assets/Game.asmdef", "{\"name\":\"Game\",\"rootNamespace\":\"\"}");

        Assert.Equal("Game", NamespaceHelperUtility.GetAsmdefRootNamespace("Assets/Game.asmdef"));
    }
}
