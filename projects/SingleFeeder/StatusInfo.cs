/*
 * Models one status as it is shown for a document, a set of translations or a filter, and changes
 * statuses on translations. Each loader reads the full status table through a lazily resolved
 * `IDatabaseCommands` and projects it into a fresh list of `StatusInfo` objects. Document and
 * translation-set loaders also compare which translations carry a status, to mark partial coverage
 * as tri-state. The mutators first expand the given translation ids into dependent translation and
 * frame-translation maps, then write through the same database object.
 */
#region Using directives

using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;



#endregion

namespace SingleFeeder {
    public class StatusInfo {

        /// <summary>
        /// Created on first use with id -1 and name "dummy". The one instance is reused, so every
        /// list built with `withDummy` shares it, and a change to it shows in all of them.
        /// </summary>
        private static StatusInfo _dummy;
        private static StatusInfo Dummy {
            get {
                if (_dummy == null) {
                    _dummy = new StatusInfo() { StatusId = -1, Name = "dummy" };
                }
                return _dummy;
            }
        }

        private bool enabledForTranslations;
        private bool isTriState;

        public int StatusId { get; set; }
        public string Name { get; set; }
        public bool AllowedForDocuments { get; set; }
        public bool AllowedForTranslations { get; set; }
        public bool? FilterMode { get; set; }
        public bool EnabledForDocument { get; set; }
        public bool EnabledForTranslations {
            get {
                return enabledForTranslations;
            }
            set {
                enabledForTranslations = value;
            }
        }
        public bool IsTriState {
            get {
                return isTriState;
            }
            // Only settable here, so only the document and translation-set loaders can mark a
            // status as partially applied.
            private set {
                isTriState = value;
            }
        }
        public bool DocumentStateDirty { get; set; }
        public bool TranslationsStateDirty { get; set; }
        public bool TranslationInProgress { get; private set; }
        public string LanguagesShortId { get; private set; }
        /// <summary>
        /// True when the id equals any `TblStatusValue` member, or when the status is a
        /// translation-in-progress status tied to a language. For example, an in-progress status
        /// with `LanguagesShortId` "de" is read-only, but one with a null language is not.
        /// </summary>
        public bool ReadOnly {
            get {
                return reservedStatusIds.Contains(StatusId) || (TranslationInProgress && !string.IsNullOrEmpty(LanguagesShortId));
            }
        }

        /// <summary>
        /// Returns null only when the status is both enabled and tri-state, that is, present on
        /// some but not all of the translations compared. `IsTriState` true with
        /// `EnabledForTranslations` false still yields false.
        /// </summary>
        public bool? EnabledForTranslationsTriState {
            get {
                if (EnabledForTranslations && IsTriState) {
                    return null;
                }
                else {
                    return EnabledForTranslations;
                }
            }
        }

        private static IDatabaseCommands _dbmanager;
        private static IDatabaseCommands DbManager {
            get {
                // The backing field is passed by reference on every access, and whatever it holds
                // afterwards is returned.
                SF_Resolver.ResolveOnce<IDatabaseCommands>(ref _dbmanager);
                return _dbmanager;
            }
        }

        /// <summary>
        /// The two `only` flags combine with AND. With `forDocumentOnly`, a status passes if it is
        /// allowed for documents, or if it is in progress and `docAndTranslationInProgress` is set.
        /// Example: status 7, which is only in progress, is kept when both of those flags are true.
        /// With neither flag set, every status is returned, plus the dummy when `withDummy` is set.
        /// </summary>
        public static List<StatusInfo> LoadStatuses( bool forDocumentOnly = false, bool forTranslationSetOnly = false, bool docAndTranslationInProgress = false, List<int> idsFilterYes = null, List<int> idsFilterNo = null, bool withDummy = false) {
            Dictionary<int, string> idsAndNames;
            List<int> idsAllowedForDocument;
            List<int> idsAllowedForTranslation;
            List<int> idsTranslationInProgress;
            Dictionary<int, string> idsAndLanguages;

            // No caching: every loader queries the full status set again.
            DbManager.GetAllStatuses( out idsAndNames, out idsAllowedForDocument, out idsAllowedForTranslation, out idsTranslationInProgress, out idsAndLanguages );

            return idsAndNames
                .Where( pair => ( !forDocumentOnly || idsAllowedForDocument.Contains( pair.Key ) || ( docAndTranslationInProgress && idsTranslationInProgress.Contains( pair.Key ) ) ) && ( !forTranslationSetOnly || idsAllowedForTranslation.Contains( pair.Key ) ) )
                .Select( pair => new StatusInfo() {
                    StatusId = pair.Key,
                    Name = pair.Value,
                    AllowedForDocuments = idsAllowedForDocument.Contains( pair.Key ),
                    AllowedForTranslations = idsAllowedForTranslation.Contains( pair.Key ),
                    FilterMode = GetFilterMode( pair.Key, idsFilterYes, idsFilterNo ),
                    TranslationInProgress = idsTranslationInProgress.Contains( pair.Key ),
                    LanguagesShortId = idsAndLanguages.ContainsKey( pair.Key ) ? idsAndLanguages[pair.Key] : null
                } ).Concat( withDummy ? new[] { Dummy } : new StatusInfo[0] ).ToList();
        }

        /// <summary>
        /// A null list counts as empty. The yes list wins, so an id in both lists gives true. An id
        /// in neither gives null.
        /// </summary>
        private static bool? GetFilterMode( int statusId, List<int> idsFilterYes, List<int> idsFilterNo ) {
            if( idsFilterYes != null && idsFilterYes.Contains( statusId ) ) {
                return true;
            }
            else if( idsFilterNo != null && idsFilterNo.Contains( statusId ) ) {
                return false;
            }
            else {
                return null;
            }
        }

        /// <summary>
        /// Keeps statuses allowed for documents or translations. `EnabledForDocument` comes from
        /// the document's own status ids. `EnabledForTranslations` is true if any of its
        /// translations has the status. Example: translations {1,2,3} and the status is on {1,3};
        /// `Except` leaves {2}, so `IsTriState` is true and the tri-state value is null.
        /// </summary>
        public static List<StatusInfo> LoadDocumentStatuses( int documentId, DocumentTree tree ) {
            Dictionary<int, string> idsAndNames;
            List<int> idsAllowedForDocument;
            List<int> idsAllowedForTranslation;
            List<int> idsTranslationInProgress;
            Dictionary<int, string> idsAndLanguages;

            DbManager.GetAllStatuses( out idsAndNames, out idsAllowedForDocument, out idsAllowedForTranslation, out idsTranslationInProgress, out idsAndLanguages );

            List<int> allTranslationIds = DbManager.GetTranslationIdsForDocument( documentId, tree, false );
            List<int> documentStatusIds = DbManager.GetDocumentStatusIds( documentId );
            var statusAndTranslationIds = DbManager.GetDocumentTranslationStatusIds( documentId );

            return idsAndNames
                .Where( pair => idsAllowedForDocument.Contains( pair.Key ) || idsAllowedForTranslation.Contains( pair.Key ) )
                .Select( pair => new StatusInfo() {
                    StatusId = pair.Key,
                    Name = pair.Value,
                    AllowedForDocuments = idsAllowedForDocument.Contains( pair.Key ),
                    EnabledForDocument = documentStatusIds.Contains( pair.Key ),
                    AllowedForTranslations = idsAllowedForTranslation.Contains( pair.Key ),
                    EnabledForTranslations = statusAndTranslationIds.ContainsKey( pair.Key ),
                    TranslationInProgress = idsTranslationInProgress.Contains( pair.Key ),
                    LanguagesShortId = idsAndLanguages.ContainsKey( pair.Key ) ? idsAndLanguages[pair.Key] : null,
                    IsTriState = statusAndTranslationIds.ContainsKey( pair.Key ) && allTranslationIds.Except( statusAndTranslationIds[pair.Key] ).Count() > 0
                } ).ToList();
        }
        
        /// <summary>
        /// Offers only statuses allowed for translations, and tri-state is measured against the
        /// given set ids. `LanguagesShortId` is never filled here, so `ReadOnly` on these items
        /// depends only on the reserved ids.
        /// </summary>
        public static List<StatusInfo> LoadTranslationSetStatuses( List<int> translationSetIds ) {
            Dictionary<int, string> idsAndNames;
            List<int> idsAllowedForDocument;
            List<int> idsAllowedForTranslation;
            List<int> idsTranslationInProgress;
            Dictionary<int, string> idsAndLanguages;

            DbManager.GetAllStatuses( out idsAndNames, out idsAllowedForDocument, out idsAllowedForTranslation, out idsTranslationInProgress, out idsAndLanguages );

            var statusAndTranslationIds = DbManager.GetTranslationStatusIds( translationSetIds );

            return idsAndNames
                .Where( pair => idsAllowedForTranslation.Contains( pair.Key ) )
                .Select( pair => new StatusInfo() {
                    StatusId = pair.Key,
                    Name = pair.Value,
                    AllowedForDocuments = idsAllowedForDocument.Contains( pair.Key ),
                    EnabledForDocument = false,
                    AllowedForTranslations = idsAllowedForTranslation.Contains( pair.Key ),
                    EnabledForTranslations = statusAndTranslationIds.ContainsKey( pair.Key ),
                    TranslationInProgress = idsTranslationInProgress.Contains( pair.Key ),
                    IsTriState = statusAndTranslationIds.ContainsKey( pair.Key ) && translationSetIds.Except( statusAndTranslationIds[pair.Key] ).Count() > 0
                } ).ToList();
        }

        /// <summary>
        /// Every `TblStatusValue` member cast to int; `ReadOnly` treats these ids as reserved.
        /// </summary>
        private static int[] reservedStatusIds = Enum.GetValues(typeof(TblStatusValue)).OfType<TblStatusValue>().Select(status => (int)status).ToArray();

        /// <summary>
        /// The struct constraint alone admits any value type, so the int-or-`TblStatusValue` rule
        /// is checked at run time and throws `ArgumentException` otherwise. The caller gets the
        /// translation map used for the write, not the frame-translation map.
        /// </summary>
        public static Dictionary<int,HashSet<int>> AddStatusToTranslationSets<T>( List<int> translationIds, T status ) where T: struct {
            if( !( status is TblStatusValue ) && !( status is int ) ) {
                throw new ArgumentException( "AddStatusToTranslationSets<T>: T must be either int or TblStatusValue" );
            }
            Dictionary<int, HashSet<int>> translationMap, frameTranslationMap;
            DbManager.GetDependentTranslationIds( translationIds, out translationMap, out frameTranslationMap );
            DbManager.AddStatusToTranslationSets<T>( translationMap, frameTranslationMap, status );
            return translationMap;
        }

        /// <summary>
        /// Both dependency maps are flattened into distinct id lists, so a unit reached from
        /// several requested ids is passed only once. Every given status id is removed from all of
        /// those units.
        /// </summary>
        public static void RemomeStatusesFromTranslationSets( List<int> translationIds, List<int> statusIds ) {
            Dictionary<int, HashSet<int>> translationMap, frameTranslationMap;
            DbManager.GetDependentTranslationIds( translationIds, out translationMap, out frameTranslationMap );

            List<int> updatedTranslationIds = translationMap.SelectMany(pair => pair.Value).Distinct().ToList();
            List<int> updatedFrameTranslationIds = frameTranslationMap.SelectMany(pair => pair.Value).Distinct().ToList();

            DbManager.RemoveStatusesFromTranslationUnits( updatedTranslationIds, updatedFrameTranslationIds, statusIds );
        }

        /// <summary>
        /// Does nothing for an empty id list or when the language has no in-progress status. If
        /// several match, only the first is added.
        /// </summary>
        public static void AddTranslationInProgressStatus( string languageShort, List<int> translationIds ) {
            if( translationIds.Count > 0 ) {
                List<int> statusIdsTranslationInProgress = GetStatusIdsTranslationInProgress( languageShort );
                if( statusIdsTranslationInProgress.Count > 0 ) {
                    AddStatusToTranslationSets(translationIds, statusIdsTranslationInProgress.First());
                    // Runs only after the status has been written, with the flag pair used for
                    // adding.
                    DbManager.SynchronizeTranslationInProgressStatuses(translationIds, true, false);
                }
            }
        }

        /// <summary>
        /// Logs zero or several matches to the console but still returns the list. Callers decide
        /// what to do with an empty or multiple result.
        /// </summary>
        private static List<int> GetStatusIdsTranslationInProgress( string languageShort ) {
            List<int> statusIdsTranslationInProgress = DbManager.GetStatusIdsWithFlag( TblStatusFlag.translationInProgress, languageShort );
            if( statusIdsTranslationInProgress.Count == 0 ) {
                Console.WriteLine("No TranslationInProgress State found for Language {0}", languageShort );
            }
            else if( statusIdsTranslationInProgress.Count > 1 ) {
                Console.WriteLine( "Multiple TranslationInProgress States found for Language {0}", languageShort );
            }
            return statusIdsTranslationInProgress;
        }

        /// <summary>
        /// Unlike the add path, every in-progress status found for the language is removed, not
        /// just the first. Synchronization follows with the flag pair reversed from the add path.
        /// </summary>
        public static void RemoveTranslationInProgressStatus( string languageShort, List<int> translationIds ) {
            if( translationIds.Count > 0 ) {
                List<int> statusIds = GetStatusIdsTranslationInProgress( languageShort );
                if( statusIds.Count > 0 ) {
                    RemomeStatusesFromTranslationSets(translationIds, statusIds);

                    DbManager.SynchronizeTranslationInProgressStatuses(translationIds, false, true);
                }
            }
        }
    }
}
