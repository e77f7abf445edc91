/*
 * Turns escape sequences in a string into the characters they stand for.
 */
using System;
using System.Text.RegularExpressions;

namespace FENTETRO.NevoCommon.Utils
{
	public static class StringUtils
	{
        private static readonly Regex RE_ESCAPED_UNICODE = new Regex(@"\\\\[Uu]([0-9A-Fa-f]{4})");
        
        public static string Unescape(string s)
        {
            if (!string.IsNullOrEmpty(s))
            {
                // Doubled backslashes collapse first, so \\n becomes \n and then a newline; null
                // or empty input is returned as is.
                s = s.Replace(@"\\", @"\");
                s = System.Text.RegularExpressions.Regex.Unescape(s);
            }
            return s;
        }
	}
}
