// Stands in for the missing SharedExtensions: the extension methods that the code calls and that
// nothing declares (here the members the database commands use).
using System.Collections.Generic;

namespace SingleFeeder
{
    public static class SharedExtensions
    {
        #region AddSingle

        /// <summary>Adds the value to the collection under the key, creating the collection first.</summary>
        public static void AddSingle<TKey, TValue, TCollection>(this Dictionary<TKey, TCollection> dictionary, TKey key, TValue value)
            where TCollection : ICollection<TValue>, new()
        {
            TCollection collection;
            if (!dictionary.TryGetValue(key, out collection))
            {
                dictionary[key] = collection = new TCollection();
            }
            collection.Add(value);
        }

        /// <summary>Sets the value under both keys, creating the inner dictionary first.</summary>
        public static void AddSingle<TKey1, TKey2, TValue>(this Dictionary<TKey1, Dictionary<TKey2, TValue>> dictionary, TKey1 key1, TKey2 key2, TValue value)
        {
            Dictionary<TKey2, TValue> inner;
            if (!dictionary.TryGetValue(key1, out inner))
            {
                dictionary[key1] = inner = new Dictionary<TKey2, TValue>();
            }
            inner[key2] = value;
        }

        #endregion

        #region CommaSeperated

        /// <summary>The items joined by commas, e.g. for an SQL IN (...) list.</summary>
        public static string CommaSeperated<T>(this IEnumerable<T> items)
        {
            return string.Join(",", items);
        }

        #endregion

        #region EncodeString

        /// <summary>The text as the UTF-8 bytes that the database stores (DatabaseHelper.EncodeString).</summary>
        public static byte[] EncodeString(this string text)
        {
            return DatabaseHelper.EncodeString(text);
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

        #region ToDictionary

        public static Dictionary<TKey, TValue> ToDictionary<TKey, TValue>(this IEnumerable<KeyValuePair<TKey, TValue>> pairs)
        {
            var result = new Dictionary<TKey, TValue>();
            foreach (var pair in pairs)
            {
                result.Add(pair.Key, pair.Value);
            }
            return result;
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
