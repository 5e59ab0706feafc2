using System;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;

namespace FireFormValidations
{
    /// <summary>
    /// The small tests that the forms' validation rules are written with. Each one takes a null
    /// value, so a rule can test a field that was never set.
    /// </summary>
    public static class ValidationExtensions
    {
        /// <summary>
        /// Cuts a value to at most maxLength characters.
        /// </summary>
        public static string Truncate(this string value, int maxLength)
        {
            return value.Length <= maxLength ? value : value.Substring(0, maxLength);
        }

        /// <summary>
        /// Null, empty and white space all count as empty.
        /// </summary>
        public static bool IsEmpty(this string value)
        {
            return string.IsNullOrWhiteSpace(value);
        }

        public static bool IsEmpty(this decimal? value)
        {
            return !value.HasValue;
        }

        /// <summary>
        /// A null value matches no pattern.
        /// </summary>
        public static bool IsMatch(this string value, string pattern)
        {
            return value != null && Regex.IsMatch(value, pattern);
        }

        /// <summary>
        /// Matches the amount's text in the invariant culture, so "1250.50" reads the same on every
        /// machine and keeps the decimals it was given.
        /// </summary>
        public static bool IsMatch(this decimal? value, string pattern)
        {
            return value.HasValue && Regex.IsMatch(value.Value.ToString(CultureInfo.InvariantCulture), pattern);
        }

        public static bool IsTrue(this bool? value)
        {
            return value == true;
        }

        public static bool IsZero(this decimal? value)
        {
            return value == 0m;
        }

        public static bool IsEqual(this string value, string other)
        {
            return string.Equals(value, other, StringComparison.Ordinal);
        }

        /// <summary>
        /// Joins the parts that are not empty with the separator, each one trimmed.
        /// </summary>
        internal static string JoinParts(string separator, params string[] parts)
        {
            return string.Join(separator, parts.Where(p => !p.IsEmpty()).Select(p => p.Trim()));
        }
    }
}
