/*
 * Deletes database rows and, for one deletion, document markup that nothing references any more,
 * and reports progress through a BackgroundWorkerWrapper. An instance runs a general clean-up:
 * paragraphs first, then translation sets with their styles and statuses, then spans, then picture
 * sets and pictures unless pictures are excluded. Two static methods delete a single translation
 * unit, either one language of it or all of it, and the full delete also strips span placeholders
 * from each affected document. Every database call goes through one lazily resolved, static
 * IDatabaseCommands instance.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using Microsoft.VisualBasic;
using SharedControls;
using Telerik.Windows.Controls;

namespace SingleFeeder
{
    public class DatabaseCleanUp
    {
        // -----------------------------------------------------------------------------------------

        private bool exceptTerminology;
        /// <summary>
        /// When true, CleanUp skips both picture steps and expects two fewer progress reports.
        /// </summary>
        private bool exceptPictures;
        private BackgroundWorkerWrapper bgw;
        /// <summary>
        /// Shared by every instance and by the static methods; only the DbManager property reads
        /// it.
        /// </summary>
        private static IDatabaseCommands _dbManager;

        // -----------------------------------------------------------------------------------------

        public DatabaseCleanUp(bool exceptTerminology, bool exceptPictures, BackgroundWorkerWrapper bgw)
        {
            this.exceptTerminology = exceptTerminology;
            this.exceptPictures = exceptPictures;
            this.bgw = bgw;
        }

        // -----------------------------------------------------------------------------------------

        public bool CleanUp()
        {
            Console.WriteLine("Cleanup starts ------------------------------------------------------------------------------");
            Console.WriteLine("Except Terminology: {0}", exceptTerminology);
            // Must equal the number of ReportProgress calls below: four for paragraphs,
            // translations (collect and delete) and spans, plus two for the picture steps.
            bgw.CurrentNumberOfRuns = exceptPictures ? 4 : 6;
            bgw.InitProgress();

            // --------------
            // Paragraphs
            // --------------

            List<string> unjoinedParagaphIds = DbManager.GetUnjoinedParagaphIds();
            // Each step stops the method with false on failure, and no later step runs. Each query
            // runs after the previous deletion, so rows left unreferenced by an earlier step can
            // be found by a later one.
            if (!DbManager.DeleteParagraphs(unjoinedParagaphIds))
            {
                return false;
            }
            ReportProgress();

            // ----------------------------
            // Translations with spans and styles
            // ----------------------------

            List<int> translationIdsToDelete = CollectTranslationIdsToDelete();
            ReportProgress();

            // The ids come from CollectTranslationIdsToDelete, which can drop unjoined candidates
            // that must stay because of spans shared with kept translations.
            if (!DbManager.DeleteTranslationSetsIncludingStylesAndStatuses(translationIdsToDelete))
            {
                return false;
            }
            ReportProgress();

            List<int> unjoinedSpanIds = DbManager.GetUnjoinedSpanIds();
            if (!DbManager.DeleteSpans(unjoinedSpanIds))
            {
                return false;
            }
            ReportProgress();

            // --------------
            // Pictures
            // --------------

            if (!exceptPictures)
            {
                List<int> unjoinedPictureSetIds = DbManager.GetUnjoinedPictureSetIds();
                if (!DbManager.DeletePictureSets(unjoinedPictureSetIds))
                {
                    return false;
                }
                ReportProgress();

                List<int> unjoinedPictureIds = DbManager.GetUnjoinedPictureIds();
                if (!DbManager.DeletePictures(unjoinedPictureIds))
                {
                    return false;
                }
                ReportProgress();
            }

            System.Threading.Thread.Sleep(1000);

            Console.WriteLine("Cleanup finished ------------------------------------------------------------------------------");
            return true;
        }


        // -----------------------------------------------------------------------------------------

        private void ReportProgress()
        {
            bgw.ReportProgress(false, false);
        }

        // -----------------------------------------------------------------------------------------

        private List<int> CollectTranslationIdsToDelete()
        {
            
            // Starts from all unjoined translation ids (exceptTerminology is passed on) and
            // removes those that still have to stay; the pruned list itself is returned.
            List<int> translationIdsToDeleteExceptTerminology = DbManager.GetUnjoinedTranslationIds(exceptTerminology);
            var translationAndSpanIds = new Dictionary<int, HashSet<int>>();
            var translationAndAllSpanIds = new Dictionary<int, HashSet<int>>();
            Dictionary<int, HashSet<int>> tDict, tScript, tTerminology;
            Dictionary<int, string> langs;
            DbManager.GetDependentTranslationIds(translationIdsToDeleteExceptTerminology, out tDict, out tScript, out tTerminology, out langs);
            // Filled from tTerminology through AddSingle and read below with translation ids as
            // keys. The indexer at 131 throws for any member of a tDict group that has no entry
            // here.
            foreach (var pair in tTerminology)
            {
                int translationId = pair.Key;
                foreach (int spanId in pair.Value)
                {
                    translationAndSpanIds.AddSingle(spanId, translationId);
                }
            }
            // Each tDict entry is a group of translations. Every member gets a copy of the union
            // of all members' spans. A translation in several groups keeps the union from the
            // first group that reaches it.
            foreach (int translationId in tDict.Keys)
            {
                var spanIds = new HashSet<int>();
                foreach (int id in tDict[translationId])
                {
                    int translationId2 = id;
                    foreach (int id2 in translationAndSpanIds[translationId2])
                    {
                        int spanId = id2;
                        if (!spanIds.Contains(spanId))
                        {
                            spanIds.Add(spanId);
                        }
                    }
                }
                foreach (int id3 in tDict[translationId])
                {
                    int translationId2 = id3;
                    if (!translationAndAllSpanIds.ContainsKey(translationId2))
                    {
                        translationAndAllSpanIds.Add(translationId2, new HashSet<int>(spanIds));
                    }
                }
            }

            // Translations that appear in some group but are not candidates for deletion.
            var translationIdsToKeep = tDict.SelectMany(pair => pair.Value).Except(translationIdsToDeleteExceptTerminology).ToList();
            // Spans of the deletion candidates. The loop below removes any span that a kept
            // translation references directly.
            var spanIdsDontDelete = translationAndSpanIds.Where(pair => translationIdsToDeleteExceptTerminology.Contains(pair.Key)).SelectMany(pair => pair.Value).ToList();

            // Slow -----------
            foreach (var translationId in translationIdsToKeep)
            {
                spanIdsDontDelete.RemoveAll(spanId => translationAndSpanIds[translationId].Contains(spanId));
            }
            // ----------------

            var spanIdsDontDelete2 = translationAndAllSpanIds.Where(pair => translationIdsToKeep.Contains(pair.Key)).SelectMany(pair => pair.Value).ToList();
            spanIdsDontDelete2 = spanIdsDontDelete2.Intersect(spanIdsDontDelete).ToList();  // Slow ----------------------

            // Example: candidates [1], tDict {10: [1,3]}, and translationAndSpanIds 1→{a}, 3→{b}.
            // Both get union {a,b}, keep is [3], spanIdsDontDelete is [a] and spanIdsDontDelete2
            // is [a], so 1 is removed here and the list comes back empty. The indexer throws if a
            // candidate was never in a group.
            translationIdsToDeleteExceptTerminology.RemoveAll(id => translationAndAllSpanIds[id].Intersect(spanIdsDontDelete2).Count() > 0);  // Slow ----------------
            return translationIdsToDeleteExceptTerminology;
        }
        // -----------------------------------------------------------------------------------------

        private static IDatabaseCommands DbManager
        {
            get
            {
                // Passes the static field by ref on every access and returns whatever it holds
                // afterwards.
                SF_Resolver.ResolveOnce(ref _dbManager);
                return _dbManager;
            }
        }

        // -----------------------------------------------------------------------------------------

        public static bool DeleteTranslationUnitInOneLanguage(int spanID)
        {
            var langDict = new Dictionary<string, int>();
            Dictionary<int, List<int>> spanIds;
            Dictionary<int, int> translationIDs;
            // The out dictionaries: langDict maps a language short name to a span id, and spanIds
            // is keyed by span id. If any of the three comes back empty, nothing is deleted.
            DbManager.GetDependentTranslations(spanID, out langDict, out spanIds, out translationIDs);
            if (langDict.Count <= 0 || spanIds.Count <= 0 || translationIDs.Count <= 0)
            {
                return false;
            }

            // The indexer throws if the base language has no entry in langDict. Only a
            // non-base-language span may be removed on its own.
            if (langDict[DbManager.GetBaseLanguageShort()] == spanID)
            {
                Console.WriteLine("It is not allowed to delete only the main-language (spanId {0})", spanID);
                return false;
            }


            //remove statuses
            if (!DbManager.RemoveAllStatusesFromSpans(new List<int> { spanID }))
            {
                return false;
            }

            //remove spans
            Dictionary<int, List<int>> spansToDelete = spanIds.Where(pair => pair.Key == spanID).ToDictionary(pair => pair.Key, pair => pair.Value);
            return DbManager.DeleteSpansAndStyles(spansToDelete);
        }

        // -----------------------------------------------------------------------------------------

        // delete the entire translation unit, means the main language (spanID) and all
        //  its translations including all files that depend on it and reference to them
        public static bool DeleteEntireTranslationUnit(int spanID, BackgroundWorkerWrapper bgwWrapper)
        {
            Console.WriteLine("DatabaseCleanUp.DeleteEntireTranslationUnit(...) start...");
            var stopWatch = new Stopwatch();
            stopWatch.Start();

            
            Dictionary<string, int> langDict;
            Dictionary<int, List<int>> spanIds;
            Dictionary<int, int> translationIDs;
            DbManager.GetDependentTranslations(spanID, out langDict, out spanIds, out translationIDs);
            if (langDict.Count <= 0 || spanIds.Count <= 0 || translationIDs.Count <= 0)
            {
                Console.WriteLine("DatabaseCleanUp.DeleteEntireTranslationUnit(...): GetDependentTranslations() FAILED");
                return false;
            }

            // Several entries can point at the same translation set, hence the distinct copy used
            // by every later call.
            var allTranslationIDs = translationIDs.Values.ToList(); //all languages
            var allTranslationIds = allTranslationIDs.Distinct().ToList(); //all languages, distinct ids
            // Looked up before anything is deleted, since later steps remove the translation sets
            // these document ids are found through. Each key is a document id and each value holds
            // span mask ids for that document.
            Dictionary<int, List<int>> structures = DbManager.GetDocumentIDsFromTranslationIds(allTranslationIds);
            if (structures == null || structures.Count <= 0)
            {
                Console.WriteLine("DatabaseCleanUp.DeleteEntireTranslationUnit(...): GetDocumentIDsFromTranslationIds() FAILED");
                return false;
            }

            int amount = structures.Count; //how often update XAML
            // Five database steps report once each, plus one report per document in the loop. For
            // example, 3 documents give 8 runs.
            bgwWrapper.CurrentNumberOfRuns = 5 + amount;
            bgwWrapper.InitProgress();

            //remove statuses
            List<int> spanIdsToRemove = langDict.Select(pair => pair.Value).ToList();
            // Statuses of every language's span are removed first, then spans and styles, then
            // statuses of the translation sets, then the paragraph references to them, and last
            // the sets themselves. A failure stops the method and no later step runs.
            if (!DbManager.RemoveAllStatusesFromSpans(spanIdsToRemove))
            {
                Console.WriteLine("DatabaseCleanUp.DeleteEntireTranslationUnit(...): RemoveAllStatusesFromSpans() FAILED");
                return false;
            }

            bgwWrapper.ReportProgress(false, true);

            //remove spans + styles
            if (!DbManager.DeleteSpansAndStyles(spanIds))
            {
                Console.WriteLine("DatabaseCleanUp.DeleteEntireTranslationUnit(...): DeleteSpansAndStyles() FAILED");
                return false;
            }

            bgwWrapper.ReportProgress(false, true);

            //remove statuses
            if (!DbManager.RemoveAllStatusesFromTranslationSets(allTranslationIds))
            {
                Console.WriteLine("DatabaseCleanUp.DeleteEntireTranslationUnit(...): RemoveAllStatusesFromTranslationSets() FAILED");
                return false;
            }

            bgwWrapper.ReportProgress(false, true);

            //remove references to translation sets
            if (!DbManager.DeleteTranslationsFromParagraphs(allTranslationIds))
            {
                Console.WriteLine("DatabaseCleanUp.DeleteEntireTranslationUnit(...): DeleteTranslationsFromParagraphs() FAILED");
                return false;
            }

            bgwWrapper.ReportProgress(false, true);

            //remove translation sets 
            if (!DbManager.DeleteTranslationSets(allTranslationIds))
            {
                Console.WriteLine("DatabaseCleanUp.DeleteEntireTranslationUnit(...): DeleteTranslationSets() FAILED");
                return false;
            }

            bgwWrapper.ReportProgress(false, true);

            //update xamls

            var documentIDs = structures.Keys.ToList(); //to have the index as ID
            Console.WriteLine("Updating XML for " + documentIDs.Count + " Documents");
            // Rewrites each document's XAML without the placeholders for the deleted spans.
            for (int i = 0; i < documentIDs.Count; i++)
            {
                int documentID = documentIDs[i];
                List<int> allFoundSpanMaskIds = structures[documentID];
                var validator = new XamlValidator(documentID, DocumentTree.Document);
                // A failure here is only logged. Progress is reported either way so the count set
                // above is reached, and the method still returns true.
                if (!validator.RemoveSpanPlaceholdersFromDocumentXML(allFoundSpanMaskIds))
                {
                    Console.WriteLine("DatabaseCleanUp.DeleteEntireTranslationUnit(...): RemoveSpanPlaceholdersFromDocumentXML() FAILED for DocumentId " + documentID);
                    bgwWrapper.ReportProgress(false, true);
                }
                else
                {
                    bgwWrapper.ReportProgress(false, true);
                }
            }

            // The elapsed time is read before the watch is stopped, so the logged value covers the
            // whole method apart from the final sleep.
            Console.WriteLine("DatabaseCleanUp.DeleteEntireTranslationUnit(...) finished after " + stopWatch.ElapsedMilliseconds + " ms");
            stopWatch.Stop();
            System.Threading.Thread.Sleep(2500);
            return true;
        }
        // ***************************************************
    }
}
