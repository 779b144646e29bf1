// Stand-in for UnityEngine's math types (Vector2/3/4, Quaternion, Matrix4x4, Color, Rect, Mathf, Random, Ray), for running the scripts outside Unity.
using System.Globalization;
using SN = System.Numerics;

namespace UnityEngine;

/// <summary>
/// Unlike Unity's Vector2, this stub has no == or != operator, so code that compares Vector2 values
/// with them does not compile against it.
/// </summary>
public struct Vector2
{
    public float x, y;
    public Vector2(float x, float y) { this.x = x; this.y = y; }
    public static Vector2 up => new Vector2(0, 1);
    public static Vector2 left => new Vector2(-1, 0);
    public static Vector2 right => new Vector2(1, 0);
    public float magnitude => Mathf.Sqrt(x * x + y * y);
    public static float Distance(Vector2 a, Vector2 b) => (a - b).magnitude;
    public static Vector2 Lerp(Vector2 a, Vector2 b, float t) { t = Mathf.Clamp01(t); return a + (b - a) * t; }
    public static Vector2 MoveTowards(Vector2 current, Vector2 target, float maxDistanceDelta)
    {
        Vector2 d = target - current; float m = d.magnitude;
        return m <= maxDistanceDelta || m == 0f ? target : current + d / m * maxDistanceDelta;
    }
    public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.x + b.x, a.y + b.y);
    public static Vector2 operator -(Vector2 a, Vector2 b) => new Vector2(a.x - b.x, a.y - b.y);
    public static Vector2 operator -(Vector2 a) => new Vector2(-a.x, -a.y);
    public static Vector2 operator *(Vector2 a, float d) => new Vector2(a.x * d, a.y * d);
    public static Vector2 operator /(Vector2 a, float d) => new Vector2(a.x / d, a.y / d);
    public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0);
    public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
    public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0:F1}, {1:F1})", x, y);
}

public struct Vector3
{
    public float x, y, z;
    public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
    public static Vector3 zero => new Vector3(0, 0, 0);
    public static Vector3 one => new Vector3(1, 1, 1);
    public static Vector3 up => new Vector3(0, 1, 0);
    public static Vector3 left => new Vector3(-1, 0, 0);
    public static Vector3 right => new Vector3(1, 0, 0);
    public static Vector3 forward => new Vector3(0, 0, 1);
    public float sqrMagnitude => x * x + y * y + z * z;
    public float magnitude => Mathf.Sqrt(sqrMagnitude);
    public Vector3 normalized { get { float m = magnitude; return m > 1e-5f ? this / m : zero; } }
    public static float Dot(Vector3 a, Vector3 b) => a.x * b.x + a.y * b.y + a.z * b.z;
    public static Vector3 Cross(Vector3 a, Vector3 b) => new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
    public static float Distance(Vector3 a, Vector3 b) => (a - b).magnitude;
    public static Vector3 Lerp(Vector3 a, Vector3 b, float t) { t = Mathf.Clamp01(t); return a + (b - a) * t; }
    // Turns the direction along the arc and blends the length linearly, as Unity does.
    public static Vector3 Slerp(Vector3 a, Vector3 b, float t)
    {
        t = Mathf.Clamp01(t);
        float ma = a.magnitude, mb = b.magnitude;
        if (ma < 1e-5f || mb < 1e-5f) return Lerp(a, b, t);
        Vector3 da = a / ma, db = b / mb;
        float angle = System.MathF.Acos(Mathf.Clamp(Dot(da, db), -1f, 1f)), s = System.MathF.Sin(angle);
        if (s < 1e-5f) return Lerp(a, b, t);
        Vector3 dir = da * (System.MathF.Sin((1 - t) * angle) / s) + db * (System.MathF.Sin(t * angle) / s);
        return dir * Mathf.Lerp(ma, mb, t);
    }
    public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
    public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
    public static Vector3 operator -(Vector3 a) => new Vector3(-a.x, -a.y, -a.z);
    public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
    public static Vector3 operator /(Vector3 a, float d) => new Vector3(a.x / d, a.y / d, a.z / d);
    public static bool operator ==(Vector3 a, Vector3 b) => (a - b).sqrMagnitude < 9.99999944E-11f;
    public static bool operator !=(Vector3 a, Vector3 b) => !(a == b);
    public static implicit operator Vector4(Vector3 v) => new Vector4(v.x, v.y, v.z, 0);
    internal SN.Vector3 Num => new SN.Vector3(x, y, z);
    public override bool Equals(object o) => o is Vector3 v && x.Equals(v.x) && y.Equals(v.y) && z.Equals(v.z);
    public override int GetHashCode() => System.HashCode.Combine(x, y, z);
    public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0:F1}, {1:F1}, {2:F1})", x, y, z);
}

public struct Vector4
{
    public float x, y, z, w;
    public Vector4(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
    public static Vector4 Lerp(Vector4 a, Vector4 b, float t)
    {
        t = Mathf.Clamp01(t);
        return new Vector4(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t, a.w + (b.w - a.w) * t);
    }
}

// Products and slerp hand on to System.Numerics (the same algebra as Unity's).
public struct Quaternion
{
    public float x, y, z, w;
    public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
    public static Quaternion identity => new Quaternion(0, 0, 0, 1);
    SN.Quaternion Num => new SN.Quaternion(x, y, z, w);
    static Quaternion Q(SN.Quaternion q) => new Quaternion(q.X, q.Y, q.Z, q.W);

    public static Quaternion operator *(Quaternion a, Quaternion b) => Q(a.Num * b.Num);
    public static Vector3 operator *(Quaternion q, Vector3 v) { SN.Vector3 r = SN.Vector3.Transform(v.Num, q.Num); return new Vector3(r.X, r.Y, r.Z); }
    public static Quaternion Inverse(Quaternion q) => Q(SN.Quaternion.Inverse(q.Num));
    public static Quaternion Slerp(Quaternion a, Quaternion b, float t) => Q(SN.Quaternion.Slerp(a.Num, b.Num, Mathf.Clamp01(t)));
    public static Quaternion AngleAxis(float angle, Vector3 axis) => Q(SN.Quaternion.CreateFromAxisAngle(SN.Vector3.Normalize(axis.Num), angle * Mathf.Deg2Rad));

    // Unity's order: z first, then x, then y (degrees).
    public static Quaternion Euler(Vector3 e) => AngleAxis(e.y, Vector3.up) * AngleAxis(e.x, Vector3.right) * AngleAxis(e.z, Vector3.forward);

    // Degrees in 0..360, read back in the order Euler builds them.
    public Vector3 eulerAngles
    {
        get
        {
            float n = x * x + y * y + z * z + w * w, s = n > 0 ? 2f / n : 0f;
            float m02 = s * (x * z + y * w), m12 = s * (y * z - x * w), m22 = 1 - s * (x * x + y * y);
            float m10 = s * (x * y + z * w), m11 = 1 - s * (x * x + z * z), m00 = 1 - s * (y * y + z * z), m20 = s * (x * z - y * w);
            float ex = System.MathF.Asin(Mathf.Clamp(-m12, -1f, 1f)), ey, ez;
            if (Mathf.Abs(m12) < 0.9999f) { ey = System.MathF.Atan2(m02, m22); ez = System.MathF.Atan2(m10, m11); }
            else { ey = System.MathF.Atan2(-m20, m00); ez = 0f; }
            return new Vector3(Wrap(ex * Mathf.Rad2Deg), Wrap(ey * Mathf.Rad2Deg), Wrap(ez * Mathf.Rad2Deg));
        }
        set { this = Euler(value); }
    }
    static float Wrap(float a) { a %= 360f; if (a < 0) a += 360f; return a >= 360f ? 0f : a + 0f; }

    public static Quaternion FromToRotation(Vector3 from, Vector3 to)
    {
        Vector3 a = from.normalized, b = to.normalized;
        float d = Vector3.Dot(a, b);
        if (d < -0.999999f)
        {
            Vector3 axis = Vector3.Cross(Vector3.right, a);
            if (axis.magnitude < 1e-5f) axis = Vector3.Cross(Vector3.up, a);
            return AngleAxis(180f, axis);
        }
        Vector3 c = Vector3.Cross(a, b);
        return Q(SN.Quaternion.Normalize(new SN.Quaternion(c.x, c.y, c.z, 1 + d)));
    }

    // Its z axis along forward, its y axis as near up as it can be.
    public static Quaternion LookRotation(Vector3 forward, Vector3 up)
    {
        Vector3 f = forward.normalized;
        // A zero forward gives identity here without any message. Unity also returns identity in
        // this case, but it logs a message to the console saying the viewing vector is zero.
        if (f == Vector3.zero) return identity;
        Vector3 r = Vector3.Cross(up, f).normalized;
        if (r == Vector3.zero) return FromToRotation(Vector3.forward, f);
        Vector3 u = Vector3.Cross(f, r);
        // System.Numerics maps row vectors: rows r, u, f take x to r, y to u, z to f.
        return Q(SN.Quaternion.CreateFromRotationMatrix(new SN.Matrix4x4(r.x, r.y, r.z, 0, u.x, u.y, u.z, 0, f.x, f.y, f.z, 0, 0, 0, 0, 1)));
    }
    public static Quaternion LookRotation(Vector3 forward) => LookRotation(forward, Vector3.up);
}

// Only carried (Camera.projectionMatrix): sixteen values, row by column.
public struct Matrix4x4
{
    public float m00, m01, m02, m03, m10, m11, m12, m13, m20, m21, m22, m23, m30, m31, m32, m33;
    public static Matrix4x4 identity => new Matrix4x4 { m00 = 1, m11 = 1, m22 = 1, m33 = 1 };
}

public struct Color
{
    public float r, g, b, a;
    public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
    public static Color white => new Color(1, 1, 1, 1);
    public static Color green => new Color(0, 1, 0, 1);
    public static Color yellow => new Color(1, 0.921568632f, 0.0156862754f, 1);
}

public struct Rect
{
    public float x { get; set; }
    public float y { get; set; }
    public float width { get; set; }
    public float height { get; set; }
    public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
    public float yMin => y;
    public float yMax => y + height;
    public float xMax => x + width;
    public Vector2 position { get => new Vector2(x, y); set { x = value.x; y = value.y; } }
    public Vector2 size { get => new Vector2(width, height); set { width = value.x; height = value.y; } }
    public bool Contains(Vector2 p) => p.x >= x && p.x < x + width && p.y >= y && p.y < y + height;
}

public static class Mathf
{
    public const float Deg2Rad = System.MathF.PI / 180f;
    public const float Rad2Deg = 180f / System.MathF.PI;
    public static float Tan(float f) => System.MathF.Tan(f);
    public static float Atan(float f) => System.MathF.Atan(f);
    public static float Sqrt(float f) => System.MathF.Sqrt(f);
    public static float Abs(float f) => System.Math.Abs(f);
    public static float Max(float a, float b) => a > b ? a : b;
    public static float Clamp(float v, float min, float max) => v < min ? min : v > max ? max : v;
    public static float Clamp01(float v) => Clamp(v, 0f, 1f);
    public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp01(t);
}

public static class Random
{
    /// <summary>
    /// This is one unseeded System.Random shared by both Range overloads. Unity's Random can be
    /// seeded through InitState and its state saved and restored, and this stub offers neither, so
    /// a run cannot be replayed.
    /// </summary>
    static readonly System.Random rng = new();
    // Both ends can come up.
    public static float Range(float min, float max) => min + (max - min) * (rng.Next(0, (1 << 24) + 1) / (float)(1 << 24));
    // The max is left out.
    public static int Range(int min, int max) => min < max ? rng.Next(min, max) : min;
}

public struct Ray
{
    public Vector3 origin { get; set; }
    public Vector3 direction { get; set; }
    public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
    public Vector3 GetPoint(float distance) => origin + direction * distance;
}
