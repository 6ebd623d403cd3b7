/*
 * Loads the Word add-in with a Word Application object handed to it through a service container,
 * on a test database with German as the base language. Each test builds WPFWordActionEventArgs and
 * moves them to the first add-in step with Start and NextStep. It then runs the action that the
 * add-in's ActionSelector picks for the args' WordAction, and checks the step, error, document
 * text and files the action leaves. For actions with more than one step, the test plays the WPF
 * side: it calls NextStep, sets the answers and performs again. Input documents are small .docx
 * files written to the temp folder, and the ribbon test checks the SaveCorrections button against
 * the document's database id.
 */
using System;
using System.ComponentModel.Design;
using System.IO;
using System.Linq;
using DocumentFormat.OpenXml.Packaging;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Word;
using Microsoft.Office.Tools.Ribbon;
using SingleFeederWordAddIn;
using Xunit;
using W = DocumentFormat.OpenXml.Wordprocessing;

namespace SingleFeeder.Tests
{
    /// <summary>
    /// The add-in in the Word stand-in, loaded as VSTO loads it (ThisAddIn_Startup included), on a
    /// test database; the actions as ThisAddIn.PerformAddInAction runs them, through its
    /// AddInActionSelector.
    /// </summary>
    public class WordAddInTests : IDisposable
    {
        /// <summary>
        /// Field initializers run before the constructor body, so the database exists and the
        /// settings point at it before the add-in loads.
        /// </summary>
        private readonly TestDatabase database = new TestDatabase("sf_test_word");
        private readonly Application word = new Application();
        private readonly ThisAddIn addIn;

        public WordAddInTests()
        {
            // German becomes the base language, which decides the outcome of SaveSentences below.
            database.Db.AddLanguage("Deutsch", "de");
            database.Db.SetAsBaseLanguage("de");
            var services = new ServiceContainer();
            services.AddService(typeof(Application), word);
            // The Application is registered under its own type in the container the add-in is
            // built with.
            addIn = new ThisAddIn(new Microsoft.Office.Tools.Word.ApplicationFactory(), services);
            // The add-in logs the console to its files; the runner's console comes back after.
            TextWriter output = Console.Out, error = Console.Error;
            // Load runs the add-in's startup, as the host would.
            addIn.Load();
            Console.SetOut(output);
            Console.SetError(error);
        }

        public void Dispose()
        {
            // xUnit makes a new instance for each test and disposes it afterwards, so each test's
            // database is dropped here.
            database.Dispose();
        }

        private WPFWordActionEventArgs Perform(WPFWordActionEventArgs actionEventArgs)
        {
            // Runs the chosen action once on the same args object and returns it, so its Step,
            // IsFinished and Error can be read, and it can be performed again after NextStep.
            addIn.ActionSelector.GetAction(actionEventArgs.Action).PerformAction(actionEventArgs);
            return actionEventArgs;
        }

        /// <summary>
        /// A .docx with one paragraph, as the WPF side exports a stored document for Word.
        /// </summary>
        private static string WriteDocx(string text)
        {
            // A random file name keeps tests from sharing a file.
            string path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".docx");
            using (var package = WordprocessingDocument.Create(path, DocumentFormat.OpenXml.WordprocessingDocumentType.Document))
            {
                package.AddMainDocumentPart().Document = new W.Document(new W.Body(new W.Paragraph(new W.Run(new W.Text(text) { Space = DocumentFormat.OpenXml.SpaceProcessingModeValues.Preserve }))));
            }
            return path;
        }

        private static WPFWordActionEventArgs AtFirstAddInStep(WordAction action, string docxTempPath)
        {
            var actionEventArgs = new WPFWordActionEventArgs { Action = action, DOCXTempPath = docxTempPath };
            // Start followed by one NextStep leaves the args at the step where the add-in acts
            // first.
            actionEventArgs.Start();
            actionEventArgs.NextStep();
            return actionEventArgs;
        }

        [Fact]
        public void AnExportedTextBlockIsInsertedAtTheCursorAndItsFileRemoved()
        {
            Document document = word.Documents.Add(new Document(WriteDocx("Dear reader,")));
            // The block goes in at the cursor, which sits at the start of the document, so it
            // precedes the existing text.
            var args = Perform(AtFirstAddInStep(WordAction.InsertDOCXTextBlock, WriteDocx("Safety first. ")));
            Assert.True(args.IsFinished);
            // Word ends the range text with a paragraph mark, \r.
            Assert.Equal("Safety first. Dear reader,\r", document.Range().Text);
            Assert.False(File.Exists(args.DOCXTempPath));
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void AnExportedDocumentIsOpenedOnceItsModulesAreExportedOrTheErrorSaysWhy(bool exported)
        {
            // With false, the path names a file that was never written, so opening it must fail.
            var args = Perform(AtFirstAddInStep(WordAction.OpenDOCXDocument, exported ? WriteDocx("Handbuch") : Path.GetTempFileName() + ".docx"));
            // Both cases first stop at the second WPF step, and the open happens only on the next
            // perform.
            Assert.Equal(SFAddInStep.SecondWPFStep, args.Step);
            args.NextStep();
            Perform(args);
            if (exported)
            {
                Assert.Equal(SFAddInStep.ThirdWPFStep, args.Step);
                Assert.Equal("Handbuch\r", word.ActiveDocument.Range().Text);
            }
            else
            {
                string format = SharedTextResources.OpenDOCXDocumentWordAction_msgWordDocumentCannotOpen_Format;
                Assert.True(args.IsFinished);
                Assert.Equal(0, word.Documents.Count);
                // Only the part of the message before its {0} placeholder is compared, because the
                // rest depends on the value filled in.
                Assert.StartsWith(format.Substring(0, format.IndexOf("{0}")), args.Error);
            }
        }

        [Theory]
        [InlineData("de")]
        [InlineData("en")]
        public void SavingSentencesWritesTheDocumentWithItsIdVariablesInTheBaseLanguageOnly(string language)
        {
            word.Documents.Add(new Document(WriteDocx("Dear reader,")));
            var args = AtFirstAddInStep(WordAction.SaveSentences, Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".docx"));
            args.Language = language;
            // 12 must reappear as the DSID variable of the saved copy.
            args.DocumentId = 12;
            Perform(args);
            if (language == "de")
            {
                Assert.Equal(SFAddInStep.SecondWPFStep, args.Step);
                // The copy that the WPF side imports into the database.
                var saved = new Document(args.DOCXCopyPathXAML);
                Assert.Equal("Dear reader,\r", saved.Range().Text);
                // Single demands exactly one variable of each name: DSDatabaseId holding this
                // database's id and DSID holding 12.
                Assert.Equal(new[] { database.Db.GetDatabaseId().ToString(), "12" }, new[] { SFDocVariableType.DSDatabaseId, SFDocVariableType.DSID }
                    .Select(type => saved.Variables.Cast<Microsoft.Office.Interop.Word.Variable>().Single(v => v.Name == type.ToString()).Value));
                Assert.True(File.Exists(args.DOCXCopyPathOriginal));
            }
            else
            {
                // Any language other than the base one ends the action at once. The error names
                // the base language by its name, Deutsch, and no file is left at the temp path.
                Assert.True(args.IsFinished);
                Assert.Equal(string.Format(SharedTextResources.msgDocumentSaveOnlyBaseLanguage_Format, "Deutsch"), args.Error);
                Assert.False(File.Exists(args.DOCXTempPath));
            }
        }

        [Fact]
        public void SavingCorrectionsKeepsCopiesOfTheDocumentForTheComparisonWithTheDatabase()
        {
            word.Documents.Add(new Document(WriteDocx("Dear reader,")));
            var args = Perform(AtFirstAddInStep(WordAction.SaveCorrections, Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".docx")));
            // Like SaveSentences, the action stops at the second WPF step with two copies: one
            // readable copy and one of the original.
            Assert.Equal(SFAddInStep.SecondWPFStep, args.Step);
            Assert.Equal("Dear reader,\r", new Document(args.DOCXCopyPathXAML).Range().Text);
            Assert.True(File.Exists(args.DOCXCopyPathOriginal));
            // Reopened afterwards in the base language only; in another it stays open.
            args.Language = "en";
            // With en, BeforeNextAction returns false, leaves exactly one document open and sets
            // no warning.
            Assert.False(addIn.ActionSelector.GetAction(WordAction.SaveCorrections).BeforeNextAction(args));
            Assert.Equal(1, word.Documents.Count);
            Assert.Null(args.Warning);
        }

        [Fact]
        public void APictureFromTheFileSystemIsAddedToTheDocument()
        {
            Document document = word.Documents.Add(new Document());
            var args = AtFirstAddInStep(WordAction.InsertFileSystemImage, null);
            args.ImageFileName = Path.Combine(Path.GetTempPath(), "logo.png");
            Assert.True(Perform(args).IsFinished);
            // The picture becomes a single inline shape of the new, empty document.
            Assert.Equal(1, document.InlineShapes.Count);
        }

        [Fact]
        public void AVariableIsInsertedAsADocPropertyFieldWithItsValueAndChangedOnTheNextInsert()
        {
            Document document = word.Documents.Add(new Document());
            // The first round creates the property and a field. The second overwrites the
            // property's value and inserts another field.
            foreach (string value in new[] { "Pumpe A", "Pumpe B" })
            {
                var args = new WPFWordActionEventArgs { Action = WordAction.InsertVariable, VariableName = "product" };
                args.Start();
                args.NextStep();
                Perform(args);
                Assert.Equal(SFAddInStep.SecondWPFStep, args.Step);
                args.VariableValue = value;   // what the variable dialog of the WPF step answers
                args.NextStep();
                Assert.True(Perform(args).IsFinished);
            }
            // The property is named after the variable with the prefix sf_.
            var property = ((DocumentProperties)document.CustomDocumentProperties)["sf_product"];
            Assert.Equal("Pumpe B", property.Value);
            // Word collections start at 1, hence the range from 1. Each insert leaves one
            // DOCPROPERTY field, and both refer to the same property, which holds the last value.
            Assert.Equal(new[] { "DOCPROPERTY sf_product", "DOCPROPERTY sf_product" }, Enumerable.Range(1, document.Fields.Count)
                .Select(i => document.Fields[i]).Where(f => f.Type == WdFieldType.wdFieldDocProperty).Select(f => f.Code.Text));
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void TheRibbonSavesCorrectionsOnlyForADocumentOfThisDatabase(bool thisDatabase)
        {
            var document = new Document();
            // GetDatabaseId(true) gives this database's id, and a new Guid stands for a document
            // from some other database.
            object databaseId = (thisDatabase ? database.Db.GetDatabaseId(true) : Guid.NewGuid()).ToString(), documentId = "7";
            document.Variables.Add(SFDocVariableType.DSDatabaseId.ToString(), ref databaseId);
            document.Variables.Add(SFDocVariableType.DSSFID.ToString(), ref documentId);
            word.Documents.Add(document);
            // First throws if the first group of the first tab holds no item named
            // SaveCorrections.
            var saveCorrections = (RibbonButton)addIn.Ribbon.Tabs[0].Groups[0].Items.First(b => b.Name == nameof(WordAction.SaveCorrections));
            Assert.Equal(thisDatabase, saveCorrections.Enabled);
            // A disabled button carries the deactivation text as its screen tip, and an enabled
            // one has none.
            Assert.Equal(thisDatabase ? null : SharedTextResources.SFWordAddinThisAddIn_FunctionDeactivated, saveCorrections.ScreenTip);
        }
    }
}
