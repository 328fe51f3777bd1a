// Stand-in for the Godot engine, not the engine: objects, names, variants, signals, resources, Engine and GD.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace Godot
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public sealed class ExportAttribute : Attribute { }

    public sealed class StringName
    {
        private readonly string _name;
        public StringName(string name) => _name = name ?? "";
        public static implicit operator StringName(string from) => new(from);
        public static explicit operator string(StringName from) => from?._name;
        public static bool operator ==(StringName left, StringName right) => left?._name == right?._name;
        public static bool operator !=(StringName left, StringName right) => !(left == right);
        public override bool Equals(object obj) => obj is StringName other && other._name == _name;
        public override int GetHashCode() => _name.GetHashCode();
        public override string ToString() => _name;
    }

    /// <summary>
    /// Only int, bool and GodotObject convert to a Variant here, kept as the object itself; Godot's
    /// Variant also takes strings, floats, vectors and more.
    /// </summary>
    public readonly struct Variant
    {
        private Variant(object obj) => Obj = obj;
        public object Obj { get; }
        public static implicit operator Variant(int from) => new(from);
        public static implicit operator Variant(bool from) => new(from);
        public static implicit operator Variant(GodotObject from) => new(from);
    }

    public class GodotObject
    {
        private readonly Dictionary<string, List<Action>> _awaiting = new();
        internal bool Freed;

        public SignalAwaiter ToSignal(GodotObject source, StringName signal) => new(source, (string)signal, this);

        public void CallDeferred(StringName method, params Variant[] args) =>
            SceneTree.Current.Deferred.Add(() => Call(this, (string)method, args));

        public void SetDeferred(StringName property, Variant value) =>
            SceneTree.Current.Deferred.Add(() => GetType().GetProperty(Pascal((string)property)).SetValue(this, value.Obj));

        // A Godot snake_case name maps to PascalCase.
        private static string Pascal(string name) => string.Concat(name.Split('_').Select(part => char.ToUpper(part[0]) + part[1..]));

        internal void Await(string signal, Action then)
        {
            if (!_awaiting.TryGetValue(signal, out var list)) _awaiting[signal] = list = new();
            list.Add(then);
        }

        internal void EmitSignal(string signal)
        {
            if (!_awaiting.Remove(signal, out var list)) return;
            foreach (var then in list) then();
        }

        // Calls the public method of that name taking as many arguments; false when there is none.
        internal static bool Call(object target, string method, Variant[] args)
        {
            var found = target.GetType().GetMethods().FirstOrDefault(m => m.Name == Pascal(method) && m.GetParameters().Length == args.Length);
            if (found == null) return false;
            var types = found.GetParameters();
            found.Invoke(target, args.Select((a, i) => types[i].ParameterType.IsInstanceOfType(a.Obj)
                ? a.Obj : Convert.ChangeType(a.Obj, types[i].ParameterType)).ToArray());
            return true;
        }
    }

    public sealed class SignalAwaiter : INotifyCompletion
    {
        private Action _continuation;

        internal SignalAwaiter(GodotObject source, string signal, GodotObject caller) => source.Await(signal, () =>
        {
            IsCompleted = true;
            // A freed caller does not go on, as in Godot.
            if (!caller.Freed) _continuation?.Invoke();
        });

        public bool IsCompleted { get; private set; }
        public SignalAwaiter GetAwaiter() => this;
        public void OnCompleted(Action continuation) => _continuation = continuation;
        /// <summary>
        /// Always an empty array, whatever the signal; in Godot, awaiting a signal yields the
        /// arguments it was emitted with.
        /// </summary>
        public Variant[] GetResult() => Array.Empty<Variant>();
    }

    public static class Engine
    {
        internal static double Fps;
        internal static ulong Frames;
        public static double TimeScale { get; set; } = 1;
        public static double GetFramesPerSecond() => Fps;
    }

    public static class GD
    {
        public static uint Randi() => (uint)Random.Shared.NextInt64(0, 1L << 32);
    }

    public class Resource : GodotObject
    {
        internal static readonly Dictionary<string, Resource> Cache = new();
        public void TakeOverPath(string path) => Cache[path] = this;
    }

    public class PackedScene : Resource
    {
        private readonly Func<Node> _build;
        // For the host: the scene's node tree is built by this function, as loading a .tscn would.
        public PackedScene(Func<Node> build) => _build = build;
        public Node Instantiate() => _build();
    }

    public static class ResourceLoader
    {
        /// <summary>
        /// Only resources registered with TakeOverPath are found, and any other path gives null,
        /// unlike Godot, which loads the file from the project.
        /// </summary>
        public static T Load<T>(string path) where T : class => Resource.Cache.GetValueOrDefault(path) as T;
    }

    public class Texture2D : Resource { }

    public class ViewportTexture : Texture2D { }
}
