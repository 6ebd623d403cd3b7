/*
 * Delegate signatures through which MIF code reaches database data for insets, picture ids with
 * CRCs or languages, and variables.
 */
using System.Collections.Generic;
using System.IO;

namespace SingleFeeder
{
    public class MIFDbDelegates
    {
        public delegate bool AddFramemakerInsetDelegate(string insetId, string type, int framemakerDocumentId, Stream stream);

        public delegate Dictionary<string, int> GetAllPictureIdsAndCRCsDelegate();

        public delegate Dictionary<int, Dictionary<int, string>> GetAllPictureIdsAndLanguagesDelegate();

        public delegate List<Variable> GetAllVariablesDelegate();

        public delegate bool GetFramemakerInsetDataDelegate(string insetId, Stream stream);

        /// <summary>
        /// valueLanguageShort picks the language of the returned values; MIFVariableHelper passes
        /// its translated database names here.
        /// </summary>
        public delegate List<Variable> GetVariablesAndValuesDelegate(string[] variableNames, string valueLanguageShort);
    }
}
