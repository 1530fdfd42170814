/*
 * Extension and helper methods that treat null and empty strings as the same case. Most of them
 * give back a fallback for that case instead of throwing.
 */
using System;
using System.Linq;

namespace SOLRELIO.Sys
{
    public static class StringEx
    {
        public static bool IsEmpty(this string s)
        {
            return string.IsNullOrEmpty(s);
        }

        public static string ToTitleCase(this string s)
        {
            // Strings shorter than two characters come back unchanged, so "a" stays "a". Otherwise
            // "hELLO" becomes "Hello", using current-culture casing.
            if (string.IsNullOrEmpty(s) || s.Length < 2)
            {
                return s;
            }
            return s.Substring(0, 1).ToUpper() + s.Substring(1).ToLower();
        }

        /// <summary>
        /// Null, non-numeric and out-of-range input all give 0, so a result of 0 does not show
        /// whether the text was "0".
        /// </summary>
        public static int ToIntOrDefault(this string s)
        {
            if (int.TryParse(s, out int result))
            {
                return result;
            }
            return 0;
        }

        /// <summary>
        /// The filter drops only null and "", not whitespace. Join(", ", true, "a", "", null, "b")
        /// gives "a, b", while passing false gives "a, , , b".
        /// </summary>
        public static string Join(string separ, bool ignoreEmptyEntries, params string[] values)
        {
            if (ignoreEmptyEntries)
            {
                values = values.Where(v => !string.IsNullOrEmpty(v)).ToArray();
            }
            return string.Join(separ, values);
        }

        public static string GetValueOrDefault(this string s, string defaultValue = null)
        {
            if (string.IsNullOrEmpty(s))
            {
                return defaultValue;
            }
            return s;
        }

        public static string GetValueOrEmpty(this string s)
        {
            if (string.IsNullOrEmpty(s))
            {
                return string.Empty;
            }
            return s;
        }

        public static string ToUpperOrEmpty(this string s)
        {
            if (string.IsNullOrEmpty(s))
            {
                return string.Empty;
            }
            return s.ToUpper();
        }
    }
}
