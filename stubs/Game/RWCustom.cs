// Stand-in for the game's RWCustom helpers: integer vectors, rects and the Custom maths functions
using System;
using UnityEngine;

namespace RWCustom
{
    public struct IntVector2
    {
        public int x, y;
        public IntVector2(int x, int y) { this.x = x; this.y = y; }
        public float FloatDist(IntVector2 b) => Mathf.Sqrt((x - b.x) * (x - b.x) + (y - b.y) * (y - b.y));
        public Vector2 ToVector2() => new Vector2(x, y);
        public static IntVector2 operator +(IntVector2 a, IntVector2 b) => new IntVector2(a.x + b.x, a.y + b.y);
        public static IntVector2 operator -(IntVector2 a, IntVector2 b) => new IntVector2(a.x - b.x, a.y - b.y);
        public static bool operator ==(IntVector2 a, IntVector2 b) => a.x == b.x && a.y == b.y;
        public static bool operator !=(IntVector2 a, IntVector2 b) => !(a == b);
        public override bool Equals(object obj) => obj is IntVector2 o && o == this;
        public override int GetHashCode() => x * 397 ^ y;
        public override string ToString() => x + "," + y;
    }

    public struct IntRect
    {
        public int left, bottom, right, top;
        public IntRect(int left, int bottom, int right, int top) { this.left = left; this.bottom = bottom; this.right = right; this.top = top; }
        public int Width => right - left;
        public int Height => top - bottom;
    }

    public static class Custom
    {
        public static bool DistLess(this Vector2 a, Vector2 b, float dist) => (a - b).sqrMagnitude < dist * dist;
        public static Vector2 DirVec(Vector2 a, Vector2 b) => (b - a).normalized;
        public static Vector2 DegToVec(float deg) => new Vector2(Mathf.Sin(deg * Mathf.Deg2Rad), Mathf.Cos(deg * Mathf.Deg2Rad));
        public static float VecToDeg(Vector2 v) => Mathf.Atan2(v.x, v.y) * Mathf.Rad2Deg;
        public static float AimFromOneVectorToAnother(Vector2 a, Vector2 b) => VecToDeg(b - a);
        public static Vector2 RNV() => DegToVec(UnityEngine.Random.value * 360f);
        public static Vector2 PerpendicularVector(Vector2 v) { Vector2 n = v.normalized; return new Vector2(-n.y, n.x); }
        public static Vector2 PerpendicularVector(Vector2 a, Vector2 b) => PerpendicularVector(b - a);
        public static float LerpMap(float val, float fromA, float toA, float fromB, float toB) => Mathf.Lerp(fromB, toB, Mathf.InverseLerp(fromA, toA, val));
        public static float LerpMap(float val, float fromA, float toA, float fromB, float toB, float exponent) => Mathf.Lerp(fromB, toB, Mathf.Pow(Mathf.InverseLerp(fromA, toA, val), exponent));
        public static float LerpAndTick(float from, float to, float lerp, float tick)
        {
            from = Mathf.Lerp(from, to, lerp);
            return from < to ? Mathf.Min(from + tick, to) : Mathf.Max(from - tick, to);
        }
        public static float SCurve(float x, float k) { x = Mathf.Clamp01(x); return x < 0.5f ? Mathf.Pow(x * 2f, 1f / (1f - k + 0.0001f)) * 0.5f : 1f - Mathf.Pow((1f - x) * 2f, 1f / (1f - k + 0.0001f)) * 0.5f; }
        public static int IntClamp(int v, int min, int max) => v < min ? min : v > max ? max : v;
        public static float WrappedRandomVariation(float baseValue, float variation, float vari)
        {
            float v = baseValue + Mathf.Lerp(-variation, variation, UnityEngine.Random.value) * vari;
            return v - Mathf.Floor(v);
        }
        public static float ClampedRandomVariation(float baseValue, float variation, float vari) => Mathf.Clamp01(baseValue + Mathf.Lerp(-variation, variation, UnityEngine.Random.value) * vari);
        public static Color CloneWithNewAlpha(this Color c, float a) => new Color(c.r, c.g, c.b, a);
        public static Color RGB2RGBA(Color c, float a) => new Color(c.r, c.g, c.b, a);
        public static Color HSL2RGB(float h, float s, float l)
        {
            float q = l < 0.5f ? l * (1f + s) : l + s - l * s, p = 2f * l - q;
            return new Color(Hue(p, q, h + 1f / 3f), Hue(p, q, h), Hue(p, q, h - 1f / 3f));
        }
        static float Hue(float p, float q, float t)
        {
            t -= Mathf.Floor(t);
            return t < 1f / 6f ? p + (q - p) * 6f * t : t < 0.5f ? q : t < 2f / 3f ? p + (q - p) * (2f / 3f - t) * 6f : p;
        }
        public static Vector2 InverseKinematic(Vector2 va, Vector2 vc, float A, float B, float flip)
        {
            float C = Vector2.Distance(va, vc);
            float cos = Mathf.Clamp((C * C + A * A - B * B) / (2f * A * C + 0.0001f), -1f, 1f);
            float angle = Mathf.Acos(cos) * Mathf.Rad2Deg * Mathf.Sign(flip);
            return va + DegToVec(AimFromOneVectorToAnother(va, vc) + angle) * A;
        }
    }
}

public struct FloatRect
{
    public float left, bottom, right, top;
    public FloatRect(float left, float bottom, float right, float top) { this.left = left; this.bottom = bottom; this.right = right; this.top = top; }
    public Vector2 Center => new Vector2((left + right) / 2f, (bottom + top) / 2f);
    public bool Vector2Inside(Vector2 v) => v.x > left && v.x < right && v.y > bottom && v.y < top;
}
