// Stands in for the missing StatisticCommandsShared (the statistics of documents, spans and
// translation units). Its queries are not written yet: each member says so when called.
using System;
using System.Collections.Generic;

namespace SingleFeeder
{
    internal class StatisticCommandsShared
    {
        private IDatabaseConnector connector;

        internal StatisticCommandsShared(IDatabaseConnector connector)
        {
            this.connector = connector;
        }

        internal bool GetDocumentSpanAndTranslationIdsMain(int documentId, DocumentTree tree, bool includeModules, out Dictionary<int, List<int>> allTranslationIdsByDocument, out Dictionary<int, HashSet<int>> translationIdsBySpanId)
        {
            throw new NotImplementedException();
        }

        internal bool GetDocumentSpanAndTranslationIdsMain(int[] documentIds, DocumentTree tree, bool includeModules, out Dictionary<int, List<int>> allTranslationIdsByDocument, out Dictionary<int, HashSet<int>> translationIdsBySpanId, out Dictionary<int, HashSet<int>> documentAndModuleIds)
        {
            throw new NotImplementedException();
        }

        internal bool GetTranslationUnitForeignLanguages(Dictionary<int, HashSet<int>> translationIdsBySpanIdMain, ref Dictionary<int, HashSet<string>> spanLanguages, out Dictionary<int, HashSet<string>> translationSetLanguages)
        {
            throw new NotImplementedException();
        }

        internal bool GetSpanLanguagesInProgress(int[] spanIds, out Dictionary<int, HashSet<string>> spanLanguages)
        {
            throw new NotImplementedException();
        }

        internal bool GetSpanStatistics(int[] spanIds, out Dictionary<int, int> spanCharacters, out Dictionary<int, int> spanWords)
        {
            throw new NotImplementedException();
        }

        internal bool UpdateDatabaseStatistics()
        {
            throw new NotImplementedException();
        }
    }
}
