using System.Collections.Generic;

namespace Evvinor
{
    /// <summary>
    /// Extension methods for strings.
    /// </summary>
    public static class StringExtensions
    {
        /// <summary>
        /// Returns the text without any of the given chars.
        /// </summary>
        public static string RemoveChars(this string value, params char[] chars)
        {
            return string.Concat(value.Split(chars));
        }

        /// <summary>
        /// Joins the texts with the separator between each two.
        /// </summary>
        public static string Join(this IEnumerable<string> values, string separator)
        {
            return string.Join(separator, values);
        }
    }
}
