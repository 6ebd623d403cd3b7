/*
 * Collects a document's paragraphs, their translation units and embedded modules in reading order,
 * numbering each, and then reconciles those numbers with what the database holds for the book. The
 * Register methods must be called as the document is read: RegisterParagraph opens a paragraph
 * number, RegisterTranslation appends to it, and RegisterModule reserves the next number for a
 * module. WriteDocumentPositions loads the stored positions, prepares add and update commands
 * through the database command service, and runs them as one script. It then removes stored
 * modules, paragraphs and translations that this pass no longer contains.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Linq;


#endregion

namespace SingleFeeder
{
    public class DocumentPositionContainer
    {
        /// <summary>
        /// Flag values combined with bitwise or: ModulesOnly is 1, TranslationSets is 2,
        /// TranslationSetsWithParagraphNumbers is 6 because it includes the TranslationSets bit,
        /// and All is 7. All therefore enables the translation branch of WriteDocumentPositions,
        /// while ModulesOnly alone writes only module positions.
        /// </summary>
        public enum WritePositionOptions
        {
            ModulesOnly = 1 << 0,
            TranslationSets = 1 << 1,
            TranslationSetsWithParagraphNumbers = (1 << 2) | TranslationSets,

            All = ModulesOnly | TranslationSetsWithParagraphNumbers,
            RemoveOld = 1 << 3,
            Write = 1 << 4
        }

        private readonly int bookId;
        private readonly DocumentTree tree;

        /// <summary>
        /// paragraphNumber is the number of the paragraph now open. paragraphNoIncrement is how far
        /// the next paragraph will jump: 1, plus one for each module registered since the last
        /// advance, so modules occupy numbers between paragraphs.
        /// </summary>
        private int modulePos, translationPos;
        private int paragraphNumber, paragraphNoIncrement;
        /// <summary>
        /// Maps paragraph number to a map of 1-based translation position to translation id.
        /// </summary>
        private Dictionary<int, Dictionary<int, int>> translationsPosAndId;
        /// <summary>
        /// Maps module position to a single-entry map of module id to the paragraph number that was
        /// open when the module was registered.
        /// </summary>
        private Dictionary<int, Dictionary<int, int>> modulesPosAndId;
        private Dictionary<int, SFParagraph> paragraphs;
        /// <summary>
        /// Unique tags already seen in this pass, used to keep only the first paragraph carrying
        /// each tag.
        /// </summary>
        private List<string> paragraphTagsWhileRegistration;

        private readonly IDatabaseCommands dbManager;


        public DocumentPositionContainer(int bookId, DocumentTree tree)
        {
            this.translationsPosAndId = new Dictionary<int, Dictionary<int, int>>();
            this.modulesPosAndId = new Dictionary<int, Dictionary<int, int>>();
            this.paragraphs = new Dictionary<int, SFParagraph>();
            this.paragraphTagsWhileRegistration = new List<string>();

            this.translationPos = 0;
            this.paragraphNumber = 0;
            this.paragraphNoIncrement = 1;
            this.modulePos = 0;

            this.bookId = bookId;
            this.tree = tree;
            this.dbManager = SF_Resolver.Resolve<IDatabaseCommands>();
        }

        public void RegisterParagraph(SFParagraph paragraph)
        {
            // A new number is taken on the first call, or when the open number already has
            // translations, or when a module sits at the last module position. Otherwise the open
            // paragraph had no content and the new paragraph reuses its number. Example: paragraph
            // 2 registers a module (position 3, increment 2), so the next paragraph gets 2 + 2 =
            // 4.
            if (this.paragraphNumber <= 0 || this.translationsPosAndId.ContainsKey(this.paragraphNumber) || this.modulesPosAndId.ContainsKey(this.modulePos))
            {
                this.paragraphNumber += this.paragraphNoIncrement;
                this.paragraphNoIncrement = 1;
                // Translation positions restart at 1 for each new paragraph number.
                this.translationPos = 0;
            }
            this.paragraphs[this.paragraphNumber] = paragraph;
            paragraph.ParagraphNumber = this.paragraphNumber;

            var tag = paragraph.GlobalUnique;
            if (!string.IsNullOrEmpty(tag))
            {
                // Tags must be distinct within one pass: the first paragraph with a tag keeps it,
                // and later duplicates have theirs cleared.
                if (!this.paragraphTagsWhileRegistration.Contains(tag))
                {
                    this.paragraphTagsWhileRegistration.Add(tag);
                }
                else
                {
                    paragraph.ClearGlobalUnique();
                }
            }
        }
        public void RegisterTranslation(int id)
        {
            // Checked before adding; a module at the open paragraph number is only reported, and
            // the translation is still registered.
            var wasEditedModuleBefore = this.modulesPosAndId.ContainsKey(this.paragraphNumber);
            if (!this.translationsPosAndId.ContainsKey(this.paragraphNumber))
            {
                this.translationsPosAndId.Add(this.paragraphNumber, new Dictionary<int, int>());
            }
            if (wasEditedModuleBefore)
            {
                Console.WriteLine("warning: paragraph no. {0}: translation(s) occuring after a module (this message may be listed again)", this.paragraphNumber);
            }
            // The pre-increment gives positions 1, 2, 3 and so on within the paragraph, so
            // Dictionary.Add never sees a repeated position there.
            this.translationsPosAndId[this.paragraphNumber].Add(++this.translationPos, id);
        }
        public void RegisterModule(int id)
        {
            // The module takes the number just past the open paragraph and any earlier modules in
            // it: the first gets paragraphNumber + 1, a second paragraphNumber + 2. The raised
            // increment carries over to the next RegisterParagraph, so those numbers are skipped.
            this.modulePos = this.paragraphNumber + this.paragraphNoIncrement;
            this.paragraphNoIncrement++;

            // An increment above 2 means this is at least the second module since the last
            // paragraph advance.
            if (this.paragraphNoIncrement > 2)
            {
                Console.WriteLine("warning: there are multiple modules in paragraph no. {0}", this.paragraphNumber);
            }
            var map = new Dictionary<int, int>();
            map.Add(id, this.paragraphNumber);
            // Add throws if this position is already taken.
            this.modulesPosAndId.Add(this.modulePos, map);
        }
        public void WriteDocumentPositions()
        {
            // Defaults to All, which covers both modules and translation sets.
            this.WriteDocumentPositions(DocumentPositionContainer.WritePositionOptions.All);
        }
        public void WriteDocumentPositions(DocumentPositionContainer.WritePositionOptions options)
        {
            Dictionary<int, Dictionary<int, int>> dbTranslationsPosAndId;
            Dictionary<int, Dictionary<int, int>> dbModulesPosAndId;
            Dictionary<int, string> dbParagraphUniqueIds;
            // Reads the stored state for the book, using the document-or-module flag taken from
            // the tree: translation positions per paragraph number, module positions, and
            // paragraph number to unique id.
            dbManager.GetPositionsAndIdsFromDocument(this.bookId, this.tree == DocumentTree.Document, out dbTranslationsPosAndId, out dbModulesPosAndId, out dbParagraphUniqueIds);

            Dictionary<string, int> dbParagraphUniqueIdsInverted;
            try
            {
                // Inverting to unique id → paragraph number lets stored paragraphs be found by
                // tag. ToDictionary throws when two numbers share a tag or a tag is null; the
                // exception is reported and rethrown before any command is prepared.
                dbParagraphUniqueIdsInverted = dbParagraphUniqueIds.ToDictionary(
                    pair => pair.Value,
                    pair => pair.Key);
            }
            catch
            {
                Console.WriteLine("The Module or document has an invalid paragraph assignment, At least one Paragraph has two or more relations to the document");
                throw;
            }


            // gets paragraphs which are(maybe) already in the database
            var dbParagraphs = new List<SFParagraph>();
            dbParagraphs.LoadParagraphsForBook(this.bookId);

            var dbParagraphUniquesToRemove = new Dictionary<int, string>(); // these are the paragraph numbers whose unique id has changed since last writing
            var uniqueIdIncrements = new Dictionary<int, string>();         // these are the paragraph numbers which are not yet assigned to this document
            var dbTranslationsToAdd = new Dictionary<string, Dictionary<int, int>>();
            var dbTranslationsToUpdate = new Dictionary<string, Dictionary<int, int>>();

            Dictionary<int, string> newParaIdAndUniques = null;
            List<string> uniquesOfConcurrentParagraphs = null;

            int count, i;

            // This branch runs whenever the TranslationSets bit is set, which includes
            // TranslationSetsWithParagraphNumbers and All.
            if ((options & DocumentPositionContainer.WritePositionOptions.TranslationSets) == DocumentPositionContainer.WritePositionOptions.TranslationSets)
            {
                #region handle translation parts
                List<SFParagraph> paragraphsToInsert;
                Dictionary<string, Dictionary<Enum, object>> paragraphsToUpdate;
                // Splits this pass's paragraphs against the stored ones into rows to insert and
                // field changes to update. Both calls happen here, ahead of the prepared script
                // run below.
                dbParagraphs.SeperateParagraphs(this.paragraphs.Values.ToList(), out paragraphsToInsert, out paragraphsToUpdate);

                paragraphsToInsert.InsertParagraphs(this.bookId, this.tree);
                paragraphsToUpdate.UpdateParagraphs(this.bookId);

                // Snapshots paragraph number → tag for this pass and the tags of all stored
                // paragraphs. Both are reused by the removal step at the end, which runs only
                // under the same option.
                newParaIdAndUniques = this.paragraphs.ToDictionary(pair => pair.Key, pair => pair.Value.GlobalUnique); 
                uniquesOfConcurrentParagraphs = dbParagraphs.Select(para => para.GlobalUnique).ToList();

                // Numbers missing from the document get an add, and numbers whose stored tag
                // differs are queued for an update to the new tag. Example: stored {1:A, 2:B} and
                // new {1:A, 2:C, 3:D} give add 3:D and update 2:C.
                foreach (var paraIdAndUnique in newParaIdAndUniques)
                {
                    if (!dbParagraphUniqueIds.ContainsKey(paraIdAndUnique.Key))
                    {
                        uniqueIdIncrements.Add(paraIdAndUnique.Key, paraIdAndUnique.Value);
                    }
                    else
                    {
                        if (dbParagraphUniqueIds[paraIdAndUnique.Key] != paraIdAndUnique.Value)
                        {
                            dbParagraphUniquesToRemove.Add(paraIdAndUnique.Key, paraIdAndUnique.Value);
                        }
                    }
                }
                // Each prepared batch passes its total and the 1-based index of the command to
                // GetPrepareCommandOption.
                count = uniqueIdIncrements.Count();
                i = 0;
                foreach (var uniqueIdIncrement in uniqueIdIncrements)
                {
                    i++;
                    dbManager.PrepareAddParagraphToDocument(dbManager.GetPrepareCommandOption(count, i), this.bookId, uniqueIdIncrement.Key, uniqueIdIncrement.Value);
                }

                // first collect all newly inserted paragraphs together with their translations
                var newParaUniques = new HashSet<string>();
                // Paragraphs inserted in this pass take all their translations as additions.
                foreach (var paragraph in paragraphsToInsert)
                {
                    newParaUniques.Add(paragraph.GlobalUnique);
                    if (this.translationsPosAndId.ContainsKey(paragraph.ParagraphNumber))
                    {
                        dbTranslationsToAdd.Add(paragraph.GlobalUnique, this.translationsPosAndId[paragraph.ParagraphNumber]);
                    }
                }
                // Add all new Translations
                foreach (var paragraph in this.paragraphs.Where(pair => !newParaUniques.Contains(pair.Value.GlobalUnique)).Select(pair => pair.Value))
                {
                    int paraId;
                    // For stored paragraphs found by tag, each translation position missing from
                    // the stored set is an addition, and each position holding a different id is
                    // an update. Unchanged positions produce nothing, and paragraphs whose tag is
                    // not stored are skipped.
                    if (dbParagraphUniqueIdsInverted.TryGetValue(paragraph.GlobalUnique, out paraId))
                    {
                        // These flags create a paragraph's inner map only on its first addition or
                        // first update.
                        var addPara = true;
                        var addedPara = true;
                        if (this.translationsPosAndId.ContainsKey(paragraph.ParagraphNumber))
                        {
                            foreach (var translation in this.translationsPosAndId[paragraph.ParagraphNumber])
                            {
                                if (!dbTranslationsPosAndId[paraId].ContainsKey(translation.Key))
                                {
                                    if (addPara)
                                    {
                                        dbTranslationsToAdd.Add(paragraph.GlobalUnique, new Dictionary<int, int>());
                                        addPara = false;
                                    }
                                    dbTranslationsToAdd[paragraph.GlobalUnique].Add(translation.Key, translation.Value);
                                }
                                else if (dbTranslationsPosAndId[paraId][translation.Key] != translation.Value)
                                {
                                    if (addedPara)
                                    {
                                        dbTranslationsToUpdate.Add(paragraph.GlobalUnique, new Dictionary<int, int>());
                                        addedPara = false;
                                    }
                                    dbTranslationsToUpdate[paragraph.GlobalUnique].Add(translation.Key, translation.Value);
                                }
                            }
                        }
                    }
                }

                // adding
                count = dbTranslationsToAdd.SelectMany(pair => pair.Value).Count();
                i = 0;
                // The count covers every position of every paragraph, so the index runs on across
                // paragraphs rather than restarting.
                foreach (var dbParaPair in dbTranslationsToAdd)
                {
                    foreach (var paraPair in dbParaPair.Value)
                    {
                        i++;
                        dbManager.PrepareAddTranslationToParagraph(dbManager.GetPrepareCommandOption(count, i), dbParaPair.Key, paraPair.Key, paraPair.Value);
                    }
                }
                #endregion
            }

            #region handle child document parts
            // Module positions not stored yet are added with the module id and paragraph number
            // captured in RegisterModule. Each of these inner maps holds one entry, hence First().
            var childDocumentsToAdd = this.modulesPosAndId         // get all new child documents 
                .Where(p => !dbModulesPosAndId.ContainsKey(p.Key))              // which id doesn't exist in the database
                .ToDictionary(p => p.Key, p => p.Value);
            count = childDocumentsToAdd.Count;
            i = 0;
            foreach (var childDocumentToAdd in childDocumentsToAdd)
            {
                i++;
                var pair = childDocumentToAdd.Value.First();
                dbManager.PrepareAddChildDocument(dbManager.GetPrepareCommandOption(count, i), this.bookId, childDocumentToAdd.Key, pair.Key, pair.Value);
            }
            #endregion

            // if writeparagraphs then modify paragraphs which already exist second
            if ((options & DocumentPositionContainer.WritePositionOptions.TranslationSets) == DocumentPositionContainer.WritePositionOptions.TranslationSets)
            {
                // Tag and translation updates are prepared only after all additions, and these
                // batches pass false as the third option argument.
                count = dbParagraphUniquesToRemove.Count();
                i = 0;
                foreach (var uniqueIdIncrement in dbParagraphUniquesToRemove)
                {
                    i++;
                    dbManager.PrepareUpdateParagraphInDocument(dbManager.GetPrepareCommandOption(count, i, false), this.bookId, uniqueIdIncrement.Key, uniqueIdIncrement.Value);
                }

                count = dbTranslationsToUpdate.SelectMany(pair => pair.Value).Count();
                i = 0;
                foreach (var dbParaPair in dbTranslationsToUpdate)
                {
                    foreach (var paraPair in dbParaPair.Value)
                    {
                        i++;
                        dbManager.PrepareUpdateTranslationInParagraph(dbManager.GetPrepareCommandOption(count, i, false), dbParaPair.Key, paraPair.Key, paraPair.Value);
                    }
                }
            }
            // Stored module positions still present are compared entry by entry. The id and the
            // paragraph number are updated separately and share one option, so a position may
            // yield zero, one or two commands.
            var modulePositionsToUpdate = this.modulesPosAndId.Where(p => dbModulesPosAndId.ContainsKey(p.Key)).ToDictionary(p => p.Key, p => p.Value);
            count = modulePositionsToUpdate.Count;
            i = 0;
            foreach (var modulePositionToUpdate in modulePositionsToUpdate)
            {
                i++;
                var pair = modulePositionToUpdate.Value.First();
                var dbPair = dbModulesPosAndId[modulePositionToUpdate.Key].First();
                var option = dbManager.GetPrepareCommandOption(count, i, false);
                if (pair.Key != dbPair.Key)
                {
                    dbManager.PrepareUpdateChildDocumentId(option, this.bookId, modulePositionToUpdate.Key, pair.Key);
                }
                if (pair.Value != dbPair.Value)
                {
                    dbManager.PrepareUpdateChildDocumentParaNum(option, this.bookId, modulePositionToUpdate.Key, pair.Value);
                }
            }
            // Every prepared add and update is executed here, before the removals below are
            // issued.
            dbManager.RunPreparedCommandScript();

            // third remove any modules and/ or paragraphs
            // all modules that remain in the database, but no longer exist in the new reference are removed here
            if (this.tree == DocumentTree.Document)
            {
                // Module trees skip this step.
                dbManager.RemoveChildDocuments(this.bookId, this.modulesPosAndId.Keys.ToArray());
            }
            if ((options & DocumentPositionContainer.WritePositionOptions.TranslationSets) == DocumentPositionContainer.WritePositionOptions.TranslationSets)
            {
                // Passes the current numbers and tags, plus the tags of stored paragraphs that
                // this pass no longer contains.
                dbManager.RemoveParagraphsFromABook(this.bookId, this.paragraphs.Keys.ToArray(), newParaIdAndUniques.Values.ToList(), uniquesOfConcurrentParagraphs.Except(newParaIdAndUniques.Values).ToList());
                // Lists the current translation positions of each paragraph that has translations,
                // keyed by tag; paragraphs without translations are left out.
                dbManager.RemoveTranslationsFromParagraphs(this.paragraphs.Where(pair => this.translationsPosAndId.ContainsKey(pair.Key)).ToDictionary(pair => pair.Value.GlobalUnique, pair => this.translationsPosAndId[pair.Key].Keys.ToList()));
            }
        }

        internal void ShowTranslationUnitsInSatellite()
        {
            // Takes distinct translation ids across all paragraphs, so a unit used in several
            // paragraphs is marked Edited once.
            var tuIds = this.translationsPosAndId.SelectMany(pair => pair.Value).Select(pair => pair.Value).Distinct().ToList() ;
            StatusInfo.AddStatusToTranslationSets(tuIds, TblStatusValue.Edited);
        }
    }
}
