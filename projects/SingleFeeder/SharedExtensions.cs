// Stands in for the missing SharedExtensions: the extension methods that the code calls and that
// nothing declares (used by the database commands, the converters, the editor and the add-in).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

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

        #region AddSingle

        /// <summary>
        /// Adds the value to the collection under the key, creating the collection when the key is new.
        /// </summary>
        public static void AddSingle<TKey, TValue, TCollection>(this Dictionary<TKey, TCollection> dictionary, TKey key, TValue value)
            where TCollection : ICollection<TValue>, new()
        {
            TCollection collection;
            if (!dictionary.TryGetValue(key, out collection))
            {
                collection = new TCollection();
                dictionary.Add(key, collection);
            }
            collection.Add(value);
        }

        /// <summary>
        /// Sets the value under both keys, creating the inner dictionary when the first key is new.
        /// </summary>
        public static void AddSingle<TKey, TInnerKey, TValue>(this Dictionary<TKey, Dictionary<TInnerKey, TValue>> dictionary, TKey key, TInnerKey innerKey, TValue value)
        {
            Dictionary<TInnerKey, TValue> inner;
            if (!dictionary.TryGetValue(key, out inner))
            {
                inner = new Dictionary<TInnerKey, TValue>();
                dictionary.Add(key, inner);
            }
            inner[innerKey] = value;
        }

        #endregion

        #region ToDictionary

        public static Dictionary<TKey, TValue> ToDictionary<TKey, TValue>(this IEnumerable<KeyValuePair<TKey, TValue>> pairs)
        {
            return pairs.ToDictionary(pair => pair.Key, pair => pair.Value);
        }

        #endregion

        #region TryGetKey

        /// <summary>
        /// The first key whose list holds the value.
        /// </summary>
        public static bool TryGetKey<TKey, TValue>(this Dictionary<TKey, List<TValue>> dictionary, TValue value, out TKey key)
        {
            foreach (var pair in dictionary)
            {
                if (pair.Value != null && pair.Value.Contains(value))
                {
                    key = pair.Key;
                    return true;
                }
            }
            key = default(TKey);
            return false;
        }

        #endregion

        #region ContainsKey

        public static bool ContainsKey<TKey, TValue>(this List<KeyValuePair<TKey, TValue>> pairs, TKey key)
        {
            return pairs.Any(pair => EqualityComparer<TKey>.Default.Equals(pair.Key, key));
        }

        #endregion

        #region GetFirst

        /// <summary>
        /// The first pair with the key; throws when there is none.
        /// </summary>
        public static KeyValuePair<TKey, TValue> GetFirst<TKey, TValue>(this List<KeyValuePair<TKey, TValue>> pairs, TKey key)
        {
            return pairs.First(pair => EqualityComparer<TKey>.Default.Equals(pair.Key, key));
        }

        #endregion

        #region ValuesEqual

        /// <summary>
        /// True when both hold the same values, each as often, in any order; two nulls are equal.
        /// </summary>
        public static bool ValuesEqual<T>(this IEnumerable<T> values, IEnumerable<T> others)
        {
            if (values == null || others == null)
                return values == null && others == null;
            var counts = new Dictionary<T, int>();
            int nulls = 0;
            foreach (T value in values)
            {
                if (value == null) nulls++;
                else counts[value] = counts.TryGetValue(value, out int n) ? n + 1 : 1;
            }
            foreach (T other in others)
            {
                if (other == null) { if (--nulls < 0) return false; }
                else if (!counts.TryGetValue(other, out int n) || n == 0) return false;
                else counts[other] = n - 1;
            }
            return nulls == 0 && counts.Values.All(n => n == 0);
        }

        #endregion

        #region StringsEqual

        public static bool StringsEqual(this IEnumerable<string> values, IEnumerable<string> others)
        {
            return values.ValuesEqual(others);
        }

        #endregion

        #region EntriesEqual

        public static bool EntriesEqual(this IEnumerable<Enum> values, IEnumerable<Enum> others)
        {
            return values.ValuesEqual(others);
        }

        #endregion

        #region Groups

        /// <summary>
        /// The group of the match named like the given key (e.g. an enum value).
        /// </summary>
        public static Group Groups(this Match match, object group)
        {
            return match.Groups[group.ToString()];
        }

        #endregion

        #region IsMatch

        /// <summary>
        /// True when the text matches and the named group took part in the match.
        /// </summary>
        public static bool IsMatch(this Regex regex, string text, Enum group)
        {
            return regex.Match(text).Groups[group.ToString()].Success;
        }

        #endregion

        #region GetIntValue

        /// <summary>
        /// The group's value as a number, or defaultValue when it did not match or is no number.
        /// </summary>
        public static int GetIntValue(this Group group, int defaultValue)
        {
            int value;
            return group.Success && int.TryParse(group.Value, out value) ? value : defaultValue;
        }

        #endregion

        #region ReplaceNBSP

        /// <summary>
        /// Replaces each non-breaking space by a plain space.
        /// </summary>
        public static string ReplaceNBSP(this string text)
        {
            return text.Replace(SFConstants.NonBreakingSpace, " ");
        }

        #endregion

        #region EncodeString

        /// <summary>
        /// The UTF-8 bytes of the text, as the database stores texts.
        /// </summary>
        public static byte[] EncodeString(this string text)
        {
            return DatabaseHelper.EncodeString(text);
        }

        #endregion

        #region GetDefaultValue

        /// <summary>
        /// The value a field of this type has before it is set: null for reference types.
        /// </summary>
        public static object GetDefaultValue(this Type type)
        {
            return type.IsValueType ? Activator.CreateInstance(type) : null;
        }

        #endregion

        #region ToDatabaseItemType

        /// <summary>
        /// The item type of the same name as the tree (Document, ...); Unknow where there is none.
        /// </summary>
        public static DatabaseItemType ToDatabaseItemType(this DocumentTree tree)
        {
            DatabaseItemType itemType;
            return Enum.TryParse(tree.ToString(), out itemType) ? itemType : DatabaseItemType.Unknow;
        }

        #endregion
    }
}
