// Stand-in for the Godot engine, not the engine: the node tree, groups, the scene tree's frame, timers and animations.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Godot
{
    public class Node : GodotObject
    {
        private readonly List<Node> _children = new();
        private readonly HashSet<string> _groups = new();
        private Node _parent;
        internal SceneTree Tree;
        private bool _isReady;
        internal bool PhysicsProcessing = true;

        public StringName Name { get; set; } = "";

        public virtual void _Ready() { }
        public virtual void _Process(double delta) { }
        public virtual void _PhysicsProcess(double delta) { }
        public virtual void _UnhandledInput(InputEvent @event) { }
        public virtual void _UnhandledKeyInput(InputEvent @event) { }

        public Node GetParent() => _parent;
        public IReadOnlyList<Node> GetChildren() => _children;
        public SceneTree GetTree() => Tree;
        public bool IsInsideTree() => Tree != null;

        public T GetNode<T>(string path) where T : class
        {
            var node = this;
            // Every part must name a direct child: '..', absolute paths and unique names are not
            // resolved, and a missing node throws KeyNotFoundException, where Godot logs an error
            // and returns null.
            foreach (var part in path.Split('/'))
                node = node._children.FirstOrDefault(c => (string)c.Name == part)
                    ?? throw new KeyNotFoundException($"Node not found: \"{path}\" from \"{Name}\"");
            return (T)(object)node;
        }

        public void AddChild(Node node)
        {
            // A sibling's name is made unique with a number, as Godot's readable names are.
            var name = (string)node.Name == "" ? node.GetType().Name : (string)node.Name;
            node.Name = name;
            for (var i = 2; _children.Any(c => (string)c.Name == (string)node.Name); i++) node.Name = name + i;
            node._parent = this;
            _children.Add(node);
            if (Tree == null) return;
            foreach (var n in node.Subtree()) n.Tree = Tree;
            node.Ready();
        }

        private void Ready()
        {
            foreach (var child in _children.ToList()) child.Ready();
            if (_isReady) return;
            _isReady = true;
            _Ready();
        }

        internal IEnumerable<Node> Subtree() => _children.SelectMany(c => c.Subtree()).Prepend(this);

        public void QueueFree() => SceneTree.Current.Frees.Add(this);

        public void Free()
        {
            _parent?._children.Remove(this);
            _parent = null;
            foreach (var n in Subtree().ToList())
            {
                n.Tree = null;
                n.Freed = true;
            }
        }

        public void AddToGroup(StringName group, bool persistent = false) => _groups.Add((string)group);
        public void RemoveFromGroup(StringName group) => _groups.Remove((string)group);
        public bool IsInGroup(StringName group) => _groups.Contains((string)group);
        public void SetPhysicsProcess(bool enable) => PhysicsProcessing = enable;
    }

    public class SceneTree : GodotObject
    {
        internal static SceneTree Current;
        internal readonly List<Action> Deferred = new();
        internal readonly List<Node> Frees = new();
        internal double PhysicsDelta;
        private readonly List<SceneTreeTimer> _timers = new();
        private PackedScene _scene;
        private double _second;
        private int _frames;

        public SceneTree()
        {
            Current = this;
            Root = new Node { Name = "root", Tree = this };
            Engine.TimeScale = 1;
            Engine.Fps = 0;
            Input.Reset();
        }

        public Node Root { get; }
        public Node CurrentScene { get; private set; }

        internal List<Node> Nodes() => Root.Subtree().ToList();

        public void ChangeSceneToPacked(PackedScene packed)
        {
            _scene = packed;
            ReloadCurrentScene();
        }

        public void ReloadCurrentScene()
        {
            CurrentScene?.Free();
            CurrentScene = _scene.Instantiate();
            Root.AddChild(CurrentScene);
        }

        public void CallGroup(StringName group, StringName method, params Variant[] args)
        {
            foreach (var node in GetNodesInGroup(group)) Call(node, (string)method, args);
        }

        public List<Node> GetNodesInGroup(StringName group) => Nodes().Where(n => n.IsInGroup(group)).ToList();
        public Node GetFirstNodeInGroup(StringName group) => Nodes().FirstOrDefault(n => n.IsInGroup(group));
        public int GetNodeCountInGroup(StringName group) => GetNodesInGroup(group).Count;

        public SceneTreeTimer CreateTimer(double timeSec, bool processAlways = true, bool processInPhysics = false, bool ignoreTimeScale = false)
        {
            // processAlways and processInPhysics are ignored here; every such timer counts down in
            // Step after the physics pass.
            var timer = new SceneTreeTimer { TimeLeft = timeSec, IgnoreTimeScale = ignoreTimeScale };
            _timers.Add(timer);
            return timer;
        }

        // For the host: one frame of delta seconds: physics, timers, animations, _Process, then deferred calls and frees.
        public void Step(double delta)
        {
            Engine.Frames++;
            var scaled = delta * Engine.TimeScale;
            PhysicsDelta = scaled;
            foreach (var n in Nodes().Where(n => n.PhysicsProcessing))
                if (n.IsInsideTree()) n._PhysicsProcess(scaled);
            foreach (var t in _timers.ToList())
                if (t.Advance(t.IgnoreTimeScale ? delta : scaled)) _timers.Remove(t);
            foreach (var n in Nodes())
                if (n is Timer timer && n.IsInsideTree()) timer.Advance(scaled);
            foreach (var n in Nodes())
                if (n is AnimationPlayer player && n.IsInsideTree()) player.Advance(scaled);
            _frames++;
            _second += delta;
            // Fps comes from the deltas passed to Step, not from real time as in Godot: 60 steps
            // of 1/60 s fill one second and set 60, and the 1e-9 absorbs the rounding of the
            // summed fractions.
            if (_second >= 1 - 1e-9)
            {
                Engine.Fps = _frames;
                _frames = 0;
                _second -= 1;
            }
            foreach (var n in Nodes())
                if (n.IsInsideTree()) n._Process(scaled);
            while (Deferred.Count > 0)
            {
                var call = Deferred[0];
                Deferred.RemoveAt(0);
                call();
            }
            foreach (var n in Frees.ToList()) n.Free();
            Frees.Clear();
        }
    }

    public class SceneTreeTimer : GodotObject
    {
        internal bool IgnoreTimeScale;
        public event Action Timeout;
        public double TimeLeft { get; set; }

        internal bool Advance(double delta)
        {
            TimeLeft -= delta;
            if (TimeLeft > 1e-9) return false;
            Timeout?.Invoke();
            EmitSignal((string)SignalName.Timeout);
            return true;
        }

        public static class SignalName
        {
            public static readonly StringName Timeout = "timeout";
        }
    }

    public class Timer : Node
    {
        public double WaitTime { get; set; } = 1;
        public bool OneShot { get; set; }
        private double _timeLeft;
        public event Action Timeout;

        /// <summary>
        /// Start takes no time argument and only resets the countdown, while Godot's Start(timeSec)
        /// can also replace WaitTime.
        /// </summary>
        public void Start() => _timeLeft = WaitTime;
        public void Stop() => _timeLeft = 0;

        internal void Advance(double delta)
        {
            if (_timeLeft <= 0) return;
            _timeLeft -= delta;
            if (_timeLeft > 1e-9) return;
            _timeLeft = OneShot ? 0 : WaitTime;
            Timeout?.Invoke();
        }
    }

    public class AnimationPlayer : Node
    {
        private double _position;
        // For the host: the lengths of the scene's animations; one without a length loops and never finishes.
        public Dictionary<string, double> Lengths { get; } = new();
        public string CurrentAnimation { get; private set; } = "";
        public event Action<StringName> AnimationFinished;

        public void Play(StringName name)
        {
            if ((string)name == CurrentAnimation) return;
            CurrentAnimation = (string)name;
            _position = 0;
        }

        internal void Advance(double delta)
        {
            if (!Lengths.TryGetValue(CurrentAnimation, out var length)) return;
            _position += delta;
            if (_position < length - 1e-9) return;
            var finished = CurrentAnimation;
            CurrentAnimation = "";
            AnimationFinished?.Invoke(finished);
        }
    }
}
