// Stand-in for UnityEngine (Unity engine): vectors, quaternions, colours, Mathf and Random.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Lacks Unity's magnitude, normalized, == and scalar operators; only addition, subtraction and
    /// Vector3 conversion exist here.
    /// </summary>
    public struct Vector2
    {
        public float x, y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.x + b.x, a.y + b.y);
        public static Vector2 operator -(Vector2 a, Vector2 b) => new Vector2(a.x - b.x, a.y - b.y);
        public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0);
        public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
        public override string ToString() => $"({x:F2}, {y:F2})";
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public Vector3(float x, float y) : this(x, y, 0) { }

        public static Vector3 zero => new Vector3(0, 0, 0);
        public static Vector3 one => new Vector3(1, 1, 1);
        public static Vector3 up => new Vector3(0, 1, 0);
        public static Vector3 forward => new Vector3(0, 0, 1);
        public static Vector3 right => new Vector3(1, 0, 0);

        public float magnitude => (float)Math.Sqrt(x * x + y * y + z * z);
        public Vector3 normalized => magnitude > 1e-5f ? this / magnitude : zero;

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator -(Vector3 a) => new Vector3(-a.x, -a.y, -a.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
        public static Vector3 operator *(float d, Vector3 a) => a * d;
        public static Vector3 operator /(Vector3 a, float d) => new Vector3(a.x / d, a.y / d, a.z / d);
        public static bool operator ==(Vector3 a, Vector3 b) => (a - b).magnitude < 1e-5f;
        public static bool operator !=(Vector3 a, Vector3 b) => !(a == b);
        public override bool Equals(object other) => other is Vector3 v && v == this;
        public override int GetHashCode() => HashCode.Combine(x, y, z);

        public static float Distance(Vector3 a, Vector3 b) => (a - b).magnitude;
        public static Vector3 Scale(Vector3 a, Vector3 b) => new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
        public static Vector3 Cross(Vector3 a, Vector3 b) => new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);

        public static Vector3 Lerp(Vector3 a, Vector3 b, float t)
        {
            t = Mathf.Clamp01(t);
            return a + (b - a) * t;
        }

        public override string ToString() => $"({x:F2}, {y:F2}, {z:F2})";
    }

    /// <summary>
    /// Has no == operator, unlike Unity's Quaternion, which compares two rotations by their dot
    /// product.
    /// </summary>
    public struct Quaternion
    {
        public float x, y, z, w;

        public Quaternion(float x, float y, float z, float w)
        {
            this.x = x;
            this.y = y;
            this.z = z;
            this.w = w;
        }

        public static Quaternion identity => new Quaternion(0, 0, 0, 1);

        public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(
            a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
            a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
            a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
            a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);

        public static Vector3 operator *(Quaternion q, Vector3 v)
        {
            Vector3 u = new Vector3(q.x, q.y, q.z);
            Vector3 t = 2f * Vector3.Cross(u, v);
            return v + q.w * t + Vector3.Cross(u, t);
        }

        public static Quaternion Inverse(Quaternion q) => new Quaternion(-q.x, -q.y, -q.z, q.w);

        // Unity's order: Z first, then X, then Y.
        public static Quaternion Euler(float x, float y, float z)
        {
            return AngleAxis(y, Vector3.up) * AngleAxis(x, Vector3.right) * AngleAxis(z, Vector3.forward);
        }

        public static Quaternion Euler(Vector3 euler) => Euler(euler.x, euler.y, euler.z);

        public static Quaternion AngleAxis(float angle, Vector3 axis)
        {
            float half = angle * Mathf.Deg2Rad * 0.5f;
            Vector3 n = axis.normalized * (float)Math.Sin(half);
            return new Quaternion(n.x, n.y, n.z, (float)Math.Cos(half));
        }

        public static Quaternion LookRotation(Vector3 forward)
        {
            // Unity also returns identity for a zero vector but logs a message; this stub stays
            // silent.
            if (forward.magnitude < 1e-5f) return identity;
            Vector3 f = forward.normalized;
            float yaw = (float)Math.Atan2(f.x, f.z) * Mathf.Rad2Deg;
            float pitch = -(float)Math.Asin(Mathf.Clamp(f.y, -1, 1)) * Mathf.Rad2Deg;
            return Euler(pitch, yaw, 0);
        }

        public static float Dot(Quaternion a, Quaternion b) => a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w;

        public static Quaternion Slerp(Quaternion a, Quaternion b, float t)
        {
            t = Mathf.Clamp01(t);
            float dot = Dot(a, b);
            if (dot < 0)
            {
                b = new Quaternion(-b.x, -b.y, -b.z, -b.w);
                dot = -dot;
            }
            Quaternion r = new Quaternion(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t, a.w + (b.w - a.w) * t);
            float len = (float)Math.Sqrt(Dot(r, r));
            return new Quaternion(r.x / len, r.y / len, r.z / len, r.w / len);
        }

        public Vector3 eulerAngles
        {
            get
            {
                Vector3 f = this * Vector3.forward;
                Vector3 u = this * Vector3.up;
                float pitch = -(float)Math.Asin(Mathf.Clamp(f.y, -1, 1)) * Mathf.Rad2Deg;
                float yaw = (float)Math.Atan2(f.x, f.z) * Mathf.Rad2Deg;
                Vector3 upNoRoll = Euler(pitch, yaw, 0) * Vector3.up;
                Vector3 rightNoRoll = Euler(pitch, yaw, 0) * Vector3.right;
                float roll = (float)Math.Atan2(-Dot3(u, rightNoRoll), Dot3(u, upNoRoll)) * Mathf.Rad2Deg;
                return new Vector3(Wrap(pitch), Wrap(yaw), Wrap(roll));
            }
        }

        static float Dot3(Vector3 a, Vector3 b) => a.x * b.x + a.y * b.y + a.z * b.z;
        static float Wrap(float angle) => (angle % 360 + 360) % 360;

        public override string ToString() => eulerAngles.ToString();
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public Color(float r, float g, float b) : this(r, g, b, 1) { }

        public static Color white => new Color(1, 1, 1);
        public static Color black => new Color(0, 0, 0);
        public static Color red => new Color(1, 0, 0);
        public static Color green => new Color(0, 1, 0);
        public static Color blue => new Color(0, 0, 1);
        public static Color yellow => new Color(1, 0.92156863f, 0.015686275f);
        public static Color magenta => new Color(1, 0, 1);
        public static Color gray => new Color(0.5f, 0.5f, 0.5f);

        /// <summary>
        /// Compares components exactly; Unity's Color equality tolerates tiny differences, so
        /// colours reached by different arithmetic may be unequal here but equal in Unity.
        /// </summary>
        public static bool operator ==(Color x, Color y) => x.r == y.r && x.g == y.g && x.b == y.b && x.a == y.a;
        public static bool operator !=(Color x, Color y) => !(x == y);
        public override bool Equals(object other) => other is Color c && c == this;
        public override int GetHashCode() => HashCode.Combine(r, g, b, a);
        public override string ToString() => $"RGBA({r:F3}, {g:F3}, {b:F3}, {a:F3})";
    }

    public static class Mathf
    {
        public const float PI = (float)Math.PI;
        public const float Deg2Rad = PI / 180f;
        public const float Rad2Deg = 180f / PI;

        public static float Abs(float f) => Math.Abs(f);
        public static int Abs(int i) => Math.Abs(i);
        public static float Sin(float f) => (float)Math.Sin(f);
        public static float Atan(float f) => (float)Math.Atan(f);
        public static float Clamp(float v, float min, float max) => v < min ? min : v > max ? max : v;
        public static float Clamp01(float v) => Clamp(v, 0, 1);
        public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp01(t);

        // Gradient noise on a 2D lattice; returns values around 0..1, smooth and repeatable.
        public static float PerlinNoise(float x, float y)
        {
            // Hashes lattice points its own way, so the value for a given point will not match
            // Unity's PerlinNoise.
            int x0 = (int)Math.Floor(x), y0 = (int)Math.Floor(y);
            float fx = x - x0, fy = y - y0;
            float u = Fade(fx), v = Fade(fy);
            float n00 = Gradient(x0, y0, fx, fy), n10 = Gradient(x0 + 1, y0, fx - 1, fy);
            float n01 = Gradient(x0, y0 + 1, fx, fy - 1), n11 = Gradient(x0 + 1, y0 + 1, fx - 1, fy - 1);
            float n = Lerp(Lerp(n00, n10, u), Lerp(n01, n11, u), v);
            return Clamp01(n * 0.7071f + 0.5f);
        }

        static float Fade(float t) => t * t * t * (t * (t * 6 - 15) + 10);

        static float Gradient(int ix, int iy, float dx, float dy)
        {
            uint h = (uint)(ix * 374761393 + iy * 668265263);
            h = (h ^ (h >> 13)) * 1274126177;
            double angle = (h & 0xFFFF) / 65536.0 * 2 * Math.PI;
            return (float)(Math.Cos(angle) * dx + Math.Sin(angle) * dy);
        }
    }

    public static class Random
    {
        static readonly System.Random random = new System.Random();

        /// <summary>
        /// NextDouble never returns 1, whereas Unity's Random.value may return 1.0; there is also
        /// no InitState, so sequences can't be seeded.
        /// </summary>
        public static float value => (float)random.NextDouble();
    }
}
