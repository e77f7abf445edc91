// The fuzzy model match of the two code databases (the companion service's codes.txt and QuickSet
// online's codes.json); one file, linked into stubs/LocalServers too.
using System;
using System.Linq;

namespace CompanionService
{
    internal static class ModelMatch
    {
        /// <summary>
        /// How well a model name matches the typed text, 0 to 100: 100 for the same name (letters
        /// and digits only, any case) or no text, 80 and up when the name contains the text,
        /// otherwise the share of characters that need no edit.
        /// </summary>
        public static int FuzzyScore(string search, string model)
        {
            string s = Normalize(search);
            string m = Normalize(model);
            if (s.Length == 0 || s == m)
            {
                return 100;
            }
            if (m.Length == 0)
            {
                return 0;
            }
            if (m.Contains(s))
            {
                return 80 + (19 * s.Length) / m.Length;
            }
            int distance = EditDistance(s, m);
            int longest = Math.Max(s.Length, m.Length);
            return Math.Max(0, 100 * (longest - distance) / longest);
        }

        private static string Normalize(string text)
        {
            return text == null ? string.Empty : new string(text.Where(char.IsLetterOrDigit).Select(char.ToUpperInvariant).ToArray());
        }

        private static int EditDistance(string a, string b)
        {
            int[] previous = Enumerable.Range(0, b.Length + 1).ToArray();
            int[] current = new int[b.Length + 1];
            for (int i = 1; i <= a.Length; i++)
            {
                current[0] = i;
                for (int j = 1; j <= b.Length; j++)
                {
                    int cost = a[i - 1] == b[j - 1] ? 0 : 1;
                    current[j] = Math.Min(Math.Min(current[j - 1] + 1, previous[j] + 1), previous[j - 1] + cost);
                }
                int[] swap = previous;
                previous = current;
                current = swap;
            }
            return previous[b.Length];
        }
    }
}
