using System;
using System.IO;
using UnityEditor;
using UnityEngine;
using Xunit;

public class DrawerAndDescriptorTests
{
    [Fact]
    public void RemapSlidersWidensTheRowAndWritesOnlyAMovedHandle()
    {
        MaterialProperty prop = new MaterialProperty(new Vector4(0.2f, 0.8f, 0, 0));
        Action draw = () => new RemapSliders().OnGUI(new Rect(0, 0, 300, 18), prop, "Remap", new MaterialEditor());

        string output = Project.Output(() => EditorHost.Draw(draw));
        // 105 + 195 = 300, the width of the row passed to the drawer.
        Assert.Contains("MinMaxSlider Remap: 0.2 0.8 (label width 105, field width 195)", output);
        // The first pass has no input, so the property must not be written.
        Assert.DoesNotContain("Material property set", output);
        Assert.Equal((150f, 50f), (EditorGUIUtility.labelWidth, EditorGUIUtility.fieldWidth));

        // The slider is the first and only control of the pass, so it is control 1.
        EditorHost.Type(1, "0.3 0.7");
        Project.Output(() => EditorHost.Draw(draw));
        Assert.Equal(new Vector4(0.3f, 0.7f, 0, 0), prop.vectorValue);
    }

    [Fact]
    public void DescriptorStartsWithDefaultsAndLoadsSavedValues()
    {
        Project.Open();
        const string Asset = "Assets/Plugins/Plugin Descriptor.asset";
        // The menu name holds spaces and follows the folder. "type 1" goes to the first field
        // drawn, Name.
        string first = Project.RunExample($"create Assets/Plugins - Community Modules/Plugin Descriptor\ninspect {Asset}\ntype 1 Net Tools\n").Output;
        Assert.Contains("TextField Version 1.0.0", first);
        Assert.Contains($"TextField DateVersion {DateTime.Now:dd/MM/yyyy}", first);
        // Notes is empty, so the line ends with the space after the label.
        Assert.Contains("[5] TextField Notes \n", first);

        // Changing the saved date checks that saved values override the field initialisers on
        // load.
        File.WriteAllText(Asset, File.ReadAllText(Asset).Replace(DateTime.Now.ToString("dd/MM/yyyy"), "01/02/2025"));
        string second = Project.RunExample($"inspect {Asset}\n").Output;
        Assert.Contains("TextField Name Net Tools", second);
        Assert.Contains("TextField DateVersion 01/02/2025", second);
    }
}
