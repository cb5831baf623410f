// Stand-in for UnityEngine: Color and Gradient (colour and alpha keys, Evaluate)
using System;
using System.Globalization;

namespace UnityEngine
{
    public struct Color : IEquatable<Color>
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public Color(float r, float g, float b) : this(r, g, b, 1f) { }

        public static Color white => new Color(1f, 1f, 1f);
        public static Color black => new Color(0f, 0f, 0f);
        public static Color red => new Color(1f, 0f, 0f);
        public static Color green => new Color(0f, 1f, 0f);
        public static Color blue => new Color(0f, 0f, 1f);
        public static Color yellow => new Color(1f, 0.92156863f, 0.015686275f);
        public static Color gray => new Color(0.5f, 0.5f, 0.5f);
        public static Color clear => new Color(0f, 0f, 0f, 0f);

        public static Color Lerp(Color x, Color y, float t)
        {
            t = Mathf.Clamp01(t);
            return new Color(x.r + (y.r - x.r) * t, x.g + (y.g - x.g) * t, x.b + (y.b - x.b) * t, x.a + (y.a - x.a) * t);
        }

        public static Color operator +(Color x, Color y) => new Color(x.r + y.r, x.g + y.g, x.b + y.b, x.a + y.a);
        public static Color operator -(Color x, Color y) => new Color(x.r - y.r, x.g - y.g, x.b - y.b, x.a - y.a);
        public static Color operator *(Color x, Color y) => new Color(x.r * y.r, x.g * y.g, x.b * y.b, x.a * y.a);
        public static Color operator *(Color x, float d) => new Color(x.r * d, x.g * d, x.b * d, x.a * d);
        public static Color operator *(float d, Color x) => x * d;
        public static Color operator /(Color x, float d) => new Color(x.r / d, x.g / d, x.b / d, x.a / d);
        public static bool operator ==(Color x, Color y)
        {
            Color d = x - y;
            return d.r * d.r + d.g * d.g + d.b * d.b + d.a * d.a < 1e-10f;
        }
        public static bool operator !=(Color x, Color y) => !(x == y);

        public bool Equals(Color o) => r.Equals(o.r) && g.Equals(o.g) && b.Equals(o.b) && a.Equals(o.a);
        public override bool Equals(object o) => o is Color c && Equals(c);
        public override int GetHashCode() => r.GetHashCode() ^ (g.GetHashCode() << 2) ^ (b.GetHashCode() >> 2) ^ (a.GetHashCode() >> 1);
        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "RGBA({0:F3}, {1:F3}, {2:F3}, {3:F3})", r, g, b, a);
    }

    public struct GradientColorKey { public Color color; public float time; }
    public struct GradientAlphaKey { public float alpha, time; }

    // Keys are taken in time order; before the first and after the last key the end values hold.
    public class Gradient
    {
        /// <summary>
        /// The key arrays are plain public fields here, so editing an element in place changes
        /// later Evaluate results; Unity's colorKeys and alphaKeys properties hand out and take
        /// copies.
        /// </summary>
        public GradientColorKey[] colorKeys = { new GradientColorKey { color = Color.white }, new GradientColorKey { color = Color.white, time = 1f } };
        public GradientAlphaKey[] alphaKeys = { new GradientAlphaKey { alpha = 1f }, new GradientAlphaKey { alpha = 1f, time = 1f } };

        /// <summary>
        /// Always blends linearly between neighbouring keys, while Unity's Gradient also offers a
        /// fixed mode that holds each key's value until the next key.
        /// </summary>
        public Color Evaluate(float time)
        {
            var ck = colorKeys;
            Color c = ck[ck.Length - 1].color;
            for (int i = 0; i < ck.Length; i++)
                if (time <= ck[i].time)
                {
                    c = i == 0 ? ck[0].color : Color.Lerp(ck[i - 1].color, ck[i].color, Mathf.InverseLerp(ck[i - 1].time, ck[i].time, time));
                    break;
                }
            var ak = alphaKeys;
            c.a = ak[ak.Length - 1].alpha;
            for (int i = 0; i < ak.Length; i++)
                if (time <= ak[i].time)
                {
                    c.a = i == 0 ? ak[0].alpha : Mathf.Lerp(ak[i - 1].alpha, ak[i].alpha, Mathf.InverseLerp(ak[i - 1].time, ak[i].time, time));
                    break;
                }
            return c;
        }
    }
}
