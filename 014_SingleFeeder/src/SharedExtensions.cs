// Stands in for the missing SharedExtensions: the extension methods that the code calls and that
// nothing declares (here the members the database commands use).
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace SingleFeeder
{
    public static class SharedExtensions
    {
        #region AddSingle

        /// <summary>Adds the value to the collection under the key, creating the collection on first use.</summary>
        public static void AddSingle<TKey, TCollection, TValue>(this IDictionary<TKey, TCollection> items, TKey key, TValue value)
            where TCollection : ICollection<TValue>, new()
        {
            TCollection values;
            if (!items.TryGetValue(key, out values))
            {
                values = new TCollection();
                items.Add(key, values);
            }
            values.Add(value);
        }

        #endregion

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

        #region Groups

        /// <summary>The group of the match named by the enum member or name (its ToString()).</summary>
        public static Group Groups(this Match match, object groupName)
        {
            return match.Groups[groupName.ToString()];
        }

        #endregion

        #region Quoted

        /// <summary>The text as an SQL string literal in single quotes.</summary>
        public static string Quoted(this string text)
        {
            return "'" + text.Replace("\\", "\\\\").Replace("'", "''") + "'";
        }

        #endregion
    }
}
