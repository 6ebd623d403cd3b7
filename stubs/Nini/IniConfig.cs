// Stand-in for Nini.Config.IniConfig: a section of an IniConfigSource, its keys in file order.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Nini.Config
{
    public class IniConfig : IConfig
    {
        private readonly List<KeyValuePair<string, string>> entries = new List<KeyValuePair<string, string>>();

        public IniConfig(string name, IConfigSource source)
        {
            Name = name;
        }

        public string Name { get; }

        #region Get

        public string GetString(string key)
        {
            return GetString(key, null);
        }

        public string GetString(string key, string defaultValue)
        {
            int i = IndexOf(key);
            return i < 0 ? defaultValue : entries[i].Value;
        }

        /// <summary>
        /// Throws when the key is missing or its value is no integer.
        /// </summary>
        public int GetInt(string key)
        {
            return int.Parse(Required(key), CultureInfo.InvariantCulture);
        }

        public int GetInt(string key, int defaultValue)
        {
            string value = GetString(key);
            return value == null ? defaultValue : int.Parse(value, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Throws when the key is missing or its value is no boolean ("true"/"false" in any case).
        /// </summary>
        public bool GetBoolean(string key)
        {
            return bool.Parse(Required(key).Trim());
        }

        public bool GetBoolean(string key, bool defaultValue)
        {
            string value = GetString(key);
            return value == null ? defaultValue : bool.Parse(value.Trim());
        }

        public string[] GetKeys()
        {
            return entries.Select(e => e.Key).ToArray();
        }

        #endregion

        #region Set

        /// <summary>
        /// Stores the value's ToString() (invariant culture); a new key goes to the end of the section.
        /// </summary>
        public void Set(string key, object value)
        {
            string text = value == null ? string.Empty : Convert.ToString(value, CultureInfo.InvariantCulture);
            var entry = new KeyValuePair<string, string>(key, text);
            int i = IndexOf(key);
            if (i < 0)
                entries.Add(entry);
            else
                entries[i] = entry;
        }

        public void Remove(string key)
        {
            int i = IndexOf(key);
            if (i >= 0)
                entries.RemoveAt(i);
        }

        #endregion

        private int IndexOf(string key)
        {
            return entries.FindIndex(e => e.Key == key);
        }

        private string Required(string key)
        {
            string value = GetString(key);
            if (value == null)
                throw new ArgumentException("Key not found: " + key, nameof(key));
            return value;
        }
    }
}
