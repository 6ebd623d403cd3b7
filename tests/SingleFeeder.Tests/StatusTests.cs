/*
 * Exercises statuses in a fresh MariaDB database per test: the default set, statuses on
 * translation units and documents, the blocked flag that guards a span against edits, the
 * translation-in-progress status a document takes from its units, and renaming and deleting a
 * status. Most tests start from StoreDocumentWithOneUnit, which builds one document with one
 * paragraph holding one German unit through the bulk-insert commands. Each then adds its own
 * statuses with AddStatus, which returns the new status id. StatusInfo's static methods are called
 * next to IDatabaseCommands, and their effects are read back through IDatabaseCommands, so both
 * work on the database TestDatabase points the settings at.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace SingleFeeder.Tests
{
    /// <summary>Statuses of documents and translation units, through IDatabaseCommands and StatusInfo, against MariaDB.</summary>
    public class StatusTests
    {
        [Fact]
        public void DefaultStatusesAreThereInANewDatabase()
        {
            using (var t = new TestDatabase("sf_test_default_statuses"))
            {
                IDatabaseCommands db = t.Db;
                // A new database has no statuses until AddDefaultStatuses runs; afterwards it
                // holds 6.
                Assert.Equal(0, db.GetStatusCount());
                Assert.True(db.AddDefaultStatuses());

                Assert.Equal(6, db.GetStatusCount());
                // Default statuses are stored with their TblStatusValue number as id, so the
                // Terminology id equals the enum value.
                Assert.Equal(new List<int> { (int)TblStatusValue.Terminology }, db.GetAllStatusIdsForStatus(TblStatusValue.Terminology));
                // Exactly one of the defaults carries the blocked flag.
                Assert.Single(db.GetStatusIdsWithFlag(TblStatusFlag.blocked));
                // The list from LoadStatuses(false, true) must hold every TblStatusValue id, each
                // marked read-only.
                List<StatusInfo> forTranslations = StatusInfo.LoadStatuses(false, true);
                Assert.All(Enum.GetValues(typeof(TblStatusValue)).Cast<int>(), id => Assert.Contains(forTranslations, info => info.StatusId == id && info.ReadOnly));
            }
        }

        [Fact]
        public void StatusOfATranslationUnitIsFoundByItsFilterBlocksTheSpanAndIsRemoved()
        {
            using (var t = new TestDatabase("sf_test_unit_status"))
            {
                IDatabaseCommands db = t.Db;
                int doc, spanId, translationId;
                StoreDocumentWithOneUnit(db, out doc, out spanId, out translationId);
                int reviewed = db.AddStatus("Geprüft", new List<TblStatusFlag> { TblStatusFlag.forTranslations });
                // frozen carries blocked besides forTranslations while reviewed does not, so only
                // frozen can lock the span.
                int frozen = db.AddStatus("Eingefroren", new List<TblStatusFlag> { TblStatusFlag.forTranslations, TblStatusFlag.blocked });

                // reviewed reaches the unit through the document's translation sets, yet without
                // the blocked flag the span stays editable.
                Assert.True(db.AddStatusesToDocumentTranslationSets(doc, reviewed.GetList()));
                Assert.False(db.SpanIsBlocked(spanId));
                Assert.True(db.AddStatusesToTranslationUnits(translationId.GetList(), spanId.GetList(), frozen.GetList()));

                Assert.Equal(translationId.GetList(), db.GetTranslationSetIdsWithStatus(reviewed.GetList(), null));
                Assert.Equal(spanId.GetList(), db.GetSpanIdsWithStatus(frozen.GetList(), null, "de"));
                // The two status lists of the filter are not interchangeable: with frozen only in
                // the second one, the frozen span is not returned.
                Assert.Empty(db.GetSpanIdsWithStatus(null, frozen.GetList(), "de"));
                Assert.True(db.SpanIsBlocked(spanId));
                // frozen was attached to the unit, not to the document, yet LoadDocumentStatuses
                // lists it for the document.
                StatusInfo info = StatusInfo.LoadDocumentStatuses(doc, DocumentTree.Document).Single(status => status.StatusId == frozen);
                Assert.True(info.EnabledForTranslations && !info.IsTriState && info.Name == "Eingefroren");

                // Removing frozen through the document's translation sets also clears the status
                // put on the unit directly, so the block is lifted and only reviewed remains.
                Assert.True(db.RemoveStatusesFromDocumentTranslationSets(doc, frozen.GetList()));
                Assert.False(db.SpanIsBlocked(spanId));
                Assert.Equal(new[] { reviewed }, db.GetTranslationStatusIds(translationId.GetList()).Keys);
            }
        }

        [Fact]
        public void ABlockedSpanIsChangedOnlyWithTheOverride()
        {
            using (var t = new TestDatabase("sf_test_blocked_span"))
            {
                IDatabaseCommands db = t.Db;
                int doc, spanId, translationId;
                StoreDocumentWithOneUnit(db, out doc, out spanId, out translationId);
                int frozen = db.AddStatus("Eingefroren", new List<TblStatusFlag> { TblStatusFlag.forTranslations, TblStatusFlag.blocked });
                Assert.True(db.AddStatusesToTranslationUnits(translationId.GetList(), spanId.GetList(), frozen.GetList()));

                // as changeSentences_UC saves an edited sentence
                var edited = new List<SFSpan> { new SFSpan { Text = "Grüß dich" } };
                // SaveSpansInDatabase takes the style set, translation and span ids by ref, so the
                // unit's style set id is read first.
                int styleSetId = db.GetStyleSetId(translationId, spanId);
                var validator = new XamlValidator(string.Empty);
                Dictionary<int, string> texts;
                Dictionary<int, List<int>> translationIds;
                // Without the override argument the save is refused for the blocked span and
                // returns false, leaving "Grüß Gott" stored.
                Assert.False(validator.SaveSpansInDatabase(edited, "de", true, ref translationId, ref styleSetId, ref spanId));
                db.GetSpanTextsAndIds("de", out texts, out translationIds);
                Assert.Equal("Grüß Gott", texts[spanId]);

                // The trailing true overrides the block: the edited text is stored under the span
                // id handed back through ref.
                Assert.True(validator.SaveSpansInDatabase(edited, "de", true, ref translationId, ref styleSetId, ref spanId, true));
                db.GetSpanTextsAndIds("de", out texts, out translationIds);
                Assert.Equal("Grüß dich", texts[spanId]);
            }
        }

        [Fact]
        public void DocumentFollowsTheTranslationInProgressStatusOfItsUnits()
        {
            using (var t = new TestDatabase("sf_test_in_progress"))
            {
                IDatabaseCommands db = t.Db;
                int doc, spanId, translationId;
                StoreDocumentWithOneUnit(db, out doc, out spanId, out translationId);
                // The in-progress status is made for French although only German was added as a
                // language; its id is kept for the check below.
                int inProgress = db.AddTranslationInProgressStatus("fr");

                // Marking the document's one unit in progress also gives the document that status,
                // so GetDocumentStatusIds returns exactly the id made above.
                StatusInfo.AddTranslationInProgressStatus("fr", translationId.GetList());
                Assert.Equal(inProgress.GetList(), db.GetDocumentStatusIds(doc));
                // This overload finds units by the translationInProgress flag rather than by
                // status ids.
                Assert.Equal(translationId.GetList(), db.GetTranslationSetIdsWithStatus(TblStatusFlag.translationInProgress));

                // Removing the status from the unit leaves the document with no status at all.
                StatusInfo.RemoveTranslationInProgressStatus("fr", translationId.GetList());
                Assert.Empty(db.GetDocumentStatusIds(doc));
            }
        }

        [Fact]
        public void StatusIsChangedAndDeletedWithItsLinks()
        {
            using (var t = new TestDatabase("sf_test_status_edit"))
            {
                IDatabaseCommands db = t.Db;
                db.AddDefaultCategories();
                // No translation unit is stored here; the status is attached to the document
                // itself.
                int doc = db.CreateDocument("Handbuch", 1, 1, DocumentTree.Document, BookSaveState.Saved);
                int status = db.AddStatus("Freigabe", new List<TblStatusFlag> { TblStatusFlag.forDocuments });

                // UpdateStatus renames the status and replaces its whole flag list, adding Final
                // next to forDocuments.
                Assert.True(db.UpdateStatus(status, "Freigegeben", new List<TblStatusFlag> { TblStatusFlag.forDocuments, TblStatusFlag.Final }));
                string name;
                List<TblStatusFlag> flags;
                db.GetStatus(status, out name, out flags);
                Assert.Equal("Freigegeben", name);
                Assert.Equal(new List<TblStatusFlag> { TblStatusFlag.forDocuments, TblStatusFlag.Final }, flags);
                Assert.Equal(status.GetList(), db.GetStatusIdsWithFlag(TblStatusFlag.Final));
                Assert.True(db.AddStatusesToDocument(doc, status.GetList()));
                Assert.Equal(new List<string> { "Freigegeben" }, db.GetDocumentStatusNames(doc));

                // Deleting the status also removes its link to the document, which is left with no
                // status ids.
                Assert.True(db.DeleteStatus(status));
                Assert.Empty(db.GetDocumentStatusIds(doc));
            }
        }

        /// <summary>A document with one paragraph holding one German translation unit.</summary>
        internal static void StoreDocumentWithOneUnit(IDatabaseCommands db, out int doc, out int spanId, out int translationId)
        {
            db.AddDefaultCategories();
            db.AddLanguage("Deutsch", "de");
            doc = db.CreateDocument("Handbuch", 1, 1, DocumentTree.Document, BookSaveState.Saved);
            int styleSetId;
            // Starting from 0, AddNewSpanAndStyle hands back through ref the id of the unit it
            // creates.
            translationId = 0;
            // 9 and 2 match the length and word count of "Grüß Gott".
            Assert.True(db.AddNewSpanAndStyle("Grüß Gott", "de", 9, 2, "1A2B3C4D", new Dictionary<StyleAttribute, object>(), out spanId, out styleSetId, ref translationId));
            // The paragraph is written in its own bulk step under the key "p-1" before the links
            // that name it by that key are prepared.
            db.PrepareInsertParagraph("p-1", new Dictionary<Enum, object> { { SFParagraphAttribute.StyleName, "Body" } });
            db.ExecuteParagraphBulkInsert();
            // Both links get the same command option and are written together by
            // ExecuteBulkInsert, whose result is asserted.
            db.PrepareAddParagraphToDocument(db.GetPrepareCommandOption(1, 1), doc, 1, "p-1");
            db.PrepareAddTranslationToParagraph(db.GetPrepareCommandOption(1, 1), "p-1", 1, translationId);
            Assert.True(db.ExecuteBulkInsert());
        }
    }
}
