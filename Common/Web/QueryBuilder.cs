/*
 * Builds a URL query string from typed key/value pairs. Each Add overload skips null or empty
 * values and stores the rest formatted in invariant culture. ToString joins the stored pairs into
 * "?k=v&k2=v2", or returns an empty string when nothing was added. Only string values are
 * percent-escaped; keys and all other values are written as given.
 */
using System;
using System.Collections.Specialized;
using System.Linq;
using System.Runtime.CompilerServices;

namespace SOLRELIO.GalreVik.Mobile.Common.Web
{
    public class QueryBuilder
    {
        /// <summary>
        /// Adding the same key twice keeps a single entry whose value joins both with a comma, so
        /// Count counts distinct keys.
        /// </summary>
        private readonly NameValueCollection _items = new NameValueCollection();

        public int Count => _items.Count;

        public void Add(string key, string value)
        {
            if (!string.IsNullOrEmpty(value))
            {
                _items.Add(key, UrlEncode(value));
            }
        }

        public void Add(string key, DateTime? value)
        {
            if (value.HasValue)
            {
                _items.Add(key, UrlEncode(value));
            }
        }

        public void Add(string key, decimal? value)
        {
            if (value.HasValue)
            {
                _items.Add(key, UrlEncode(value));
            }
        }

        public void Add(string key, int? value)
        {
            if (value.HasValue)
            {
                _items.Add(key, UrlEncode(value));
            }
        }

        public void Add(string key, long? value)
        {
            if (value.HasValue)
            {
                _items.Add(key, UrlEncode(value));
            }
        }

        public void Add(string key, bool? value)
        {
            if (value.HasValue)
            {
                // Writes lowercase "true"/"false", unlike bool.ToString, which gives "True".
                _items.Add(key, value.Value ? "true" : "false");
            }
        }

        /// <summary>
        /// Example: Add("q", "a b") then Add("n", 3) gives "?q=a%20b&amp;n=3".
        /// </summary>
        public override string ToString()
        {
            var joined = string.Join("&", _items.AllKeys.Select(key => key + "=" + _items[key]).ToArray());

            if (!string.IsNullOrEmpty(joined))
            {
                return "?" + joined;
            }

            return string.Empty;
        }

        public static string UrlEncode(object obj)
        {
            // Invariant formatting keeps numbers the same on every device, e.g. 1234.5m becomes
            // "1234.5"; DateTime values use the invariant general pattern and are not escaped.
            var retVal = FormattableString.Invariant($"{obj}");
            if (obj is string )
            {
                return System.Uri.EscapeDataString(retVal);
            }
            else
            {
                return retVal;
            }
        }
    }
}
