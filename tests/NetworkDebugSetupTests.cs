/*
 * Tests for the Setup Debug Networking menu item. Each test runs it with console output captured
 * and then reads back the Fusion config. They check that RaldaVio.Network is added to
 * AssembliesToWeave, that other settings survive, that an already listed name is left alone, and
 * that a missing config only gives a warning.
 */
using System.IO;
using UnityEditor;
using Xunit;

public class NetworkDebugSetupTests
{
    const string Config = "Assets/Photon/NetworkProjectConfig.fusion";
    const string Setup  = "Community/Setup Debug Networking";

    [Fact]
    public void SetupAddsTheAssemblyAndRunsTheWeaverWithTheNewList()
    {
        Project.Open(Config, "{\"AssembliesToWeave\":[\"Assembly-CSharp\"],\"PeerMode\":1}", "Assets/Docs/NetworkProjectConfig.txt", "");
        // The first run adds the assembly. The config is then rewritten with Extra, so the second
        // run's weaver message and list must come from the file as it is now.
        Project.Output(() => EditorApplication.ExecuteMenuItem(Setup));
        File.WriteAllText(Config, "{\"AssembliesToWeave\":[\"Assembly-CSharp\",\"Extra\"],\"PeerMode\":1}");

        string output = Project.Output(() => EditorApplication.ExecuteMenuItem(Setup));

        Assert.Contains("[Fusion] Weaver: would weave Assembly-CSharp, Extra, RaldaVio.Network", output);
        Assert.Equal(new[] { "Assembly-CSharp", "Extra", "RaldaVio.Network" },
                     Fusion.NetworkProjectConfig.Deserialize(File.ReadAllText(Config)).AssembliesToWeave);
        // PeerMode survives, and the rewritten config has a space after each colon.
        Assert.Contains("\"PeerMode\": 1", File.ReadAllText(Config));
    }

    [Fact]
    public void SetupLeavesAListedNameAndWarnsWithoutConfig()
    {
        // A lowercase entry counts as already listed. The weaver is not run, and the file stays
        // exactly as written.
        string listed = "{\"AssembliesToWeave\":[\"raldavio.network\"]}";
        Project.Open(Config, listed);
        string output = Project.Output(() => EditorApplication.ExecuteMenuItem(Setup));
        Assert.Contains("Fusion config is valid.", output);
        Assert.DoesNotContain("Weaver", output);
        Assert.Equal(listed, File.ReadAllText(Config));

        // Project.Open with no files means there is no config at all: only a warning is printed,
        // and nothing is created under Assets.
        Project.Open();
        Assert.Contains("Warning: [NetworkDebugSetup] Fusion config error", Project.Output(() => EditorApplication.ExecuteMenuItem(Setup)));
        Assert.Empty(Directory.GetFiles("Assets", "*", SearchOption.AllDirectories));
    }
}
