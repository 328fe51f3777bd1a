// Stand-in for the Godot engine, not the engine: 3D nodes and bodies. No physics engine: the world is a flat
// floor at y = 0, overlaps are reported by the host, navigation is a straight line.
using System;
using System.Linq;

namespace Godot
{
    public class Node3D : Node
    {
        public Transform3D Transform { get; set; } = Transform3D.Identity;
        public bool Visible { get; set; } = true;

        public Vector3 Position
        {
            get => Transform.Origin;
            set => Transform = new(Transform.Basis, value);
        }

        public Vector3 Rotation
        {
            get => Transform.Basis.GetEuler();
            set => Transform = new(Basis.FromEuler(value), Transform.Origin);
        }

        private Transform3D ParentTransform => GetParent() is Node3D parent ? parent.GlobalTransform : Transform3D.Identity;

        public Transform3D GlobalTransform
        {
            get => ParentTransform * Transform;
            set => Transform = ParentTransform.Inverse() * value;
        }

        public Vector3 GlobalPosition
        {
            get => GlobalTransform.Origin;
            set => GlobalTransform = new(GlobalTransform.Basis, value);
        }

        public void LookAt(Vector3 target, Vector3? up = null)
        {
            var origin = GlobalPosition;
            // Here a target at the node's own position makes the call return silently; Godot's
            // LookAt prints an error for it instead, and compares the positions approximately
            // rather than with ==.
            if (target == origin) return;
            GlobalTransform = new(Basis.LookingAt(target - origin, up ?? Vector3.Up), origin);
        }

        public void RotateX(float angle) => Transform = new(Basis.FromEuler(new(angle, 0, 0)) * Transform.Basis, Transform.Origin);
        public void RotateY(float angle) => Transform = new(Basis.FromEuler(new(0, angle, 0)) * Transform.Basis, Transform.Origin);
    }

    public class CollisionObject3D : Node3D
    {
        public uint CollisionMask { get; set; } = 1;

        /// <summary>
        /// There is no range check here, and C# masks the shift count, so layer 33 sets bit 0;
        /// Godot rejects layer numbers outside 1 to 32 with an error.
        /// </summary>
        public void SetCollisionMaskValue(int layerNumber, bool value) =>
            CollisionMask = value ? CollisionMask | 1u << layerNumber - 1 : CollisionMask & ~(1u << layerNumber - 1);

        public bool GetCollisionMaskValue(int layerNumber) => (CollisionMask & 1u << layerNumber - 1) != 0;
    }

    public class PhysicsBody3D : CollisionObject3D
    {
        /// <summary>
        /// This stub returns a fixed vector; Godot returns the gravity acting on the body, from
        /// project settings and gravity areas.
        /// </summary>
        public Vector3 GetGravity() => new(0, -9.8f, 0);
    }

    public class StaticBody3D : PhysicsBody3D { }

    public class CharacterBody3D : PhysicsBody3D
    {
        private bool _onFloor;
        public Vector3 Velocity { get; set; }
        public bool IsOnFloor() => _onFloor;

        public bool MoveAndSlide()
        {
            var position = GlobalPosition + Velocity * (float)GetTree().PhysicsDelta;
            _onFloor = position.Y <= 0;
            if (_onFloor)
            {
                position.Y = 0;
                Velocity = new(Velocity.X, Math.Max(Velocity.Y, 0), Velocity.Z);
            }
            GlobalPosition = position;
            // This always returns false here; Godot's MoveAndSlide returns true when the body
            // collided during the move.
            return false;
        }
    }

    public class CollisionShape3D : Node3D
    {
        private bool _disabled;

        // As in Godot, a shape can't change while an overlap's signal runs: SetDeferred changes it after.
        public bool Disabled
        {
            get => _disabled;
            set
            {
                if (Area3D.FlushingQueries) Console.Error.WriteLine($"{Name}: Disabled not changed during an overlap's signal");
                else _disabled = value;
            }
        }
    }

    public class Area3D : CollisionObject3D
    {
        public event Action<Node3D> BodyEntered;
        public event Action<Area3D> AreaEntered;
        internal static bool FlushingQueries;

        private bool Monitoring => IsInsideTree() && GetChildren().Any(c => c is CollisionShape3D { Disabled: false });

        // For the host: a body or an area overlaps this one.
        public void ReportBodyEntered(Node3D body) => Report(() => BodyEntered?.Invoke(body));

        public void ReportAreaEntered(Area3D area) => Report(() => AreaEntered?.Invoke(area));

        private void Report(Action signal)
        {
            if (!Monitoring) return;
            FlushingQueries = true;
            try { signal(); }
            finally { FlushingQueries = false; }
        }
    }

    public class Marker3D : Node3D { }

    public class Camera3D : Node3D { }

    public class OmniLight3D : Node3D
    {
        public Color LightColor { get; set; } = new(1, 1, 1);
    }

    public class Sprite3D : Node3D
    {
        public Texture2D Texture { get; set; }
    }

    public class Skeleton3D : Node3D
    {
        public void PhysicalBonesStartSimulation()
        {
            foreach (var child in GetChildren())
                if (child is PhysicalBone3D bone) bone.Simulating = true;
        }
    }

    public class PhysicalBone3D : Node3D
    {
        internal bool Simulating;
        public Vector3 LinearVelocity { get; set; }
        public bool IsSimulatingPhysics() => Simulating;
        public void ApplyCentralImpulse(Vector3 impulse) => LinearVelocity += impulse;
    }

    public class NavigationAgent3D : Node
    {
        public Vector3 TargetPosition { get; set; }
        public Vector3 GetNextPathPosition() => TargetPosition;
    }
}
