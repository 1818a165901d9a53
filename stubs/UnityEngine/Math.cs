// Stand-in for UnityEngine's math types (Vector2, Vector3, Quaternion, Color, Color32, Mathf, Rect, Bounds, Matrix4x4, Random): own code written from the game's callers.
using System;
using System.Runtime.CompilerServices;
using static System.FormattableString;
using static System.MathF; // not in Mathf: its own members shadow it

namespace UnityEngine;

[Serializable]
public struct Vector2
{
    public float x, y;
    public Vector2(float x, float y) { this.x = x; this.y = y; }
    public static Vector2 zero => new(); public static Vector2 one => new(1, 1);
    public float magnitude => Sqrt(x * x + y * y);
    public static Vector2 operator +(Vector2 a, Vector2 b) => new(a.x + b.x, a.y + b.y);
    public static Vector2 operator -(Vector2 a, Vector2 b) => new(a.x - b.x, a.y - b.y);
    public static Vector2 operator *(Vector2 a, float d) => new(a.x * d, a.y * d);
    public static Vector2 operator *(float d, Vector2 a) => a * d;
    public static Vector2 operator /(Vector2 a, float d) => new(a.x / d, a.y / d);
    public static implicit operator Vector3(Vector2 v) => new(v.x, v.y, 0);
    public static implicit operator Vector2(Vector3 v) => new(v.x, v.y);
    public override string ToString() => Invariant($"({x:F2}, {y:F2})");
}

[Serializable]
public struct Vector3
{
    public float x, y, z;
    public Vector3(float x, float y, float z = 0) { this.x = x; this.y = y; this.z = z; }
    public static Vector3 zero => new(); public static Vector3 one => new(1, 1, 1);
    public static Vector3 up => new(0, 1, 0); public static Vector3 right => new(1, 0, 0);
    public static Vector3 forward => new(0, 0, 1);
    public static Vector3 operator +(Vector3 a, Vector3 b) => new(a.x + b.x, a.y + b.y, a.z + b.z);
    public static Vector3 operator -(Vector3 a, Vector3 b) => new(a.x - b.x, a.y - b.y, a.z - b.z);
    public static Vector3 operator -(Vector3 a) => new(-a.x, -a.y, -a.z);
    public static Vector3 operator *(Vector3 a, float d) => new(a.x * d, a.y * d, a.z * d);
    public static Vector3 operator *(float d, Vector3 a) => a * d;
    public static Vector3 operator /(Vector3 a, float d) => new(a.x / d, a.y / d, a.z / d);
    public static bool operator ==(Vector3 a, Vector3 b) => (a - b).sqrMagnitude < 1e-10f;
    public static bool operator !=(Vector3 a, Vector3 b) => !(a == b);
    public override bool Equals(object o) => o is Vector3 v && (x, y, z) == (v.x, v.y, v.z);
    public override int GetHashCode() => HashCode.Combine(x, y, z);
    public float sqrMagnitude => x * x + y * y + z * z;
    public float magnitude => Sqrt(sqrMagnitude);
    public Vector3 normalized => Normalize(this);
    public static Vector3 Normalize(Vector3 v) { float m = v.magnitude; return m > 1e-5f ? v / m : zero; }
    public static float Dot(Vector3 a, Vector3 b) => a.x * b.x + a.y * b.y + a.z * b.z;
    public static Vector3 Cross(Vector3 a, Vector3 b) => new(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
    public static Vector3 Lerp(Vector3 a, Vector3 b, float t) => LerpUnclamped(a, b, Mathf.Clamp01(t));
    public static Vector3 LerpUnclamped(Vector3 a, Vector3 b, float t) => a + (b - a) * t;
    public static Vector3 Scale(Vector3 a, Vector3 b) => new(a.x * b.x, a.y * b.y, a.z * b.z);
    public static Vector3 SmoothDamp(Vector3 current, Vector3 target, ref Vector3 vel, float smoothTime)
    {
        float dt = Time.deltaTime, o = 2 / Mathf.Max(1e-4f, smoothTime), k = o * dt, e = 1 / (1 + k + .48f * k * k + .235f * k * k * k);
        Vector3 c = current - target, t = (vel + o * c) * dt, r = target + (c + t) * e;
        vel = (vel - o * t) * e;
        if (Dot(target - current, r - target) > 0) { r = target; vel = zero; }
        return r;
    }
    public override string ToString() => Invariant($"({x:F2}, {y:F2}, {z:F2})");
}

[Serializable]
public struct Quaternion
{
    public float x, y, z, w;
    public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
    public static Quaternion identity => new(0, 0, 0, 1);
    Vector3 V => new(x, y, z);
    static Quaternion Q(Vector3 v, float w) => new(v.x, v.y, v.z, w);
    public static Quaternion operator *(Quaternion a, Quaternion b) =>
        Q(a.w * b.V + b.w * a.V + Vector3.Cross(a.V, b.V), a.w * b.w - Vector3.Dot(a.V, b.V));
    public static Vector3 operator *(Quaternion q, Vector3 v) { Vector3 t = 2 * Vector3.Cross(q.V, v); return v + q.w * t + Vector3.Cross(q.V, t); }
    public static float Dot(Quaternion a, Quaternion b) => a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w;
    public static bool operator ==(Quaternion a, Quaternion b) => Dot(a, b) > .999999f;
    public static bool operator !=(Quaternion a, Quaternion b) => !(a == b);
    public override bool Equals(object o) => o is Quaternion q && (x, y, z, w) == (q.x, q.y, q.z, q.w);
    public override int GetHashCode() => HashCode.Combine(x, y, z, w);
    public static Quaternion AngleAxis(float angle, Vector3 axis) { float h = angle * Mathf.Deg2Rad / 2; return Q(axis.normalized * Sin(h), Cos(h)); }
    public static Quaternion Euler(float x, float y, float z) =>
        AngleAxis(y, Vector3.up) * AngleAxis(x, Vector3.right) * AngleAxis(z, Vector3.forward);
    public static Quaternion Euler(Vector3 e) => Euler(e.x, e.y, e.z);
    public Vector3 eulerAngles
    {
        get
        {
            Vector3 r = this * Vector3.right, u = this * Vector3.up, f = this * Vector3.forward; // columns of Ry * Rx * Rz
            bool g = Abs(f.y) > .99999f; // gimbal lock: z folded into y
            return new(D(Atan2(-f.y, new Vector2(f.x, f.z).magnitude)), D(g ? Atan2(-r.z, r.x) : Atan2(f.x, f.z)), g ? 0 : D(Atan2(r.y, u.y)));
        }
        set => this = Euler(value);
    }
    static float D(float r) => Mathf.Repeat(r * Mathf.Rad2Deg, 360) % 360;
    static Quaternion S(Quaternion q, float k) => Q(q.V * k, q.w * k);
    public static Quaternion Inverse(Quaternion q) => Q(-q.V, q.w);
    public static Quaternion Slerp(Quaternion a, Quaternion b, float t) => SlerpUnclamped(a, b, Mathf.Clamp01(t));
    public static Quaternion SlerpUnclamped(Quaternion a, Quaternion b, float t)
    {
        float d = Dot(a, b);
        if (d < 0) { d = -d; b = S(b, -1); }
        float u = 1 - t, v = t, h = Acos(Min(d, 1)), s = Sin(h);
        if (d < .9995f) { u = Sin(u * h) / s; v = Sin(t * h) / s; }
        Quaternion r = Q(a.V * u + b.V * v, a.w * u + b.w * v);
        return S(r, 1 / Sqrt(Dot(r, r)));
    }
}

[Serializable]
public struct Color
{
    public float r, g, b, a;
    public Color(float r, float g, float b, float a = 1) { this.r = r; this.g = g; this.b = b; this.a = a; }
    public static Color white => new(1, 1, 1); public static Color clear => new(); public static Color gray => new(.5f, .5f, .5f);
    public static bool operator ==(Color p, Color q) =>
        new Vector3(p.r - q.r, p.g - q.g, p.b - q.b).sqrMagnitude + (p.a - q.a) * (p.a - q.a) < 1e-10f;
    public static bool operator !=(Color p, Color q) => !(p == q);
    public override bool Equals(object o) => o is Color c && (r, g, b, a) == (c.r, c.g, c.b, c.a);
    public override int GetHashCode() => HashCode.Combine(r, g, b, a);
    static byte B(float v) => (byte)Round(Mathf.Clamp01(v) * 255);
    public static implicit operator Color32(Color c) => new(B(c.r), B(c.g), B(c.b), B(c.a));
    public static implicit operator Color(Color32 c) => new(c.r / 255f, c.g / 255f, c.b / 255f, c.a / 255f);
    public override string ToString() => Invariant($"RGBA({r:F3}, {g:F3}, {b:F3}, {a:F3})");
}

[Serializable]
public struct Color32
{
    public byte r, g, b, a;
    public Color32(byte r, byte g, byte b, byte a) { this.r = r; this.g = g; this.b = b; this.a = a; }
    public override string ToString() => $"RGBA({r}, {g}, {b}, {a})";
}

public static class Mathf
{
    public const float PI = MathF.PI, Deg2Rad = PI / 180, Rad2Deg = 180 / PI;
    public static float Sin(float f) => MathF.Sin(f); public static float Cos(float f) => MathF.Cos(f);
    public static float Atan2(float y, float x) => MathF.Atan2(y, x);
    public static float Acos(float f) => MathF.Acos(f); public static float Sqrt(float f) => MathF.Sqrt(f);
    public static float Abs(float f) => MathF.Abs(f); public static int Abs(int i) => Math.Abs(i);
    public static float Min(float a, float b) => a < b ? a : b; public static int Min(int a, int b) => a < b ? a : b;
    public static float Max(float a, float b) => a > b ? a : b; public static int Max(int a, int b) => a > b ? a : b;
    public static float Clamp(float v, float min, float max) => v < min ? min : v > max ? max : v;
    public static int Clamp(int v, int min, int max) => v < min ? min : v > max ? max : v;
    public static float Clamp01(float v) => Clamp(v, 0, 1);
    public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp01(t);
    public static float Repeat(float t, float length) => t - MathF.Floor(t / length) * length;
    public static float DeltaAngle(float a, float b) { float d = Repeat(b - a, 360); return d > 180 ? d - 360 : d; }
    public static int RoundToInt(float f) => (int)MathF.Round(f);
}

[Serializable]
public struct Rect
{
    public float x, y, width, height;
    public Rect(float x, float y, float w, float h) { this.x = x; this.y = y; width = w; height = h; }
    public float xMin => x; public float yMin => y; public float xMax => x + width; public float yMax => y + height;
    public bool Contains(Vector2 p) => p.x >= xMin && p.x < xMax && p.y >= yMin && p.y < yMax;
    public bool Contains(Vector3 p) => Contains((Vector2)p);
}

[Serializable]
public struct Bounds
{
    public Vector3 center, size;
    public Bounds(Vector3 center, Vector3 size) { this.center = center; this.size = size; }
    public Vector3 extents => size / 2;
    public Vector3 min => center - extents; public Vector3 max => center + extents;
    public bool Intersects(Bounds o) => min.x < o.max.x && max.x > o.min.x && min.y < o.max.y && max.y > o.min.y; // 2D: z ignored
}

[Serializable]
public struct Matrix4x4
{
    public float m00, m10, m20, m30, m01, m11, m21, m31, m02, m12, m22, m32, m03, m13, m23, m33; // column-major (the indexer relies on it)
    public float this[int r, int c] { get => Unsafe.Add(ref m00, I(r, c)); set => Unsafe.Add(ref m00, I(r, c)) = value; }
    static int I(int r, int c) => (uint)(r | c) < 4 ? r + c * 4 : throw new IndexOutOfRangeException();
    public static Matrix4x4 identity => Scale(Vector3.one);
    public static Matrix4x4 Scale(Vector3 v) => new() { m00 = v.x, m11 = v.y, m22 = v.z, m33 = 1 };
    public static Matrix4x4 operator *(Matrix4x4 a, Matrix4x4 b)
    {
        Matrix4x4 m = new();
        for (int r = 0; r < 4; r++)
            for (int c = 0; c < 4; c++) m[r, c] = a[r, 0] * b[0, c] + a[r, 1] * b[1, c] + a[r, 2] * b[2, c] + a[r, 3] * b[3, c];
        return m;
    }
}

public static class Random
{
    static System.Random rng = new(Environment.TickCount);
    /// <summary>
    /// InitState replaces the generator with System.Random seeded by the given value, so a seed
    /// repeats its own sequence in this stub but not the numbers Unity produces for that seed.
    /// </summary>
    public static void InitState(int seed) => rng = new(seed);
    /// <summary>
    /// In this stub value comes from NextDouble and lies in [0, 1), so it never returns 1, while
    /// Unity's Random.value includes 1.
    /// </summary>
    public static float value => (float)rng.NextDouble();
    public static int Range(int min, int max) => max <= min ? min : rng.Next(min, max);
    /// <summary>
    /// Built on value, this float Range never returns max in this stub, while Unity's float
    /// Random.Range includes both min and max.
    /// </summary>
    public static float Range(float min, float max) => min + (max - min) * value;
}
