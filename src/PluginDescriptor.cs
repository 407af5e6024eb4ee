using System;

using UnityEditor;
using UnityEngine;


/// <summary>
/// Describes a community plugin: its scripts, dependencies, version and notes.
/// </summary>
[CreateAssetMenu(fileName = "Plugin Descriptor", menuName = "- Community Modules/Plugin Descriptor" )]
public class PluginDescriptor : ScriptableObject
{
    public string Name;
    public string Author;
    
    [Space]
    
    public MonoScript[] Scripts;
    public PluginDescriptor[] Dependencies;

    public string Version = "1.0.0";
    /// <summary>
    /// This is set from the local date when the asset is created. On load, the saved value replaces
    /// it.
    /// </summary>
    public string DateVersion = DateTime.Now.ToString("dd/MM/yyyy");

    [TextArea(0, 12)]
    public string Notes = "";
}
