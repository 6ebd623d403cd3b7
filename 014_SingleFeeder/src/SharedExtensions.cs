// Stands in for the missing SharedExtensions: the extension methods that the code calls and that
// nothing declares (here the members the database commands use).
using System.Collections.Generic;

namespace SingleFeeder
{
    public static class SharedExtensions
    {
        #region CommaSeperated

        /// <summary>The items joined by commas, e.g. for an SQL IN (...) list.</summary>
        public static string CommaSeperated<T>(this IEnumerable<T> items)
        {
            return string.Join(",", items);
        }

        #endregion

        #region GetArray

        public static T[] GetArray<T>(this T item)
        {
            return new T[] { item };
        }

        #endregion

        #region GetList

        public static List<T> GetList<T>(this T item)
        {
            return new List<T> { item };
        }

        #endregion

        #region Quoted

        /// <summary>The text as an SQL string literal in single quotes.</summary>
        public static string Quoted(this string text)
        {
            return "'" + text.Replace("\\", "\\\\").Replace("'", "''") + "'";
        }

        #endregion

        #region ToDictionary

        /// <summary>The pairs as a dictionary (a copy when given a dictionary).</summary>
        public static Dictionary<TKey, TValue> ToDictionary<TKey, TValue>(this IEnumerable<KeyValuePair<TKey, TValue>> pairs)
        {
            var result = new Dictionary<TKey, TValue>();
            foreach (KeyValuePair<TKey, TValue> pair in pairs)
            {
                result.Add(pair.Key, pair.Value);
            }
            return result;
        }

        #endregion

        #region StringsEqual

        /// <summary>Same strings in the same order; two null lists count as equal.</summary>
        public static bool StringsEqual(this List<string> strings, List<string> other)
        {
            if (strings == null || other == null)
            {
                return strings == other;
            }
            return System.Linq.Enumerable.SequenceEqual(strings, other);
        }

        #endregion

        #region ValuesEqual

        /// <summary>Both hold the same values, in any order.</summary>
        public static bool ValuesEqual<T>(IEnumerable<T> values, IEnumerable<T> other)
        {
            return new HashSet<T>(values).SetEquals(other);
        }

        #endregion

        #region Groups

        /// <summary>The group of a match named after an enum member.</summary>
        public static System.Text.RegularExpressions.Group Groups(System.Text.RegularExpressions.Match match, System.Enum groupName)
        {
            return match.Groups[groupName.ToString()];
        }

        #endregion

        #region GetDefaultValue

        /// <summary>default(T) of a type: null for reference types.</summary>
        public static object GetDefaultValue(this System.Type type)
        {
            return type.IsValueType ? System.Activator.CreateInstance(type) : null;
        }

        #endregion

        #region IsMatch

        /// <summary>The regex matches the input and its group named after the enum member took part.</summary>
        public static bool IsMatch(this System.Text.RegularExpressions.Regex regex, string input, System.Enum groupName)
        {
            System.Text.RegularExpressions.Match match = regex.Match(input);
            return match.Success && match.Groups[groupName.ToString()].Success;
        }

        #endregion
    }
}
