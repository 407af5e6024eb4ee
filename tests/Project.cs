using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEditor;
using Xunit;

// The tests share the working directory and the editor stand-in's static state
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// A project folder made for one test: it becomes the working directory, as Unity's project does
static class Project
{
    // Assets/Game/Game.asmdef with Player.cs (Game) and AI/Enemy.cs (Game.AI), and Assets/Other.cs (Game)
    public static void OpenGame(params string[] pathsAndTexts)
    {
        Open(new[]
        {
            "Assets/Game/Game.asmdef", "{\"name\":\"Game\"}",
            "Assets/Game/Player.cs", "namespace Game\n{\n    class Player { }\n}\n",
            "Assets/Game/AI/Enemy.cs", "namespace Game.AI\n{\n    class Enemy { }\n}\n",
            "Assets/Other.cs", "namespace Game\n{\n    class Other { }\n}\n"
        }.Concat(pathsAndTexts).ToArray());
    }

    // A new folder with these files (path, text, path, text...), imported, with src/ loaded as the host loads it
    public static void Open(params string[] pathsAndTexts)
    {
        Assembly.Load("CommunityModules");
        Directory.SetCurrentDirectory(Directory.CreateTempSubdirectory("project").FullName);
        Directory.CreateDirectory("Assets");
        for (int i = 0; i < pathsAndTexts.Length; i += 2)
        {
            Write(pathsAndTexts[i], pathsAndTexts[i + 1]);
        }
        EditorApplication.projectChanged = null;
        AssetDatabase.Refresh();
    }

    public static void Write(string path, string text)
    {
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        File.WriteAllText(path, text);
    }

    // What the action prints
    public static string Output(Action action)
    {
        TextWriter console = Console.Out;
        StringWriter output = new StringWriter();
        Console.SetOut(output);
        try
        {
            action();
        }
        finally
        {
            Console.SetOut(console);
        }
        return output.ToString();
    }

    // The number of the first drawn control whose line is this text
    public static int Control(string output, string text)
    {
        return int.Parse(Regex.Match(output, $@"^\[(\d+)\] {Regex.Escape(text)}$", RegexOptions.Multiline).Groups[1].Value);
    }

    // The example host, on this project, with these arguments and this standard input
    public static (int ExitCode, string Output) RunExample(string input, params string[] args)
    {
        ProcessStartInfo start = new ProcessStartInfo("dotnet") { RedirectStandardInput = true, RedirectStandardOutput = true };
        start.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "example.dll"));
        start.ArgumentList.Add("-projectPath");
        start.ArgumentList.Add(Directory.GetCurrentDirectory());
        args.ToList().ForEach(start.ArgumentList.Add);
        using Process process = Process.Start(start);
        process.StandardInput.Write(input);
        process.StandardInput.Close();
        string output = process.StandardOutput.ReadToEnd();
        process.WaitForExit();
        return (process.ExitCode, output);
    }
}
