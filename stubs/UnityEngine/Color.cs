// Stand-in for UnityEngine's Color and ColorUtility (Unity is not available here): RGBA float colours, Unity's named constants and HTML colour parsing.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine
{
    [Serializable]
    public struct Color : IEquatable<Color>
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public Color(float r, float g, float b) : this(r, g, b, 1f) { }

        public static Color white => new Color(1f, 1f, 1f, 1f);
        public static Color black => new Color(0f, 0f, 0f, 1f);
        public static Color magenta => new Color(1f, 0f, 1f, 1f);
        public static Color grey => new Color(0.5f, 0.5f, 0.5f, 1f);
        public static Color clear => new Color(0f, 0f, 0f, 0f);

        public static Color Lerp(Color a, Color b, float t) => LerpUnclamped(a, b, Mathf.Clamp01(t));
        public static Color LerpUnclamped(Color a, Color b, float t) =>
            new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);

        /// <summary>
        /// Compares each field exactly, as Unity's Color.Equals does. This stub declares no ==
        /// operator, whereas Unity's Color == treats two colours as equal when their difference is
        /// very small.
        /// </summary>
        public bool Equals(Color other) => r == other.r && g == other.g && b == other.b && a == other.a;
        public override bool Equals(object other) => other is Color c && Equals(c);
        public override int GetHashCode() => r.GetHashCode() ^ (g.GetHashCode() << 2) ^ (b.GetHashCode() >> 2) ^ (a.GetHashCode() >> 1);
        public override string ToString() => ToString("F3");
        public string ToString(string format)
        {
            CultureInfo ci = CultureInfo.InvariantCulture;
            return "RGBA(" + r.ToString(format, ci) + ", " + g.ToString(format, ci) + ", " + b.ToString(format, ci) + ", " + a.ToString(format, ci) + ")";
        }
    }

    public static class ColorUtility
    {
        // Unity's HTML colour names (these are HTML values, so "green" is #008000, unlike Color.green).
        static readonly Dictionary<string, uint> Named = new Dictionary<string, uint>(StringComparer.OrdinalIgnoreCase)
        {
            { "red", 0xff0000ff }, { "cyan", 0x00ffffff }, { "blue", 0x0000ffff }, { "darkblue", 0x0000a0ff },
            { "lightblue", 0xadd8e6ff }, { "purple", 0x800080ff }, { "yellow", 0xffff00ff }, { "lime", 0x00ff00ff },
            { "fuchsia", 0xff00ffff }, { "white", 0xffffffff }, { "silver", 0xc0c0c0ff }, { "grey", 0x808080ff },
            { "gray", 0x808080ff }, { "black", 0x000000ff }, { "orange", 0xffa500ff }, { "brown", 0xa52a2aff },
            { "maroon", 0x800000ff }, { "green", 0x008000ff }, { "olive", 0x808000ff }, { "navy", 0x000080ff },
            { "teal", 0x008080ff }, { "aqua", 0x00ffffff }, { "magenta", 0xff00ffff },
        };

        // Accepts #RGB, #RGBA, #RRGGBB, #RRGGBBAA or a colour name; on failure returns false and color is white.
        public static bool TryParseHtmlString(string htmlString, out Color color)
        {
            color = Color.white;
            if (string.IsNullOrEmpty(htmlString)) return false;
            uint rgba;
            if (htmlString[0] == '#')
            {
                string hex = htmlString.Substring(1);
                if (hex.Length != 3 && hex.Length != 4 && hex.Length != 6 && hex.Length != 8) return false;
                foreach (char ch in hex) if (!Uri.IsHexDigit(ch)) return false;
                if (hex.Length <= 4)
                {
                    string expanded = "";
                    foreach (char ch in hex) expanded += new string(ch, 2);
                    hex = expanded;
                }
                if (hex.Length == 6) hex += "ff";
                rgba = uint.Parse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture);
            }
            else if (!Named.TryGetValue(htmlString, out rgba)) return false;
            color = new Color((rgba >> 24) / 255f, ((rgba >> 16) & 0xff) / 255f, ((rgba >> 8) & 0xff) / 255f, (rgba & 0xff) / 255f);
            return true;
        }
    }
}
