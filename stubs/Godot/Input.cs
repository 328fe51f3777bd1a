// Stand-in for the Godot engine, not the engine: input events and the input map read from project.godot.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace Godot
{
    public enum Key : long
    {
        Space = 32, A = 65, D = 68, S = 83, T = 84, W = 87, Escape = 4194305, Shift = 4194325,
    }

    public enum MouseButton : long
    {
        Left = 1, Right = 2,
    }

    public class InputEvent : Resource
    {
        public bool Pressed { get; set; }
        public bool IsActionPressed(StringName action) => Pressed && Input.Matches((string)action, this);
    }

    public class InputEventKey : InputEvent
    {
        public Key PhysicalKeycode { get; set; }
    }

    public class InputEventMouseButton : InputEvent
    {
        public MouseButton ButtonIndex { get; set; }
    }

    public class InputEventMouseMotion : InputEvent
    {
        public Vector2 Relative { get; set; }
    }

    public static class Input
    {
        public enum MouseModeEnum { Visible, Hidden, Captured }

        // The frame in which each held action was first pressed.
        private static readonly Dictionary<string, ulong> Held = new();
        private static readonly Dictionary<string, (bool Key, long Code)[]> Map = ReadMap();

        /// <summary>
        /// Setting the mode only stores it; no cursor is hidden or captured, as Godot would do.
        /// </summary>
        public static MouseModeEnum MouseMode { get; set; }

        public static bool IsActionJustPressed(StringName action) => Held.TryGetValue((string)action, out var frame) && frame == Engine.Frames;

        public static Vector2 GetVector(StringName negativeX, StringName positiveX, StringName negativeY, StringName positiveY)
        {
            var v = new Vector2(Strength(positiveX) - Strength(negativeX), Strength(positiveY) - Strength(negativeY));
            return v.Length() > 1 ? v / v.Length() : v;
        }

        private static float Strength(StringName action) => Held.ContainsKey((string)action) ? 1 : 0;

        // For the host: keeps the pressed state and hands the event to the tree's unhandled-input methods.
        public static void ParseInputEvent(InputEvent @event)
        {
            foreach (var action in Map.Keys.Where(a => Matches(a, @event)))
                if (!@event.Pressed) Held.Remove(action);
                else Held.TryAdd(action, Engine.Frames + 1);
            // Every node in the tree gets the event in tree order from root, and nothing can mark
            // it handled; Godot first passes it to _Input and the GUI, then visits nodes
            // deepest-first and stops once one handles it.
            foreach (var node in SceneTree.Current.Nodes())
            {
                if (!node.IsInsideTree()) continue;
                node._UnhandledInput(@event);
                if (@event is InputEventKey) node._UnhandledKeyInput(@event);
            }
        }

        internal static bool Matches(string action, InputEvent @event) => Map.TryGetValue(action, out var bindings) && bindings.Any(b => @event switch
        {
            InputEventKey key => b.Key && (long)key.PhysicalKeycode == b.Code,
            InputEventMouseButton button => !b.Key && (long)button.ButtonIndex == b.Code,
            _ => false,
        });

        internal static void Reset()
        {
            Held.Clear();
            MouseMode = MouseModeEnum.Visible;
        }

        private static Dictionary<string, (bool, long)[]> ReadMap()
        {
            var dir = new DirectoryInfo(AppContext.BaseDirectory);
            while (!File.Exists(Path.Combine(dir.FullName, "project.godot"))) dir = dir.Parent ?? throw new FileNotFoundException("project.godot");
            var map = new Dictionary<string, (bool, long)[]> { ["ui_cancel"] = new[] { (true, (long)Key.Escape) } };
            var section = "";
            foreach (var line in File.ReadLines(Path.Combine(dir.FullName, "project.godot")))
            {
                if (line.StartsWith('[')) section = line;
                else if (section == "[input]" && Regex.Match(line, @"^(\w+)=") is { Success: true } name)
                    map[name.Groups[1].Value] = Regex.Matches(line, @"Object\((\w+),[^)]*""(?:physical_keycode|button_index)"":(\d+)")
                        .Select(m => (m.Groups[1].Value == "InputEventKey", long.Parse(m.Groups[2].Value))).ToArray();
            }
            return map;
        }
    }
}
