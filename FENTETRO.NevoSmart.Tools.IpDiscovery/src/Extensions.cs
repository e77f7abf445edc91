/*
 * String helpers used to build the hand-formatted JSON payloads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace FENTETRO.NevoSmart.Tools.IpDiscovery
{
    public static class Extensions
    {
        /// <summary>
        /// Joins items with commas, optionally quoting each: ["a","b"] gives "a","b" when wrapped
        /// and a,b when not. An empty sequence gives an empty string, and items are not escaped.
        /// </summary>
        public static string GetComaSeparatedString(this IEnumerable<string> str, bool wrapAsString = true)
        {
            string result = string.Empty;
            if (!str.Any()) return result;
            foreach (var item in str)
            {
                if (wrapAsString)
                    result += "\"" + item + "\",";
                else
                    result += item + ",";
            }
            result = result.Remove(result.Length - 1, 1);
            return result;

        }

        public static string ToBase64(this string str)
        {
            // Null becomes an empty string instead of throwing.
            return str == null ? string.Empty : Convert.ToBase64String(Encoding.UTF8.GetBytes(str));
        }
    }
}
