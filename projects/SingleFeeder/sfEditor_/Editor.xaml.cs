/*
 * Handles drops into the rich text editor, moves documents between XAML text and RadDocument
 * objects, saves open tabs, and reloads tabs in another language. Slow steps such as module
 * import, loading dropped translations and XAML validation run on BackgroundWorkers. Each of these
 * calls ProgressBarStart before it starts, and ProgressBarFinish runs in its completion handler. A
 * progress report of -1 carries the maximum step count. XamlFormatProvider export settings are set
 * per export and reset to new XamlExportSettings afterwards. saveTabs stores the tab being saved
 * in emptyTabItem so that a later save-as (getXamlforSaveUnder) can find its document even when
 * another tab is shown.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using DocumentFormat.OpenXml.Packaging;
using Microsoft.Win32;
using sfEditor_.Assist;
using sfEditor_.dbSchnittstelle;
using sfEditor_.Intellisence;
using SingleFeeder;
using Telerik.Windows.Documents.FormatProviders;
using Telerik.Windows.Documents.FormatProviders.Pdf;
using Telerik.Windows.Documents.FormatProviders.Xaml;
using Telerik.Windows.Documents.Model;
using Telerik.Windows.Documents.Spreadsheet.Model;
using Telerik.Windows.Controls;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Media.Imaging;
namespace sfEditor_
{
    public partial class Editor : UserControl, IEditorImageClient
    {
        #region drag & drop

        /// <summary>
        /// Handles a drop onto the editor. Nothing is inserted when no tab is open, or when the
        /// document is read-only, MIF, DOCX, PPTX or IDML. Each of those special formats shows its
        /// own notice instead, and the first matching check wins.
        /// </summary>
        public void richTextBox_editor_Drop(object sender, DragEventArgs e)
        {
            if (tab_documents.Items.Count == 0)
                return;

            if (this.IsReadOnlyDocument)
            {
                NotifyReadOnly();
                return;
            }

            if (this.IsMif)
            {
                NotifyMIF(false);
                return;
            }

            if (isDocx)
            {
                NotifyDOCX(false);
                return;
            }

            if (isPPTX)
            {
                NotifyPPTX(false);
                return;
            }

            if (IsIDML)
            {
                NotifyIDML(false);
                return;
            }

            #region external dropping

            // The checks form one else-if chain, so a single drop is handled by the first data
            // format present, in this order: draggedExternal, moveItem, moveItems, variable. A
            // drop that also carries draggedExternal never reaches the internal branches.
            if (e.Data.GetDataPresent("draggedExternal"))
            {
                ExternalDropper externalDropper = e.Data.GetData("draggedExternal") as ExternalDropper;

                if (externalDropper != null)
                {
                    string name = externalDropper.getName();
                    int id = externalDropper.getID();
                    string lang = externalDropper.getShortLang();

                    if (name.Length > 0 && id != -1) // means the user used drag and drop directly
                    {
                    }
                }
            }

            #endregion external dropping

            #region internal dropping

            else if (e.Data.GetDataPresent("moveItem"))
            {
                // moveItem carries a single SFDropContainer; it is either a whole document or
                // module, or an image.
                SFDropContainer container = e.Data.GetData("moveItem") as SFDropContainer;

                if (container != null)
                {
                    if (container.DataType == DatabaseItemType.Document)
                    {
                        // In the document tree the user picks Yes (reference), No (copy) or
                        // Cancel. In the module tree only OK or Cancel is offered.
                        MessageBoxResult result;
                        if (Tree == DocumentTree.Document)
                            result = MessageBox.Show(SharedTextResources.Editor_msgModulAsReferenceOrCopy, SharedTextResources.Editor_msgModulAsReferenceOrCopy_Title
                                , MessageBoxButton.YesNoCancel, MessageBoxImage.Question);
                        else
                            result = MessageBox.Show(SharedTextResources.Editor_msgModulInModul, SharedTextResources.HintHeader, System.Windows.MessageBoxButton.OKCancel, System.Windows.MessageBoxImage.Question);

                        if (result != MessageBoxResult.Cancel)
                        {
                            // bookId is the id of the module open in the editor; dropping that
                            // same id into it is refused.
                            if (Tree == DocumentTree.Module && container.Id == bookId) // check if user tries to drop module into itself
                            {
                                MessageBox.Show(SharedTextResources.Editor_msgModuleInItself, SharedTextResources.HintHeader);
                            }
                            else
                            {
                                // Only a Yes answer makes a link. An OK from the module-tree
                                // dialog is not Yes, so there IsLink is false and the module is
                                // copied.
                                container.IsLink = result == MessageBoxResult.Yes;

                                // work in background because of progress bar
                                BackgroundWorker bgw = new BackgroundWorker();
                                // bgwImportModule_DoWork validates the container's XAML off the UI
                                // thread. bgwImportModule_RunWorkerCompleted then inserts the
                                // module and ends the progress bar that ProgressBarStart begins
                                // below.
                                bgw.DoWork += new DoWorkEventHandler(bgwImportModule_DoWork);
                                bgw.ProgressChanged += new ProgressChangedEventHandler(anyBackgroundWorker_ProgressChanged);
                                bgw.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bgwImportModule_RunWorkerCompleted);
                                bgw.WorkerReportsProgress = true;

                                ProgressBarStart();

                                // The DoWork handler wraps this worker in a BackgroundWorkerWrapper
                                // so the validator can report progress while it validates the
                                // container's XAML.
                                bgw.RunWorkerAsync(container);
                            }
                        }

                    }
                    //Dropping an image from DatatreeView or SearchDialog
                    else if (container.DataType == DatabaseItemType.Image)
                    {
                        // The dropped image stream is inserted at the caret with the "jpg"
                        // extension.
                        this.richTextBox_editor.ActiveDocumentEditor.InsertImage(container.ImageStream, "jpg");
                        List<SFDropContainer> resultImageDroped = new List<SFDropContainer>();
                        // Walks the document's children with the dropped image's set id, id,
                        // language and name, collecting image containers into resultImageDroped.
                        this.getAllImagesFromDocument(this.richTextBox_editor.ActiveDocumentEditor.Document.Children, ref resultImageDroped, container.SetId, container.Id, container.LangShort, container.Name);
                    }
                }
            }
            else if (e.Data.GetDataPresent("moveItems"))
            {
                // drag&dropp and multiselect items
                List<SFDropContainer> containerList = e.Data.GetData("moveItems") as List<SFDropContainer>;

                if (containerList != null)
                {
                    // The progress bar is started before the worker so that the -1 maximum report
                    // from bgwDropTranslations_DoWork has a running bar to update.
                    ProgressBarStart();

                    BackgroundWorker bgw = new BackgroundWorker();
                    bgw.WorkerReportsProgress = true;
                    bgw.DoWork += new DoWorkEventHandler(bgwDropTranslations_DoWork);
                    bgw.ProgressChanged += new ProgressChangedEventHandler(anyBackgroundWorker_ProgressChanged);
                    bgw.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bgwDropTranslations_RunWorkerCompleted);
                    bgw.RunWorkerAsync(containerList);
                }
            }
            else if (e.Data.GetDataPresent("variable"))
            {
                // The variable placeholder is a JPEG packaged as an application resource. It is
                // converted into a stream so it can be inserted like any other image.
                BitmapImage BI = new BitmapImage(new Uri("pack://application:,,,/Images/variable.jpg", UriKind.Absolute));
                Stream jpg = this.SimpleImageHelper.ToStream(BI, System.Drawing.Imaging.ImageFormat.Jpeg);
                richTextBox_editor.ActiveDocumentEditor.InsertImage(jpg, "jpg");
                // reset flag for creating an image after the current variable was created
                this.stopRecursiveTagForNewVarMethod = false;
            }

            #endregion internal dropping
        }

        /// <summary>
        /// Loads the translation of every dropped container in the background and reports one
        /// progress step per container. e.Result is set only when every container loaded. Otherwise
        /// the completion handler finds a null result and only ends the progress bar.
        /// </summary>
        private void bgwDropTranslations_DoWork(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker bgw = sender as BackgroundWorker;
            List<SFDropContainer> containerList = e.Argument as List<SFDropContainer>;

            if (containerList != null && bgw != null)
            {
                // A progress value of -1 is the convention for sending the maximum, here the
                // number of containers, in UserState.
                bgw.ReportProgress(-1, containerList.Count); // set progressbar.Maximum

                // load translations
                bool error = false; // only true if those sentences are not available
                // Starts at 1 so that the final report equals containerList.Count, the maximum
                // sent above.
                int i = 1; //counter for progressbar
                int setId;

                foreach (SFDropContainer trans in containerList)
                {
                    setId = trans.SetId;

                    // A container whose span set is no longer in the database stops the whole drop
                    // at once, with no result. For example, with three containers whose second set
                    // is missing, only one progress step is reported.
                    if (!dbmanager.DoesSpanExist(setId))
                    {
                        MessageBox.Show(SharedTextResources.Editor_DropTranslation_MBox_NonExistingTranslationUnit,
                            SharedTextResources.Editor_DropTranslation_MBox_NonExistingTranslationUnit_Title,
                            MessageBoxButton.OK, MessageBoxImage.Warning);
                        Console.WriteLine("Benutzer hat versucht Übersetzungseinheit aus dem Suchendialog in den Editor zu ziehen, der gar nicht mehr in der Datenbank vorhanden ist.");
                        return;
                    }

                    // A failed load ends the loop at the first failure; later containers are not
                    // tried, and the generic "insert not possible" message follows.
                    if (!trans.LoadTranslation())
                    {
                        error = true;
                        break;
                    }

                    bgw.ReportProgress(i++); // for progressbar
                }

                if (error)
                {
                    MessageBox.Show(SharedTextResources.Editor_msgInsertNotPossibleDragDrop, SharedTextResources.Editor_msgInsertNotPossibleDragDrop_Title);
                    return;
                }
                else
                    e.Result = containerList;
            }
        }

        /// <summary>
        /// Runs on the UI thread. It merges all loaded sentences into one RadDocument and inserts
        /// that as a single fragment at the caret, then ends the progress bar in every case.
        /// </summary>
        private void bgwDropTranslations_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            List<SFDropContainer> containerList = e.Result as List<SFDropContainer>;

            if (containerList != null)
            {
                try
                {
                    // combined xaml of all sentences
                    string tmpXaml = @"<t:RadDocument xmlns=""http://schemas.microsoft.com/winfx/2006/xaml/presentation"" xmlns:t=""clr-namespace:Telerik.Windows.Documents.Model;assembly=Telerik.Windows.Documents"" xmlns:s=""clr-namespace:Telerik.Windows.Documents.Model.Styles;assembly=Telerik.Windows.Documents"" xmlns:r=""clr-namespace:Telerik.Windows.Documents.Model.Revisions;assembly=Telerik.Windows.Documents"" xmlns:n=""clr-namespace:Telerik.Windows.Documents.Model.Notes;assembly=Telerik.Windows.Documents"" xmlns:th=""clr-namespace:Telerik.Windows.Documents.Model.Themes;assembly=Telerik.Windows.Documents"" version=""1.2"" LayoutMode=""Paged"" LineSpacing=""1.15"" LineSpacingType=""Auto"" ParagraphDefaultSpacingAfter=""12"" ParagraphDefaultSpacingBefore=""0"" StyleName=""defaultDocumentStyle""><t:RadDocument.Captions><t:CaptionDefinition IsDefault=""True"" IsLinkedToHeading=""False"" Label=""Figure"" LinkedHeadingLevel=""0"" NumberingFormat=""Arabic"" SeparatorType=""Hyphen"" /><t:CaptionDefinition IsDefault=""True"" IsLinkedToHeading=""False"" Label=""Table"" LinkedHeadingLevel=""0"" NumberingFormat=""Arabic"" SeparatorType=""Hyphen"" /></t:RadDocument.Captions><t:RadDocument.ProtectionSettings><t:DocumentProtectionSettings EnableDocumentProtection=""False"" Enforce=""False"" HashingAlgorithm=""None"" HashingSpinCount=""0"" ProtectionMode=""ReadOnly"" /></t:RadDocument.ProtectionSettings><t:RadDocument.Styles><s:StyleDefinition DisplayName=""Document Default Style"" IsCustom=""False"" IsDefault=""False"" IsPrimary=""True"" Name=""defaultDocumentStyle"" Type=""Default""><s:StyleDefinition.ParagraphStyle><s:ParagraphProperties LineSpacing=""1.15"" SpacingAfter=""12"" /></s:StyleDefinition.ParagraphStyle><s:StyleDefinition.SpanStyle><s:SpanProperties FontFamily=""Verdana"" FontSize=""16"" FontStyle=""Normal"" FontWeight=""Normal"" /></s:StyleDefinition.SpanStyle></s:StyleDefinition><s:StyleDefinition DisplayName=""Normal"" IsCustom=""False"" IsDefault=""True"" IsPrimary=""True"" Name=""Normal"" Type=""Paragraph"" /><s:StyleDefinition DisplayName=""TableNormal"" IsCustom=""False"" IsDefault=""True"" IsPrimary=""True"" Name=""TableNormal"" Type=""Table""><s:StyleDefinition.TableStyle><s:TableProperties CellPadding=""5,0,5,0""><s:TableProperties.TableLook><t:TableLook /></s:TableProperties.TableLook></s:TableProperties></s:StyleDefinition.TableStyle></s:StyleDefinition></t:RadDocument.Styles><t:Section>{0}</t:Section></t:RadDocument>";
                    // Each sentence's XAML becomes its own paragraph. For two containers with XAML
                    // X and Y, {0} becomes
                    // "<t:Paragraph>X</t:Paragraph><t:Paragraph>Y</t:Paragraph>".
                    tmpXaml = String.Format(tmpXaml, String.Concat(
                                containerList.Select(trans => String.Format("<t:Paragraph>{0}</t:Paragraph>", trans.XAML)).ToArray()));

                    RadDocument radDocument = xamlFormatProvider.Import(tmpXaml);
                    // Inserting a fragment keeps one insert step for all sentences instead of one
                    // per sentence.
                    richTextBox_editor.InsertFragment(new DocumentFragment(radDocument));
                }
                catch (StackOverflowException)
                {
                    MessageBoxImage theMBImage = MessageBoxImage.Hand;
                    FGMessageBox.Show(SharedTextResources.Editor_msgInfinityLoopDuringInsert, SharedTextResources.ErrorHeader, System.Windows.MessageBoxButton.OK,
                        theMBImage, MessageBoxResult.OK);
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message, SharedTextResources.ErrorHeader);
                }
            }

            // Runs whether or not anything was inserted, so the bar started in the drop handler is
            // always closed.
            ProgressBarFinish();
        }

        /// <summary>
        /// Runs the asynchronous XAML validation for a dropped module. The wrapper gives the
        /// validator access to this worker for progress reporting.
        /// </summary>
        private void bgwImportModule_DoWork(object sender, DoWorkEventArgs e)
        {
            SFDropContainer container = e.Argument as SFDropContainer;
            BackgroundWorkerWrapper wrapper = new BackgroundWorkerWrapper() { BackgroundWorker = sender as BackgroundWorker };


            if (container != null && (Object)wrapper != null)
            {
                XamlValidator validator = new XamlValidator(container.XAML, container.Id, DocumentTree.Module);
                Boolean isOutOfSync;
                // The validator is built for DocumentTree.Module with the container's id. Its XAML
                // property holds the validated text afterwards, which replaces the container's
                // XAML.
                validator.validateXAMLAsync(container.LangShort, wrapper, out isOutOfSync);
                container.XAML = validator.XAML;
            }

            // The container is passed on even if it was null, and the completion handler checks it
            // again.
            e.Result = container;
        }

        /// <summary>
        /// Imports the validated module XAML and lets the container merge it into the editor, as a
        /// link or a copy according to IsLink. Layout is updated before updateSections so that the
        /// section scan sees the new content.
        /// </summary>
        private void bgwImportModule_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            SFDropContainer container = e.Result as SFDropContainer;

            if (container != null)
            {
                RadDocument document = XamlFormatProvider.Import(container.XAML);
                container.importModule(document, richTextBox_editor);
                richTextBox_editor.Document.UpdateLayout();
                updateSections(richTextBox_editor.ActiveDocumentEditor.Document);
            }

            ProgressBarFinish();
        }

        /// <summary>
        /// Keeps the editor row 150 units shorter than the control. For example, an ActualHeight of
        /// 800 gives row 1 a height of 650, and the same value is stored as the intellisense popup
        /// offset.
        /// </summary>
        private void UserControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            LayoutRoot.RowDefinitions[1].Height = new GridLength(((this.ActualHeight) - (150)));
            currentOffsetForIntellisence = Convert.ToInt32(this.ActualHeight) - 150;
        }

        #endregion drag&drop

        #region resources

        /// <summary>
        /// Reads a named manifest resource from the assembly that contains this editor code.
        /// </summary>
        private static UnmanagedMemoryStream GetResourceStream(string resName)
        {
            System.Reflection.Assembly asm = System.Reflection.Assembly.GetExecutingAssembly();
            return SimpleHelper.GetResourceStream(asm, resName);
        }

        #endregion resources

        #region helper

        /// <summary>
        /// Deletes namespace declarations whose prefix is exactly one word character. For example,
        /// xmlns:t="..." and xmlns:s="..." are removed, but xmlns:th="..." does not match, because
        /// the pattern allows only one character before '='.
        /// </summary>
        private string removeXMLNSFromXML(string xml)
        {
            string pattern = @"xmlns:[\w][=]"".+?""";

            // The match is lazy (.+?), so each match stops at the first closing quote and never
            // spans two attributes.
            MatchCollection matches = Regex.Matches(xml, pattern);

            foreach (Match match in matches)
            {
                xml = xml.Replace(match.ToString(), "");
            }
            return xml;
        }

        #endregion helper

        #region Intellisence

        private void richTextBox_editor_PreviewKeyDown(object sender, KeyEventArgs e)
        {

        }



        /// <summary>
        /// Return takes the selected suggestion: the popup is hidden first, then the word being
        /// typed is replaced. Escape closes the popup even when nothing is selected.
        /// </summary>
        private void popupListBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (popupListBox.SelectedItem != null)
            {
                if (e.Key == System.Windows.Input.Key.Return)
                {
                    //selection was returned
                    intellisenceHolder.hidePopup();
                    intellisenceHolder.replaceText(popupListBox.SelectedItem.ToString());

                }
            }
            if (e.Key == System.Windows.Input.Key.Escape)
            {
                intellisenceHolder.hidePopup();
            }
        }

        /// <summary>
        /// A double click accepts the selected suggestion in the same order as Return: hide the
        /// popup, then replace the text.
        /// </summary>
        private void popupListBox_PreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (popupListBox.SelectedItem != null)
            {
                //an item was selected by double click
                intellisenceHolder.hidePopup();
                intellisenceHolder.replaceText(popupListBox.SelectedItem.ToString());
            }
        }

        #endregion Intellisence

        #region actions

        /// <summary>
        /// Exports without assuming images have already been checked.
        /// </summary>
        public string getXaml(RadDocument doc)
        {
            return getXaml(doc, false);
        }




        /// <summary>
        /// Exports a RadDocument to XAML with the placeholder-image settings of the current tab's
        /// language. Oversized results and out-of-memory failures are retried after checking
        /// inserted images. Any other failure shows a message and returns null.
        /// </summary>
        public string getXaml(RadDocument doc, bool imagesChecked)
        {
            string result = string.Empty;
            string currentLanguageShortName = getSelectedShortLang();
            try
            {
                // Placeholder-image export settings are only prepared when a tab is open;
                // otherwise the provider exports with its present settings.
                if (this.currentTab != null)
                {
                    this.imageManager.SetExportSettingsForPlaceholderImages(this.XamlFormatProvider,
                        currentLanguageShortName, imagesChecked);
                }
                result = XamlFormatProvider.Export(doc);

                // An oversized export is retried once images have been checked. The retry runs
                // only when the check changes the image setting; otherwise the result is returned.
                if (this.CheckSizeOfXAML(result))
                {
                    // Retries only when the image check gives a different flag than the one this
                    // call ran with. With imagesChecked false and a check returning true, the
                    // export is repeated once with true. A second call with true that gets true
                    // again returns its oversized result.
                    bool checkImages = this.checkInsertedImages(doc, true);
                    if (checkImages != imagesChecked)
                        return getXaml(doc, checkImages);
                    // Export settings are reset after each export so the next export does not
                    // reuse the placeholder settings of this language.
                    this.XamlFormatProvider.ExportSettings = new XamlExportSettings();
                    return result;
                }
                else
                {
                    this.XamlFormatProvider.ExportSettings = new XamlExportSettings();
                    return result;
                }
            }
            //Dieser Fall sollte nur auftreten, wenn getXaml(RadDocument doc) mit zu vielen Bildern aufgerufen wurde
            catch (OutOfMemoryException)
            {
                // Runs when the export ran out of memory. Images without a Tag count as not yet
                // saved, so they are checked (saved) before the export is tried again.
                List<ImageInline> allImages = SFEditorInterfaceExtensions.GetAllImages(doc);
                bool aImageHasNoTag = false;
                foreach (ImageInline image in allImages)
                {
                    if (image.Tag == null)
                    {
                        aImageHasNoTag = true; //not saved images found
                        break;
                    }
                }
                if (aImageHasNoTag)
                {
                    // Only called when at least one image lacks a Tag.
                    this.checkInsertedImages(doc, true);
                }
                // The retry uses the one-argument overload, so it runs with imagesChecked false.
                return getXaml(doc); //Ein zweiter Versuch
            }
            catch (Exception exep)
            {
                MessageBox.Show("getXaml(...): " + exep.Message);
                Console.WriteLine("Editor.getXaml(...): " + exep.Message);
                // Callers get null, not an empty string, when the export fails for any other
                // reason.
                return null;
            }
        }

        /// <summary>
        /// Reports whether the XAML is larger than 32 MB, counting two bytes per character. The
        /// division is integer division before conversion to double. For example, 20,000,000
        /// characters give 40,000,000 / 1,048,576 = 38, which is over 32. Any string of 16,777,215
        /// characters or fewer stays at or below 32.
        /// </summary>
        private bool CheckSizeOfXAML(string xaml)
        {
            double lengthInMB = xaml.Length * 2 / 1048576;
            if (lengthInMB > 32) {
                return true;
            } else {
                return false;
            }
           
        }

        /// <summary>
        /// Exports the document shown in the editor; gives an empty string if no document is
        /// loaded.
        /// </summary>
        public string getXaml()
        {
            if (richTextBox_editor.Document != null)
            {
                return getXaml(richTextBox_editor.Document);
            }
            else
                return string.Empty;
        }

        /// <summary>
        /// For save-as, prefers the document of the tab recorded in emptyTabItem by saveTabs. That
        /// tab can be hidden behind the dialog, so the editor's own document may belong to another
        /// tab. If there is no such tab or it has no tabObject, the editor document is used.
        /// </summary>
        public string getXamlforSaveUnder()
        {
            if (this.emptyTabItem != null)
            {
                tabObject currentObj = (tabObject)this.emptyTabItem.Tag;
                if (currentObj != null)
                {
                    return getXaml(currentObj.documentSrc);
                }
            }

            return getXaml(richTextBox_editor.Document);
        }

        /// <summary>
        /// Loads a plain document: id 0, document tree, no module references.
        /// </summary>
        public RadDocument setXaml(string sXaml)
        {
            return setXaml(sXaml, 0, DocumentTree.Document);
        }
        // Same as above but references to other documents in search results
        public RadDocument setXaml(string sXaml, Dictionary<int, string> moduleXamls, Dictionary<int, string> moduleNames)
        {
            // Loads a document together with the XAML and names of modules it references, using id
            // 0 and the document tree.
            return setXaml(sXaml, moduleXamls, moduleNames, 0, DocumentTree.Document);
        }

        /// <summary>
        /// Loads a document of the given id and tree without module references.
        /// </summary>
        public RadDocument setXaml(string sXaml, int documentId, DocumentTree tree)
        {
            return setXaml(sXaml, null, null, documentId, tree);
        }

        // Same as above but references to other documents in search results
        public RadDocument setXaml(string sXaml, Dictionary<int, string> moduleXamls, Dictionary<int, string> moduleNames,
            int documentId, DocumentTree tree)
        {
            // Turns stored XAML into a RadDocument. The steps are: strip the stylesheet reference,
            // validate for the current tab's language, give empty Text attributes a space, then
            // import. When both module dictionaries are non-empty, the module content is merged in
            // while importing. Any exception yields null.
            XamlValidator validator = new XamlValidator(sXaml, documentId, tree);
            try
            {
                // The bibliography stylesheet attribute is removed before validation; see
                // removeStylesheet.
                sXaml = this.removeStylesheet(sXaml);

                Cursor cursor = this.Cursor;
                // A wait cursor is shown during the synchronous validation, and the previous
                // cursor is put back afterwards.
                this.Cursor = Cursors.Wait;

                sXaml = validator.validateXAML(sXaml, getShortLanguage());
                // The validator is released and a collection forced before import, since both the
                // validated string and the imported document can be large.
                validator = null;
                GC.Collect();

                this.Cursor = cursor;

                // Every Text="" becomes Text=" ". The loop repeats until no empty Text attribute
                // is left.
                while (sXaml.Contains("Text=\"\""))
                    sXaml = sXaml.Replace("Text=\"\"", "Text=\" \"");

                RadDocument resultDocument;
                // Module merging needs both dictionaries present and non-empty; if either is null
                // or empty, the XAML is imported as it stands.
                if (moduleXamls != null && moduleNames != null && moduleXamls.Count > 0 && moduleNames.Count > 0)
                    resultDocument = SFDropContainer.AddModuleXamlToDocumentXaml(sXaml, moduleXamls, moduleNames);
                else
                    resultDocument = XamlFormatProvider.Import(sXaml);
                return resultDocument;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Puts a line break before every opening and closing t: and s: tag, so exported XAML can
        /// be read one element per line.
        /// </summary>
        private string SimpleXamlFormat(string s)
        {
            s = s.Replace("<t:", "\r\n<t:");
            s = s.Replace("</t:", "\r\n</t:");
            s = s.Replace("<s:", "\r\n<s:");
            s = s.Replace("</s:", "\r\n</s:");
            return s;
        }

        /// <summary>
        /// Overwrites the file with the given text, using StreamWriter's default encoding.
        /// </summary>
        private void WriteFile(string sFilename, string sLines)
        {
            System.IO.StreamWriter sw = new System.IO.StreamWriter(sFilename);
            sw.Write(sLines);
            sw.Close();
        }

        /// <summary>
        /// Asks for every opened tab that needs to be saved whether it should be saved and saves it.
        /// </summary>
        /// <returns>Aborted if the user cancelled or saving is not possible, Async if the sentences
        /// are saved asynchronously and the process continues afterwards, otherwise Saved.</returns>
        public SaveTabsResult saveTabs(bool dbChange, EventArgs eventArgs, bool changingLanguage = false)
        {
            // A tab is offered for saving in three cases: it is unsaved, not already saving and
            // has a positive BookId; or it is the unsaved "EmptyDocument" and the language is not
            // changing; or dbChange is set and it is unsaved. The && operators bind tighter than
            // ||, which gives these three groups.
            MessageBoxResult result = MessageBoxResult.None;

            foreach (RadTabItem rTabItem in this.getTabControl().Items)
            {
                tabObject obj = rTabItem.Tag as tabObject;
                if (obj != null)
                {
                    bool tabDocIsSaved = obj.getSaveStatus();
                    bool tabDocIsSaving = obj.getIsSaving();
                    if (!tabDocIsSaved && !tabDocIsSaving && obj.BookId > 0 || 
                        (obj.getDocumentName().Equals("EmptyDocument") && !tabDocIsSaved && !changingLanguage ||
                        dbChange && !tabDocIsSaved))
                    {
                            // Reset for each tab so an earlier tab's answer is never reused.
                            result = MessageBoxResult.None;
                        
                        // A language switch arrives as SelectionChangedEventArgs and gets the
                        // longer message with additional text. Any other trigger gets the standard
                        // message.
                        if (eventArgs is SelectionChangedEventArgs)
                        {
                            // ask if to save tab 
                            result = MessageBox.Show(
                                String.Format(SharedTextResources.Editor_msgDocumentNotYetSavedAdditional_Format, obj.getDocumentName()),
                                SharedTextResources.Editor_msgDocumentNotYetSaved_Format_Title,
                                MessageBoxButton.YesNoCancel, MessageBoxImage.Asterisk);
                        }
                        else
                        {
                            // ask if to save tab 
                            result = MessageBox.Show(
                                string.Format(SharedTextResources.Editor_msgDocumentNotYetSaved_Format, obj.getDocumentName()),
                                SharedTextResources.Editor_msgDocumentNotYetSaved_Format_Title,
                                MessageBoxButton.YesNoCancel, MessageBoxImage.Asterisk);
                        }

                        if (result == MessageBoxResult.Yes)
                        {
                            // Access to the book is checked before saving; a refusal aborts all
                            // remaining tabs.
                            if (!BookAccess.CheckAndWarn(obj.BookId, obj.Tree))
                            {
                                return SaveTabsResult.Aborted;
                            }

                            SFRangeHelper rangeHelper = new SFRangeHelper(obj.documentSrc);
                            // Heading paragraphs are marked for the table of contents, and
                            // hyperlink ranges are copied into tags. Both happen before export so
                            // that they are part of the XAML.
                            rangeHelper.MarkHeadingParagraphsForToc();
                            

                            //Copy Hyperlinkranges into tags
                            DocumentSegmentation.CopyHyperlinkRangesToTags(obj.documentSrc);

                            // get xaml
                            string xaml = getXaml(obj.documentSrc);

                            // if database or new tab is open call save_as, otherwise call fast save method
                            if (obj.BookId == -1 && obj.getDocumentName().Equals("EmptyDocument"))
                            {
                                // save the current tab, because the tab with the popup window is hidden behind the popup
                                // and will not be detected as current tab
                                this.emptyTabItem = rTabItem as RadTabItem;

                                // save_as
                                CancelEventArgs ceA = new CancelEventArgs();
                                // btn_save_as_Click reports a cancelled dialog through ceA.Cancel.
                                // A cancelled save-as aborts the whole loop.
                                btn_save_as_Click(ceA, null, xaml);
                                if (ceA.Cancel)
                                {
                                    return SaveTabsResult.Aborted;
                                }
                                else
                                {
                                    this.saveDocumentFromTab(obj);
                                }
                            }
                            else
                            {
                                // A license warning that needs to be shown stops saving.
                                if (UCLicenseWarning.ShowWarnWindowIfNecessary(true, true))
                                {
                                    return SaveTabsResult.Aborted;
                                }

                                // XAML containing span tags must store its sentences in the
                                // database first. That is done asynchronously, and this method
                                // returns Async at once, leaving any later tabs unvisited in this
                                // call. eventArgs travels with the save so that a pending language
                                // change can be completed afterwards.
                                if (SFSpan.RegexTag.IsMatch(xaml))
                                {
                                    // The tab is marked as saving, so a further call skips it
                                    // under the first condition.
                                    obj.setIsSaving(true);

                                    AsyncLoadSaveArgs asyncArgs = new AsyncLoadSaveArgs
                                    {
                                        Langshort = obj.getLang(),
                                        XamlValidator = new XamlValidator(xaml, obj.BookId, obj.Tree),
                                        TabManagement = new tabManagement(this),
                                        TabObject = obj,
                                        LanguageChangedEventArgs = eventArgs,
                                    };

                                    this.SaveSentencesInDbAsync(asyncArgs);
                                    return SaveTabsResult.Async;
                                }
                                else
                                {
                                    // Without span tags, the document is saved directly and the
                                    // loop goes on to the next tab.
                                    saveDocumentFromTab(obj);
                                }
                            }
                        }
                        else if (result == MessageBoxResult.Cancel)
                        {
                            // Cancel stops at this tab; No leaves it unsaved and continues with
                            // the next tab.
                            return SaveTabsResult.Aborted;
                        }
                    }
                }
            }

            // Reached only when every offered tab was saved or declined.
            return SaveTabsResult.Saved;
        }

        /// <summary>
        /// Handler for the end of an asynchronous tab save. When the save was triggered by a
        /// language selection, that selection change is replayed now. The handler then unsubscribes
        /// itself, so it reacts to a single completion.
        /// </summary>
        public void Editor_SavedTabAsync(object sender, EventArgs e)
        {
            if (e is SelectionChangedEventArgs)
            {
                this.cmbAllUsedLanguages_SelectionChanged(null, (SelectionChangedEventArgs)e);
            }
            this.SavedTabAsync -= Editor_SavedTabAsync;
        }

        private void saveDocumentFromTab(tabObject to)
        {
            this.saveDocumentFromTab(to, null);
        }

        /// <summary>
        /// Saves one tab through the save callback it carries. Null or empty xaml means the tab's
        /// document is exported first. After the callback, the database save state and the tab's
        /// own flag are both set to saved.
        /// </summary>
        private void saveDocumentFromTab(tabObject to, string xaml)
        {
            // get xaml
            if (String.IsNullOrEmpty(xaml))
            {
                xaml = getXaml(to.documentSrc);
            }

            Action<string, bool, string, int, DocumentTree, bool, tabObject> action = to.getSaveRecall();
            // The callback receives the XAML, the tab's language, book id and tree, two flags and
            // the tab itself.
            action(xaml, false, to.getLang(), to.BookId, to.Tree, true, to);
            dbmanager.UpdateDocumentSaveState(to.BookId, BookSaveState.Saved);
            to.setSaveStatus(true);
        }

        /// <summary>
        /// A helper function for the changeLanguage-function and for the data grid
        /// to change the language of all opened tabs
        /// </summary>
        /// <param name="langShort">The new language short name</param>
        private void changeLanguageInTabs(string langShort)
        {
            // Reloads each open tab in the given language, through OpenDocumentInATab.
            foreach (RadTabItem item in tab_documents.Items)
            {
                this.OpenDocumentInATab(langShort, item);
            }
        }



        /// <summary>
        /// A helper function for the change language button and for the data grid
        /// to change the language of a single selected tab
        /// </summary>
        public void UpdateDocumentInCurrentTab()
        {
            // Reloads the selected tab in the language chosen in the language selector and shows
            // its document. Tabs with a book id reload in the background and replace documentSrc
            // when done. The assignment here shows the document the tab holds at this point.
            if (this.tab_documents.SelectedItem != null)
            {
                this.OpenDocumentInATab(this.GetSelectedLanguage().LanguageShort, this.tab_documents.SelectedItem as RadTabItem);
                tabObject tabObj = (this.tab_documents.SelectedItem as RadTabItem).Tag as tabObject;
                this.richTextBox_editor.Document = tabObj.documentSrc;
            }
        }

        /// <summary>
        /// Tabs stored in the database (BookId not -1) are read again from the database and
        /// validated for the new language in the background; OpenDocumentInATab_RunWorkerCompleted
        /// installs the result. New tabs only have their language changed.
        /// </summary>
        private void OpenDocumentInATab(string langShort, RadTabItem item)
        {
            tabObject obj = item.Tag as tabObject;
            #region not new tab
            if ((Object)obj != null && obj.BookId != -1)
            {

                // The tab is marked saved before reloading, since the database content replaces
                // what is in the tab.
                this.tD.setSaveStatusToSaved(item);
                string intermediateXaml = dbmanager.GetDocumentXml(obj.BookId);

                XamlValidator validator = new XamlValidator(intermediateXaml, obj.BookId, obj.Tree);
                BackgroundWorkerWrapper wrapper = new BackgroundWorkerWrapper();
                BackgroundWorker loadSaveXamlInLanguage = new BackgroundWorker();
                loadSaveXamlInLanguage.DoWork += new DoWorkEventHandler(bgwValidateXAML_DoWork);
                loadSaveXamlInLanguage.ProgressChanged += new ProgressChangedEventHandler(bgwValidateXAML_ProgressChanged);
                loadSaveXamlInLanguage.RunWorkerCompleted += new RunWorkerCompletedEventHandler(OpenDocumentInATab_RunWorkerCompleted);
                ProgressBarStart();
                loadSaveXamlInLanguage.WorkerReportsProgress = true;
                loadSaveXamlInLanguage.RunWorkerAsync(new AsyncLoadSaveArgs()
                {
                    IntermediateXaml = intermediateXaml,
                    Langshort = langShort,
                    XamlValidator = validator,
                    TabObject = obj,
                    wrapper = wrapper
                });
                // The wrapper gets its worker reference here, after the worker has been started.
                wrapper.BackgroundWorker = loadSaveXamlInLanguage;
            }
            #endregion
            #region new tab
            else
            {
                // A new tab has nothing stored yet, so only its language is switched. The UI is
                // updated only if it is the selected tab.
                obj.setLang(langShort);

                tabObject currentTab = (this.tab_documents.SelectedItem as RadTabItem).Tag as tabObject;
                if (obj == currentTab)
                {
                    SelectedTabLanguageChanged();
                }
            }
            #endregion
        }

        /// <summary>
        /// Builds the tab's document from the XAML validated for the new language. It then restores
        /// images, hyperlink and variant ranges and the stylesheet. A null result means the worker
        /// failed; the error is in the log.
        /// </summary>
        private void OpenDocumentInATab_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            this.ProgressBarFinish();

            AsyncLoadSaveArgs args = e.Result as AsyncLoadSaveArgs;
            if (args != null)
            {
                string xaml = args.DisplayXaml;
                string lang = args.Langshort;
                XamlValidator validator = args.XamlValidator;
                tabObject obj = args.TabObject;

                // All four values must be present; otherwise the tab is left unchanged, but the UI
                // is still refreshed below.
                if ((Object)xaml != null && (Object)lang != null && (Object)validator != null && obj != null)
                {

                    obj.setLang(lang);
                    // The validator's module XAML and names are passed on, so referenced modules
                    // are merged into the imported document.
                    obj.documentSrc = this.setXaml(xaml, validator.ModuleXamls, validator.ModuleNames);
                    // Images are replaced with the images for the new language before the
                    // hyperlink and variant ranges are restored from their tags.
                    this.imageManager.ReplaceImagesInXamlWithImagesInLanguage(obj.documentSrc, lang);
                    DocumentSegmentation.RestoreHyperlinkRanges(obj.documentSrc);
                    DocumentSegmentation.RestoreVariantRanges(obj.documentSrc, obj.SpecialTypeObject as DOCXContainer);

                    //Select the stylesheet if one is set for the document
                    if (validator.StylesheetId > 0)
                    {
                        // Load stylesheet
                        SFStylesheet stylesheet = new SFStylesheet(obj.documentSrc) { StylesheetId = validator.StylesheetId };
                        stylesheet.LoadStylesheetIntoDocument();
                    }

                    // The freshly loaded document matches the database, so the tab counts as
                    // saved.
                    obj.setSaveStatus(true);

                    // Only the selected tab's change affects the UI; scrolling and caret are
                    // restored for it.
                    tabObject currentTab = (this.tab_documents.SelectedItem as RadTabItem).Tag as tabObject;
                    if (obj == currentTab)
                    {
                        SelectedTabLanguageChanged();
                        this.RestoreScrollingAndCaret();
                    }

                }

                this.main().refreshUC();
                // Reports style-bound problems that were recorded in the load arguments.
                this.NotifyStyleBoundsError(args);
            }
            else
            {
                ErrorInLogMessage();
            }
        }


        /// <summary>
        /// A value of -1 sets the bar's maximum from an int in UserState, and any other value is
        /// the current step. This is the same convention that bgwDropTranslations_DoWork follows.
        /// </summary>
        private void bgwValidateXAML_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            if (e.ProgressPercentage == -1) // set progressbar.Maximum
            {
                if (e.UserState is int)
                    progress.Maximum = (int)e.UserState;
            }
            else
            {
                progress.Value = e.ProgressPercentage;
            }
        }

        /// <summary>
        /// Validates a tab's XAML for the target language on the worker thread. The validated text
        /// goes into DisplayXaml and the out-of-sync flag into Error. If an exception occurs,
        /// e.Result stays null and the completion handler shows the log error.
        /// </summary>
        private void bgwValidateXAML_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                AsyncLoadSaveArgs asyncArgs = e.Argument as AsyncLoadSaveArgs;
                if (asyncArgs != null)
                {
                    //validate xaml
                    bool isOutOfSync;
                    asyncArgs.XamlValidator.validateXAMLAsync(asyncArgs.Langshort, asyncArgs.wrapper, out isOutOfSync);
                    asyncArgs.DisplayXaml = asyncArgs.XamlValidator.XAML;
                    asyncArgs.Error = isOutOfSync;

                    e.Result = asyncArgs;
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("bgwValidateXAML_DoWork: Error:\r\n{0}", ex);
            }
        }

        /// <summary>
        /// Removes this exact attribute text wherever it appears, so the APA.XSL bibliography style
        /// reference is not part of the XAML passed on to validation.
        /// </summary>
        private string removeStylesheet(string xaml)
        {
            //Replace the stylesheet reference tag so not every input as string has to be changed recognize bibliographies/table of contents
            return xaml.Replace("SelectedBibliographicStyleName=\"APA.XSL\"", "");
        }

        /// <summary>
        /// Just gives back the long language of the current tab.
        /// </summary>
        /// <returns>The long language name</returns>
        public String getLongLanguage()
        {
            // Returns the language stored on the selected tab; there must be a selected tab
            // carrying a tabObject.
            return (((this.tab_documents.SelectedItem as RadTabItem)).Tag as tabObject).getLang();
        }

        /// <summary>
        /// Just gives back the short language of the current tab or - if there is no current
        /// tab opened - the shortname of the base language of the selected project.
        /// </summary>
        /// <returns>The short language name</returns>
        public String getShortLanguage()
        {
            // Falls back to the base language when no tab is selected or the selected tab has no
            // language set.
            String result = null;
            if (this.tab_documents.SelectedItem != null)
            {
                result = (((this.tab_documents.SelectedItem as RadTabItem)).Tag as tabObject).getLang();
            }

            if (String.IsNullOrEmpty(result))
            {
                return dbmanager.GetBaseLanguageShort();
            }
            else
                return result;
        }

        #endregion

    }
}
