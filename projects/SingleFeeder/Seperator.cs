/*
 * Loads separator strings for a language from the database into read-only objects, getting the
 * static database dependency through a resolver on first property access.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SingleFeeder
{
    public class Seperator
    {
        private static IDatabaseCommands _dbmanager;
        private static IDatabaseCommands DbManager
        {
            get
            {
                // Passes the static field by ref so the resolver can fill it; the property then
                // returns that field.
                SF_Resolver.ResolveOnce<IDatabaseCommands>(ref _dbmanager);
                return _dbmanager;
            }
        }

        private Seperator()
        {
        }

        public int Id { get; private set; }
        public string Value { get; private set; }
        public bool ExcludedFromSentence { get; private set; }
        public override string ToString()
        {
            return Value;
        }
        public static List<Seperator> LoadList(string langshort, bool joinUniversal)
        {
            Dictionary<int, string> loadedlist; List<int> idsExcludedFromSentence;
            DbManager.GetSeperators(langshort, joinUniversal, out loadedlist, out idsExcludedFromSentence);
            // Each key/value pair becomes one separator, marked excluded when its key appears in
            // the returned id list.
            return loadedlist.Select(pair => new Seperator { Id = pair.Key, Value = pair.Value, ExcludedFromSentence = idsExcludedFromSentence.Contains(pair.Key)}).ToList();
        }
    }
}
