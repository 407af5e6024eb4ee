// Part of the Unity editor stand-in alone, with no counterpart in Unity: what the host (example/
// or a test) hands the editor. The loaded editor code, and the one input that the next drawing
// pass gives to a control, as the user's click or keystroke. As in Unity, a pass with input runs
// once for the input event, unseen, and once more to repaint.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

public static class EditorHost
{
    static int _control;
    static int _inputControl;
    static string _inputText;
    static bool _repaint = true;

    // The types of the loaded editor code: this assembly and every loaded one that references it
    public static IEnumerable<Type> Types
    {
        get
        {
            Assembly editor = typeof(EditorHost).Assembly;
            return AppDomain.CurrentDomain.GetAssemblies()
                .Where(a => a == editor || a.GetReferencedAssemblies().Any(n => n.Name == editor.GetName().Name))
                .SelectMany(a => a.GetTypes());
        }
    }

    public static Type FindType(string name)
    {
        return Types.FirstOrDefault(t => t.FullName == name);
    }

    // A click on control n of the next pass: a button returns true, a foldout header toggles
    public static void Click(int control)
    {
        _inputControl = control;
        _inputText    = null;
    }

    // Text typed into control n of the next pass
    public static void Type(int control, string text)
    {
        _inputControl = control;
        _inputText    = text;
    }

    // One drawing pass (two with input): controls are counted from 1, and the input is used up
    public static void Draw(Action pass)
    {
        _control = 0;
        if (_inputControl != 0)
        {
            _repaint = false;
            try
            {
                pass();
            }
            finally
            {
                _repaint      = true;
                _inputControl = 0;
                _inputText    = null;
            }
            _control = 0;
        }
        pass();
    }

    // What a GUI call draws: one line, seen when repainting
    internal static void Print(string line)
    {
        if (_repaint)
        {
            Console.WriteLine(line);
        }
    }

    // Numbers the next control; true when the input is for it (typed is null for a click)
    internal static bool Input(out int control, out string typed)
    {
        control = ++_control;
        bool hit = control == _inputControl;
        typed = hit ? _inputText : null;
        return hit;
    }
}
