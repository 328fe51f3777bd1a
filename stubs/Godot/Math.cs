// Stand-in for the Godot engine, not the engine: the math types that the scripts use.
using System;

namespace Godot
{
    public struct Vector2
    {
        public float X, Y;
        public Vector2(float x, float y) { X = x; Y = y; }
        public float Length() => MathF.Sqrt(X * X + Y * Y);
        public static Vector2 operator /(Vector2 v, float s) => new(v.X / s, v.Y / s);
    }

    public struct Vector3 : IEquatable<Vector3>
    {
        public float X, Y, Z;
        public Vector3(float x, float y, float z) { X = x; Y = y; Z = z; }
        public static Vector3 Zero => new(0, 0, 0);
        public static Vector3 Up => new(0, 1, 0);

        public static Vector3 operator +(Vector3 a, Vector3 b) => new(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
        public static Vector3 operator -(Vector3 v) => new(-v.X, -v.Y, -v.Z);
        public static Vector3 operator *(Vector3 a, Vector3 b) => new(a.X * b.X, a.Y * b.Y, a.Z * b.Z);
        public static Vector3 operator *(Vector3 v, float s) => new(v.X * s, v.Y * s, v.Z * s);
        public static Vector3 operator /(Vector3 v, float s) => new(v.X / s, v.Y / s, v.Z / s);
        public static bool operator ==(Vector3 a, Vector3 b) => a.Equals(b);
        public static bool operator !=(Vector3 a, Vector3 b) => !a.Equals(b);

        public float Length() => MathF.Sqrt(X * X + Y * Y + Z * Z);
        public Vector3 Normalized() => Length() == 0 ? Zero : this / Length();
        public Vector3 DirectionTo(Vector3 to) => (to - this).Normalized();
        public Vector3 Cross(Vector3 b) => new(Y * b.Z - Z * b.Y, Z * b.X - X * b.Z, X * b.Y - Y * b.X);
        public bool Equals(Vector3 other) => X == other.X && Y == other.Y && Z == other.Z;
        public override bool Equals(object obj) => obj is Vector3 other && Equals(other);
        public override int GetHashCode() => HashCode.Combine(X, Y, Z);
        /// <summary>
        /// Prints two decimals in the invariant culture, e.g. (0.00, 1.60, -20.00), while Godot
        /// prints the components unrounded.
        /// </summary>
        public override string ToString() => FormattableString.Invariant($"({X:0.00}, {Y:0.00}, {Z:0.00})");
    }

    // Columns X, Y, Z are the local axes.
    public struct Basis
    {
        public Vector3 X, Y, Z;
        public Basis(Vector3 x, Vector3 y, Vector3 z) { X = x; Y = y; Z = z; }
        public static Basis Identity => new(new(1, 0, 0), new(0, 1, 0), new(0, 0, 1));

        public static Vector3 operator *(Basis b, Vector3 v) => b.X * v.X + b.Y * v.Y + b.Z * v.Z;
        public static Basis operator *(Basis a, Basis b) => new(a * b.X, a * b.Y, a * b.Z);

        public Basis Transposed() => new(new(X.X, Y.X, Z.X), new(X.Y, Y.Y, Z.Y), new(X.Z, Y.Z, Z.Z));

        // Euler angles in Godot's YXZ order.
        public Vector3 GetEuler() => MathF.Abs(Z.Y) < 0.999999f
            ? new(MathF.Asin(-Z.Y), MathF.Atan2(Z.X, Z.Z), MathF.Atan2(X.Y, Y.Y))
            : new(MathF.Asin(-Z.Y), MathF.Atan2(-X.Z, X.X), 0);

        public static Basis FromEuler(Vector3 e)
        {
            float cx = MathF.Cos(e.X), sx = MathF.Sin(e.X), cy = MathF.Cos(e.Y), sy = MathF.Sin(e.Y), cz = MathF.Cos(e.Z), sz = MathF.Sin(e.Z);
            var rx = new Basis(new(1, 0, 0), new(0, cx, sx), new(0, -sx, cx));
            var ry = new Basis(new(cy, 0, -sy), new(0, 1, 0), new(sy, 0, cy));
            var rz = new Basis(new(cz, sz, 0), new(-sz, cz, 0), new(0, 0, 1));
            return ry * rx * rz;
        }

        public static Basis LookingAt(Vector3 target, Vector3 up)
        {
            var z = -target.Normalized();
            var x = up.Cross(z).Normalized();
            return new(x, z.Cross(x), z);
        }
    }

    public struct Transform3D
    {
        public Basis Basis;
        public Vector3 Origin;
        public Transform3D(Basis basis, Vector3 origin) { Basis = basis; Origin = origin; }
        public static Transform3D Identity => new(Basis.Identity, Vector3.Zero);

        public static Transform3D operator *(Transform3D a, Transform3D b) => new(a.Basis * b.Basis, a.Basis * b.Origin + a.Origin);

        public Transform3D Inverse()
        {
            var inverse = Basis.Transposed();
            return new(inverse, -(inverse * Origin));
        }
    }

    public struct Color
    {
        public float R, G, B, A;
        public Color(float r, float g, float b, float a = 1) { R = r; G = g; B = b; A = a; }
        public override string ToString() => FormattableString.Invariant($"({R}, {G}, {B}, {A})");
    }

    public static class Colors
    {
        public static Color White => new(1, 1, 1);
    }

    public static class Mathf
    {
        public static float MoveToward(float from, float to, float delta) =>
            MathF.Abs(to - from) <= delta ? to : from + MathF.Sign(to - from) * delta;
        /// <summary>
        /// Math.Clamp throws ArgumentException when min is greater than max, while Godot's
        /// Mathf.Clamp returns a value instead.
        /// </summary>
        public static float Clamp(float value, float min, float max) => Math.Clamp(value, min, max);
        public static float DegToRad(float deg) => deg * MathF.PI / 180;
    }
}
