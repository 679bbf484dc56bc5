// Stand-in for the FuzzyString string-similarity library: ApproximatelyEquals measures each chosen
// metric as a 0..1 distance (0 = identical), averages them and compares the average with the
// tolerance's threshold.
using System;
using System.Collections.Generic;

namespace FuzzyString
{
    /// <summary>
    /// Only four of the library's metrics are offered here, besides CaseSensitive; the library
    /// itself also has others, such as Levenshtein and Jaro-Winkler distance.
    /// </summary>
    public enum FuzzyStringComparisonOptions
    {
        UseJaccardDistance, UseOverlapCoefficient, UseLongestCommonSubsequence, UseHammingDistance, CaseSensitive
    }

    /// <summary>
    /// Only Strong exists here, whereas the library also offers looser Normal and Weak tolerances.
    /// </summary>
    public enum FuzzyStringComparisonTolerance { Strong }

    public static class ComparisonMetrics
    {
        public static bool ApproximatelyEquals(string source, string target, FuzzyStringComparisonTolerance tolerance,
            params FuzzyStringComparisonOptions[] options)
        {
            source = source ?? string.Empty;
            target = target ?? string.Empty;
            var opts = new HashSet<FuzzyStringComparisonOptions>(options ?? new FuzzyStringComparisonOptions[0]);
            if (!opts.Contains(FuzzyStringComparisonOptions.CaseSensitive))
            {
                source = source.ToUpperInvariant();
                target = target.ToUpperInvariant();
            }
            var distances = new List<double>();
            if (opts.Contains(FuzzyStringComparisonOptions.UseJaccardDistance)) distances.Add(JaccardDistance(source, target));
            if (opts.Contains(FuzzyStringComparisonOptions.UseOverlapCoefficient)) distances.Add(OverlapDistance(source, target));
            if (opts.Contains(FuzzyStringComparisonOptions.UseLongestCommonSubsequence)) distances.Add(LcsDistance(source, target));
            if (opts.Contains(FuzzyStringComparisonOptions.UseHammingDistance)) distances.Add(HammingDistance(source, target));
            // With no metric chosen only an exact match passes.
            if (distances.Count == 0) return source == target;
            double sum = 0;
            foreach (double d in distances) sum += d;
            return sum / distances.Count < 0.25; // the threshold of Strong, the only tolerance
        }

        // Character bigrams; a string shorter than two characters contributes its single character.
        static HashSet<string> Units(string s)
        {
            var set = new HashSet<string>();
            if (s.Length < 2) { if (s.Length == 1) set.Add(s); return set; }
            for (int i = 0; i + 1 < s.Length; i++) set.Add(s.Substring(i, 2));
            return set;
        }

        static double JaccardDistance(string a, string b)
        {
            HashSet<string> x = Units(a), y = Units(b);
            if (x.Count == 0 && y.Count == 0) return 0;
            var union = new HashSet<string>(x); union.UnionWith(y);
            var inter = new HashSet<string>(x); inter.IntersectWith(y);
            return 1.0 - (double)inter.Count / union.Count;
        }

        static double OverlapDistance(string a, string b)
        {
            HashSet<string> x = Units(a), y = Units(b);
            if (x.Count == 0 && y.Count == 0) return 0;
            if (x.Count == 0 || y.Count == 0) return 1;
            var inter = new HashSet<string>(x); inter.IntersectWith(y);
            return 1.0 - (double)inter.Count / Math.Min(x.Count, y.Count);
        }

        static double LcsDistance(string a, string b)
        {
            int max = Math.Max(a.Length, b.Length);
            if (max == 0) return 0;
            var prev = new int[b.Length + 1];
            var cur = new int[b.Length + 1];
            for (int i = 1; i <= a.Length; i++)
            {
                for (int j = 1; j <= b.Length; j++)
                    cur[j] = a[i - 1] == b[j - 1] ? prev[j - 1] + 1 : Math.Max(prev[j], cur[j - 1]);
                var t = prev; prev = cur; cur = t;
            }
            return 1.0 - (double)prev[b.Length] / max;
        }

        static double HammingDistance(string a, string b)
        {
            int max = Math.Max(a.Length, b.Length), min = Math.Min(a.Length, b.Length);
            if (max == 0) return 0;
            int diff = max - min;
            for (int i = 0; i < min; i++) if (a[i] != b[i]) diff++;
            return (double)diff / max;
        }
    }
}
