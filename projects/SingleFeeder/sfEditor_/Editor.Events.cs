/*
 * Event handlers and helpers behind the document editor control. Switching tabs snapshots the
 * outgoing tab's document and loads the incoming one into the single shared rich text box. Each
 * content change marks the selected tab unsaved. The image check walks a document's images, asks
 * the user through a reused dialog to assign picture sets to unknown ones, rewrites their tags and
 * registers the sets with the current book. The copy handler adds a XAML payload to the clipboard,
 * and the active-editor handler moves command and context-menu subscriptions to whichever header,
 * footer or main editor is active.
 */
using Microsoft.Win32;
using SharedControls;
using sfEditor_.Intellisence;
using sfEditor_.Assist;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Resources;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Xml;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.RichTextBoxUI;
using Telerik.Windows.Documents;
using Telerik.Windows.Documents.Layout;
using Telerik.Windows.Documents.Model;
using Telerik.Windows.Documents.Model.Styles;
using Telerik.Windows.Documents.RichTextBoxCommands;
using Telerik.Windows.Documents.Selection;
using Telerik.Windows.Documents.UI;
using Paragraph = Telerik.Windows.Documents.Model.Paragraph;
using Table = Telerik.Windows.Documents.Model.Table;
using Border = Telerik.Windows.Documents.Model.Border;
using System.Linq;
using SingleFeeder;

namespace sfEditor_
{
    public partial class Editor : UserControl, SingleFeeder.IEditorImageClient
    {
        /// <summary>
        /// Loads the selected tab's stored document into the shared editor and moves the
        /// ruler-wrapped editor into that tab's content. Nothing happens in designer mode.
        /// </summary>
        private void writeDocumentInsideTab(tabManagement tM, RadTabItem currentTab)
        {
            if (isDesignerMode)
                return;

            // The tab's Tag holds its tabObject. BookId and Tree are copied into editor fields, so
            // later image checks register picture sets with this tab's book.
            tabObject tabobject = ((tabObject)currentTab.Tag);
            if (tabobject != null)
            {
                bookId = tabobject.BookId;

                Tree = tabobject.Tree;

            }

            // A tab with no stored document is a new one: the label shows the same text as an
            // unknown save status (-1), and the new-document command empties the shared editor
            // before it is attached.
            if (tabobject.documentSrc == null)
            {
                label_currentKindOfDocument.Content = SingleFeeder.SharedTextResources.Editor_lblCurrentKindOfDocument_Stat1;
                this.richTextBox_editor.Commands.NewDocumentCommand.Execute();
                tM.addContent(currentTab, editor_documentRuler);
            }
            else
            {
                try
                {
                    // The stored document is assigned only while the active editor has a document.
                    // Exceptions are only written to the error stream, so on failure the tab is
                    // left without the editor content.
                    if (richTextBox_editor.ActiveDocumentEditor.Document != null)
                    {
           
                            this.richTextBox_editor.Document = tabobject.documentSrc;
                            tM.addContent(currentTab, editor_documentRuler);
                            // The label is refreshed from the book's save status, read through
                            // XamlValidator.
                            updateLabel_KindOfDocument(tabobject.BookId);
                    }
                }
                catch (Exception ae)
                {
                    Console.Error.Write(ae.Message + " at " + ae.StackTrace);
                }
            }
        }

        /// <summary>
        /// updates the label with the given value;
        /// </summary>
        /// <param name="stateValue">it's the value from the XamlValidator</param>
        private void updateSaveStateLabelText(int stateValue)
        {
            // -1 stands for no known save status. Any other value is mapped to a BookSaveState,
            // and states other than isReadOnly and isInEditMode leave the label text unchanged.
            if (stateValue == -1)
            {
                label_currentKindOfDocument.Content = SingleFeeder.SharedTextResources.Editor_lblCurrentKindOfDocument_Stat1;
            }
            else if (stateValue != -1)
            {
                SingleFeeder.BookSaveState state = XamlValidator.convertValueToEnum(stateValue);
                if (state == BookSaveState.isReadOnly)
                {
                    label_currentKindOfDocument.Content = SingleFeeder.SharedTextResources.Editor_lblCurrentKindOfDocument_Stat2;
                }
                else if (state == BookSaveState.isInEditMode)
                {
                    label_currentKindOfDocument.Content = SingleFeeder.SharedTextResources.Editor_lblCurrentKindOfDocument_Stat3;
                }
            }
        }

        private void updateLabel_KindOfDocument(int bookID)
        {
            int saveStatus = XamlValidator.GetBookSaveStatus(bookID);
            updateSaveStateLabelText(saveStatus);
    
        }


        /// <summary>
        /// The shared editor holds only one document, so on a real switch (one tab removed, one
        /// added) the outgoing tab's content is saved before the incoming one is loaded. Loading
        /// first would overwrite the outgoing tab's edits. When only a tab is added, as on the
        /// first selection, nothing is saved.
        /// </summary>
        private void tab_documents_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            tabManagement tM = new tabManagement((Editor)this);
            if (e.RemovedItems.Count == 1 && e.AddedItems.Count == 1)
            {
                RadTabItem removedItem = e.RemovedItems[0] as RadTabItem;
                RadTabItem addedItem = e.AddedItems[0] as RadTabItem;

                RadTabControl tabControl = sender as RadTabControl;

                tabObject objectTab = null;
                if (removedItem != null)
                {
                    objectTab = ((tabObject)removedItem.Tag);
                    if (objectTab != null)
                    {
                        removedItem.Content = null;
                        // The outgoing tab keeps a deep copy together with the currently selected
                        // language, so later edits in the shared editor do not change its stored
                        // state.
                        objectTab.documentSrc = (this.richTextBox_editor.Document.CreateDeepCopy()) as RadDocument;
                        objectTab.setLang(getSelectedShortLang());
                    }
                }

                if (tabControl != null && addedItem !=null && addedItem.Tag!=null)
                {
                    // currentTab and documentType are set before loading, because they describe
                    // the tab being shown.
                    currentTab = ((tabObject)addedItem.Tag);
                    documentType = currentTab.Type;
                    writeDocumentInsideTab(tM, addedItem);
                }
            }
            else if (e.AddedItems.Count == 1)
            {
                RadTabItem addedItem = e.AddedItems[0] as RadTabItem;
                writeDocumentInsideTab(tM, addedItem);
            }
       }

        /// <summary>
        /// Collects descendants depth-first in pre-order; the starting item itself is not added.
        /// Example: a root with children A (which has A1) and B gives A, A1, B.
        /// </summary>
        private void getAllTreeViewItems(TreeViewItemMultiSelect curItem, ref List<TreeViewItemMultiSelect> allItems)
        {
            foreach (TreeViewItemMultiSelect item in curItem.Items)
            {
                allItems.Add(item);
                getAllTreeViewItems(item, ref allItems);
            }
        }

        /// <summary>
        /// Refresh the treeview for Images
        /// </summary>
        public void RefreshTreeView()
        {
            // Delegates to the main window's tree refresh.
            main().RefreshTreeView();
        }

        /// <summary>
        /// Returns the unsupported DOCX image stored under this CRC. It returns null when the
        /// current tab's special object is not a DOCXContainer or the CRC is unknown.
        /// </summary>
        public SFImageInline GetUnknownDOCXImageByCrc(string crc)
        {
            DOCXContainer dOCXContainer = CurrentTab.SpecialTypeObject as DOCXContainer;
            if (dOCXContainer != null)
            {
                if (dOCXContainer.UnknownUnsupportedImages.ContainsKey(crc))
                {
                    return dOCXContainer.UnknownUnsupportedImages[crc];
                }
            }
            return null;
        }

        /// <summary>
        /// Same lookup as for images, but it uses the container's separate metafile dictionary.
        /// </summary>
        public SFImageInline GetUnknownDOCXMetafileByCrc(string crc)
        {
            DOCXContainer dOCXContainer = CurrentTab.SpecialTypeObject as DOCXContainer;
            if (dOCXContainer != null)
            {
                if (dOCXContainer.UnknownMetafiles.ContainsKey(crc))
                {
                    return dOCXContainer.UnknownMetafiles[crc];
                }
            }
            return null;
        }

        /// <summary>
        /// Check if the Image is already known or not
        /// If the image is a new one the EnterNameForNewImage Form will be shown.
        /// </summary>
        /// <param name="doc">The current Document</param>
        /// <param name="showErrorTooBig">Shows a message to the User, that the image is too big. Important for copy and paste</param>
        public bool checkInsertedImages(RadDocument doc, bool showErrorTooBig)
        {
            HashSet<int> pictureSetIds;
            Dictionary<string, List<string>> crcsOfMergedImages;
            string xaml = null;
            // No XAML is passed, so no XamlValidator is created and the picture set ids and merged
            // CRCs are discarded.
            return checkInsertedImages(doc, showErrorTooBig, out pictureSetIds, out crcsOfMergedImages, ref xaml);
        }

        public bool checkInsertedImages(RadDocument doc, bool showErrorTooBig, out HashSet<int> pictureSetIds, out Dictionary<string, List<string>> crcsOfMergedImages, ref string xaml)
        {
            // Collects the distinct positive picture set ids of every accepted image. They are
            // returned and also added to the book at the end.
            pictureSetIds = new HashSet<int>();
            // Maps a CRC32 to the picture set chosen earlier in this call, so duplicate images
            // prompt only once. Example: two copies with CRC "A1B2" — the first prompts and the
            // user picks set 17, so the second gets 17 without a dialog.
            Dictionary<string, int> test = new Dictionary<string, int>();
            var language = getSelectedShortLang();

            List<ImageInline> listImages = doc.GetAllImages();
            // A validator exists only when the caller passes XAML. It then receives each processed
            // image's tag, and the synchronized XAML is returned through the ref parameter.
            XamlValidator xV = string.IsNullOrEmpty(xaml) ? null : new XamlValidator(xaml);
            foreach (ImageInline image in listImages)
            {
                ImageInline tmpImg = image as ImageInline;
                var src = tmpImg.ImageSource;
                // Such images are neither prompted, counted nor passed to the validator.
                if (string.IsNullOrEmpty(image.RawData) || image.RawData == "Qk06AAAAAAAAADYAAAAoAAAAAQAAAAEAAAABABgAAAAAAAQAAAAAAAAAAAAAAAAAAAAAAAAA////AA==") // An image with no content is either a broken image, or a VGD for an outline font
                    continue;

                SFImageInline img = new SFImageInline(tmpImg.Tag, tmpImg.Extension, language, tmpImg.Width, tmpImg.Height, tmpImg.ImageSource, tmpImg.RawData);

                if (img.PictureSetId <= 0 && test.ContainsKey(img.CRC32)) // Image is known in this run of InsertData, so we can just use the former SelectedPictureSetId for next images too!
                { 
                    img.PictureSetId = test[img.CRC32];
                }

                // A picture set id of zero or less sends the image to the naming dialog.
                if (img.PictureSetId <= 0)
                {
                    // Clipboard image insertion stays blocked while the dialog runs. Every return
                    // path sets it back to true.
                    allowInsertImageFromClipboard = false;

                    ImageInline currentImage = tmpImg as ImageInline;

                    string imgName = img.Name; // For images imported from IDML, we set the name of the image, but then don't show name fields
                    // One dialog serves the whole call: it is created for the first unknown image
                    // and Reset for later ones. The variant depends on whether the image already
                    // carries a name.
                    if (enterImageName == null)
                    {
                        if (!string.IsNullOrEmpty(imgName))
                            enterImageName = new EnterNameForNewImage(img, imgName, "uni", 1, false, false, true, this, true);
                        else
                            enterImageName = new EnterNameForNewImage(img, "uni", null, this, true, true);
                    }
                    else
                    {
                        if (!string.IsNullOrEmpty(imgName))
                            enterImageName.Reset(img, imgName, false);
                        else
                            enterImageName.Reset(img);
                    }

                    enterImageName.ShowErrorTooBig = showErrorTooBig;
                    enterImageName.ShowDialog();

                    // On cancel, and only in the paste case (showErrorTooBig), the image data is
                    // replaced by a fixed short payload. The early return skips registering the
                    // picture sets gathered so far with the book.
                    if (enterImageName.MyDialogResult == EnterImageNameResult.Cancelled)
                    {
                        if (showErrorTooBig)
                        {
                            tmpImg.RawData = "IA==";
                        }
                        allowInsertImageFromClipboard = true;
                        crcsOfMergedImages = null;
                        ReleaseImageDlg();
                        return false; //Do not accept the insertion of image
                    }
                    else if (enterImageName.MyDialogResult == EnterImageNameResult.ActionTooBig)
                    {
                        allowInsertImageFromClipboard = true;
                        crcsOfMergedImages = null;
                        ReleaseImageDlg();
                        return false; //Do not accept the insertion of image
                    }
                    else if (enterImageName.MyDialogResult == EnterImageNameResult.Ok)
                    {
                        // Only an Ok with a positive id records the CRC and rewrites the tag. An
                        // Ok without an id keeps the old tag but still reaches the validator
                        // update below.
                        if (img.PictureSetId > 0)
                        {
                            test[img.CRC32] = img.PictureSetId;
                            // The new tag stores the name, the set id, whether the image sits in a
                            // floating block, the comment ids and the number in the document.
                            tmpImg.Tag = new SFImageInlineTag(img.Name, img.PictureSetId, tmpImg.Parent is FloatingImageBlock, false, null, false, null, null, null, null, null, 0, 0, img.CommentIds, img.NumberInDocument).ToString();
                            // Special case for intern images which can't be in a different language than that one for external images: Use language 'uni' for foreign images anyway!
                            if (enterImageName.LanguageShort != language && enterImageName.LanguageShort != "uni")
                                ReplaceImageWithNotFound(tmpImg);
                        }
                    }
                    else
                    {
                        // Any other dialog result skips the image: it is not counted, the
                        // validator is not updated and the image is not wiped.
                        continue; //No known transaction
                    }
                }
                else
                {
                    // An already linked image only gets its tag rewritten in canonical form.
                    tmpImg.Tag = img.Tag.ToString();
                }
                if (img.PictureSetId > 0 && !pictureSetIds.Contains(img.PictureSetId)) 
                    pictureSetIds.Add(img.PictureSetId);
                if (xV != null)
                    xV.UpdateImageAfterSaving(img.Tag);
                // Whipe runs after the tag has been handed to the validator.
                img.Whipe();
            }
            // On success callers always receive a non-null dictionary: the dialog's merged CRCs,
            // or an empty one if no dialog was needed.
            if (enterImageName != null)
            {
                crcsOfMergedImages = enterImageName.CrcsOfMergedImages;
                ReleaseImageDlg();
            }
            else
            {
                crcsOfMergedImages = new Dictionary<string, List<string>>();
            }
            allowInsertImageFromClipboard = true;
            enterImageName = null;

            // bookId is the one taken from the last tab loaded in writeDocumentInsideTab.
            if (bookId > 0) // Will be the case for HTML we got via Internet and which contains images from URLs or whatever
                imageManager.AddPictureSetsToBook(bookId, pictureSetIds);

            if (xV != null)
            {
                // SyncXaml must run before XAML is read, so the returned text contains the updated
                // image tags.
                xV.SyncXaml();
                xaml = xV.XAML;
            }
            return true;
        }

        private void ReleaseImageDlg()
        {
            // Closes the dialog and clears the field, so the next image check creates a new one.
            if (enterImageName != null)
            {
                enterImageName.ReleaseAndClose();
                enterImageName = null;
            }
        }

        /// <summary>
        /// Set table borders of the newly inserted/deleted multicolumn text table cell.
        /// </summary>
        private void SetMultiColumnTextTableBorders(EditMode eEditMode)
        {
            // The bottom border style records the column-layout state. DELETED sets a solid red
            // border and clears the status. INSERTED sets a dashed red border and shows the layout
            // message. Each case acts only when the state actually changes, so repeated calls
            // leave the status alone.
            if (eEditMode == EditMode.NONE)
                return;

            TableCell actualMultiColumnTextTableCell = ActualMultiColumnTextTableCell();
            if (actualMultiColumnTextTableCell == null)
                return;

            // Whether the cell overlaps is treated as paragraph edit mode.
            bool inParagraphEditMode = isTableCellOverlapping(actualMultiColumnTextTableCell);

            Table table = actualMultiColumnTextTableCell.GetParentOfType<Table>();
            if (table != null)
            {
                Border b;
                switch (eEditMode)
                {
                    case EditMode.DELETED:
                        if (table.Borders.Bottom.Style != BorderStyle.Single && !inParagraphEditMode)
                        {
                            b = new Border(BorderStyle.Single, Colors.Red);
                            table.Borders = table.Borders.SetBottom(b);
                            main().setStatusLabelAndStatusProgress("");
                        }
                        break;
                    case EditMode.INSERTED:
                        if (table.Borders.Bottom.Style == BorderStyle.Single && inParagraphEditMode)
                        {
                            b = new Border(BorderStyle.Dashed, Colors.Red);
                            table.Borders = table.Borders.SetBottom(b);
                            main().setStatusLabelAndStatusProgress(SharedTextResources.Editor_msgCalculatingColumnLayout);
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Runs after a command on the active editor. Paste is ignored. After Copy, when RTF is on
        /// the clipboard, the clipboard is rebuilt with every text format present plus a
        /// "SelectedParagraphs" XAML entry. After inserting a table of contents or updating a
        /// field, TOC paragraphs are marked.
        /// </summary>
        private void richTextBox_editor_CommandExecuted(object sender, Telerik.Windows.Documents.RichTextBoxCommands.CommandExecutedEventArgs e)
        {
            if (e.Command is PasteCommand)
            {
                return;
            }

            if (e.Command is CopyCommand)
            {
                if (Clipboard.ContainsText(TextDataFormat.Rtf))
                {
                    DataObject dObj = new DataObject();
                    dObj.SetText(Clipboard.GetText(TextDataFormat.Rtf), TextDataFormat.Rtf);


                    foreach (TextDataFormat td in Enum.GetValues(typeof(TextDataFormat)))
                    {
                        if (Clipboard.ContainsText(td))
                        {
                            dObj.SetText(Clipboard.GetText(td), td);
                        }
                    }

                    DocumentSelection docSel = e.Command.AssociatedRichTextBox.Document.Selection;
                    IEnumerable<Paragraph> sel = docSel.GetSelectedParagraphs();
                    // Maps each non-empty span tag to the first span carrying it within the
                    // selected paragraphs. Whole paragraphs are scanned, even partly selected
                    // ones.
                    Dictionary<string, Span> spans = new Dictionary<string, Span>();
                    foreach (Paragraph p in sel)
                    {
                        foreach (Inline il in p.Inlines)
                        {
                            Span sp = il as Span;
                            if (sp != null)
                            {
                                if (sp.Tag != null && sp.Tag != string.Empty)
                                {
                                    if (! spans.ContainsKey(sp.Tag))
                                        spans.Add(sp.Tag, sp);
                                }
                            }
                        }
                    }

                    // The fragment holds only the selected text, so a span cut by the selection
                    // has shorter text. Example: original "Hello world" with tag "X", selection
                    // "world" — the texts differ, so the copy's tag is emptied. Only spans copied
                    // whole keep their tag.
                    DocumentFragment df = new DocumentFragment(docSel);
                    RadDocument radDoc = df.ToDocument();
                    var conti = radDoc.Children;

                    Span[] childSpans = radDoc.EnumerateChildrenOfType<Span>().ToArray();
                    for (int i = 0; i < childSpans.Length; i++)
                    {
                        if (childSpans[i].Tag != null && childSpans[i].Tag != string.Empty)
                        {
                            if (spans.ContainsKey(childSpans[i].Tag))
                            {
                                if (childSpans[i].Text != spans[childSpans[i].Tag].Text)
                                {
                                    childSpans[i].Tag = string.Empty;
                                }
                            }
                        }
                    }
                    // The custom clipboard format is identified only by the string
                    // "SelectedParagraphs"; readers must use the same name.
                    dObj.SetData("SelectedParagraphs", this.getXaml(radDoc));
                    Clipboard.SetDataObject(dObj);
                }
            }
            else if (e.Command is ShowInsertTableOfContentsDialogCommand || e.Command is UpdateFieldCommand)
            {
                // Marks the TOC paragraphs again after the document has changed.
                SFRangeHelper rangeHelper = new SFRangeHelper(richTextBox_editor.Document);
                rangeHelper.MarkTocParagraphs();
            }
        }

        /// <summary>
        /// Subscriptions are removed from the previous editor before they are added to the new one,
        /// so re-activating the same editor leaves a single subscription. For other editor types
        /// nothing is attached, and lastActiveEditor keeps pointing to the now unsubscribed editor.
        /// </summary>
        private void richTextBox_editor_ActiveDocumentEditorChanged(object sender, Telerik.Windows.Documents.UI.ActiveDocumentEditorChangedEventArgs e)
        {
            if (lastActiveEditor != null)
            {
                lastlastActiveEditor = lastActiveEditor;
                lastActiveEditor.CommandExecuting -= this.richTextBox_editor_CommandExecuting;
                lastActiveEditor.CommandExecuted -= this.richTextBox_editor_CommandExecuted;
                ((Telerik.Windows.Controls.RichTextBoxUI.ContextMenu)lastActiveEditor.ContextMenu).Showing -= this.contextMenu_Showing;
            }
            if (e.DocumentEditorType == Telerik.Windows.Documents.UI.DocumentEditorType.Header ||
                e.DocumentEditorType == Telerik.Windows.Documents.UI.DocumentEditorType.Footer ||
                e.DocumentEditorType == Telerik.Windows.Documents.UI.DocumentEditorType.MainDocument)
            {
                lastActiveEditor = (RadRichTextBox)richTextBox_editor.ActiveDocumentEditor;
                lastActiveEditor.CommandExecuting += this.richTextBox_editor_CommandExecuting;
                lastActiveEditor.CommandExecuted += this.richTextBox_editor_CommandExecuted;
                ((Telerik.Windows.Controls.RichTextBoxUI.ContextMenu)lastActiveEditor.ContextMenu).Showing += this.contextMenu_Showing;
            }
        }


        /// <summary>
        /// Searches depth-first below currentElement for an ImageInline with an empty tag and
        /// writes a variable tag. Example: 5, 2, "red" gives "Variable#0x01#5#2#0x02#red". The stop
        /// flag is a field: once set, nested calls return at once, so callers must clear it before
        /// a new search.
        /// </summary>
        private void setTagForNewVarImage(DocumentElement currentElement, int varId, int valId, string valString)
        {
            if (stopRecursiveTagForNewVarMethod)
                return;

            foreach (DocumentElement d in currentElement.Children)
            {
                if (d is ImageInline)
                {
                    if (d.Tag == ""|| d.Tag==null)
                    {
                        d.Tag = "Variable#0x01#" + varId + "#" + valId + "#0x02#" + valString;
                        stopRecursiveTagForNewVarMethod = true;
                        return;
                    }
                }
                else
                {
                    if (d.Children.Count > 0)
                        setTagForNewVarImage(d, varId, valId, valString);
                }
            }
        }


        private void button1_Click(object sender, RoutedEventArgs e)
        {
        }

        private void UserControl_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            // A mouse-up anywhere in the control closes an open intellisense popup, unless the
            // press started inside the popup.
            if (intellisenceHolder != null&& !wasIntellisenceClicked)
            {
                if (this.intellisence.IsOpen)
                    intellisenceHolder.hidePopup();
            }
        }

        private void intellisence_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Set on press inside the popup and cleared on release there, so the control-wide
            // handler leaves the popup open.
            wasIntellisenceClicked = true;
        }

        private void intellisence_MouseUp(object sender, MouseButtonEventArgs e)
        {
            wasIntellisenceClicked = false;
        }

        /// <summary>
        /// Makes the selected tab current, stores a deep copy of the active editor's document in it
        /// and marks its header unsaved through tabManagement.
        /// </summary>
        private void richTextBox_editor_DocumentContentChanged(object sender, EventArgs e)
        {
            tabManagement tM;
            tabObject currentTabObject;
            bool wasOpen=false; ;


            tM = new tabManagement(this);
            RadTabItem selectedTabItem = tab_documents.SelectedItem as RadTabItem;
            currentTabObject = selectedTabItem != null ? ((tabObject)selectedTabItem.Tag) : null;
            currentTab = currentTabObject;

            if (tab_documents.SelectedItem != null)
            {
                if (currentTabObject != null)
                {
                    // The status is cleared just before it is tested, so the snapshot branch runs
                    // on content changes.
                    currentTabObject.setSaveStatus(false);

                    // To get is faster to detect if something is edited in a tagged document.
                    if (!currentTabObject.getSaveStatus())
                    {
                        currentTabObject.documentSrc = (this.richTextBox_editor.ActiveDocumentEditor.Document.CreateDeepCopy()) as RadDocument;
                        tM.tounSaved(tab_documents.SelectedItem as RadTabItem);
                    }

                   
                }
            }
        }

        public void customStyleDefitionAction(object object_)
        {
        }

        public void showInsertSymbolDialogAction_(char c, FontFamily ff)
        {
        }

        public void showInsertSymbolDialogAction(System.Action<char, FontFamily> actionFrom, FontFamily ff, RadRichTextBox editor)
        {
            actionFrom = showInsertSymbolDialogAction_;
        }

        public Telerik.Windows.Documents.Model.Paragraph updateParagraph(Telerik.Windows.Documents.Model.Paragraph updated)
        {
            // Assigns the styles field to the given paragraph and returns the same instance.
            updated.Style = styles;
            return updated;
        }

        public Telerik.Windows.Documents.Model.Span updateSpan(Telerik.Windows.Documents.Model.Span updated)
        {
            return updated;
        }

        private void button2_Click(object sender, RoutedEventArgs e)
        {
        }


        /// <summary>
        /// If a non-empty default header exists, the first ImageInline anywhere in its body is
        /// found, but the result is not used further.
        /// </summary>
        private void checkChangesOfHeader(Telerik.Windows.Documents.Model.HeadersFootersBase<Telerik.Windows.Documents.Model.Header> type)
        {
            if (type != null)
            {
                if (!type.Default.IsEmpty)
                {
                    Telerik.Windows.Documents.Model.DocumentElement element;
                    Telerik.Windows.Documents.Model.RadDocument doc = type.Default.Body as Telerik.Windows.Documents.Model.RadDocument;
                    element = findElement(doc.Children, new Telerik.Windows.Documents.Model.ImageInline());


                    if (element != null && !(element.Parent is Telerik.Windows.Documents.Model.FloatingImageBlock))
                    {
                        var image = element as Telerik.Windows.Documents.Model.ImageInline;
                    }
                }
                else
                {
                    return;
                   
                }
            }
            else
            {
                if (!type.Even.IsEmpty)
                {
                        checkInsertedImages((type.Even.Body as RadDocument), false);
                }
                else if (!type.First.IsEmpty)
                {
                        checkInsertedImages((type.First.Body as RadDocument), false);
                }
            }
        }

        private void checkChangesOfFooter(Telerik.Windows.Documents.Model.HeadersFootersBase<Telerik.Windows.Documents.Model.Footer> type)
        {
            if (type != null)
            {
                if (!type.Default.IsEmpty)
                {
                    Telerik.Windows.Documents.Model.DocumentElement element;
                    Telerik.Windows.Documents.Model.RadDocument doc = type.Default.Body as Telerik.Windows.Documents.Model.RadDocument;
                    element = findElement(doc.Children, new Telerik.Windows.Documents.Model.ImageInline());


                    if (element != null && !(element.Parent is Telerik.Windows.Documents.Model.FloatingImageBlock))
                    {
                        var image = element as Telerik.Windows.Documents.Model.ImageInline;
                    }
                }
                else
                {
                    return;

                }
            }
            else
            {
                if (!type.Even.IsEmpty)
                {
                        checkInsertedImages((type.Even.Body as RadDocument), false);
                }
                else if (!type.First.IsEmpty)
                {
                        checkInsertedImages((type.First.Body as RadDocument), false);
                }
            }
        }



        private void Footers_Changed(object sender, EventArgs e)
        {
            // The cast yields null when the sender is not a Footers instance.
            Telerik.Windows.Documents.Model.Footers footer = sender as Telerik.Windows.Documents.Model.Footers;
            checkChangesOfFooter(footer);
        }

        private void Headers_Changed(object sender, EventArgs e)
        {
            Telerik.Windows.Documents.Model.Headers footer = sender as Telerik.Windows.Documents.Model.Headers;
            checkChangesOfHeader(footer);
        }

        /// <summary>
        /// Returns the first element, in depth-first pre-order, whose runtime type is exactly that
        /// of search; subclasses do not match. The search instance only supplies the type, so new
        /// ImageInline() finds the first ImageInline.
        /// </summary>
        private Telerik.Windows.Documents.Model.DocumentElement findElement(Telerik.Windows.Documents.Model.DocumentElementCollection collection, Telerik.Windows.Documents.Model.DocumentElement search)
        {
            if (collection.Count > 0)
            {
                foreach (Telerik.Windows.Documents.Model.DocumentElement d in collection)
                {
                    if (d.GetType().Equals(search.GetType())) return d;
                    if (d.Children.Count > 0)
                    {
                        var r = findElement(d.Children, search);
                        if (r != null) return r;
                    }
                }
            }
            return null;
        }


        /// <summary>
        /// Same depth-first search, but it matches XmlNode.Name, which includes any prefix.
        /// </summary>
        private XmlNode FindNode(XmlNodeList list, String nodeName)
        {
            if (list.Count > 0)
            {
                foreach (XmlNode x in list)
                {
                    if (x.Name.Equals(nodeName)) return x;
                    if (x.HasChildNodes)
                    {
                        var n = FindNode(x.ChildNodes, nodeName);
                        if (n != null) return n;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Parses the XAML (LoadXml throws on malformed input) and reads the root's child named
        /// "t:RadDocument.Styles", so the prefix must be "t". The Name of each style with
        /// attributes is collected in document order, leaving out empty names and the three
        /// built-in ones.
        /// </summary>
        public List<string> getStyleNames(string xaml)
        {
            List<string> list = new List<string>();
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(xaml);
            var node = doc.DocumentElement["t:RadDocument.Styles"];
            foreach (XmlNode n in node.ChildNodes)
            {
                if (n.Attributes.Count > 0)
                {
                    var attr = n.Attributes["Name"];
                    if (attr.Value != "" && attr.Value != "defaultDocumentStyle" && attr.Value != "TableNormal" && attr.Value != "Normal")
                    {
                        list.Add(attr.Value);
                    }
                }
            }
            return list;
        }

        public Paragraph getCurrentParagraph()
        {
            // The caret position of the active editor is used, which may be a header or footer
            // editor.
            Telerik.Windows.Documents.DocumentPosition dPosition = this.richTextBox_editor.ActiveDocumentEditor.Document.CaretPosition;
            Inline startInline = dPosition.GetCurrentInline();
            if (startInline == null)
            {
                return null;
            }
            // Returns null when there is no inline at the caret or its parent is not a Paragraph.
            return startInline.Parent as Telerik.Windows.Documents.Model.Paragraph;
        }

        public Section getCurrentSection()
        {
            Telerik.Windows.Documents.DocumentPosition dPosition = this.richTextBox_editor.ActiveDocumentEditor.Document.CaretPosition;
            Inline currentInline = dPosition.GetCurrentInline();
            if (currentInline == null || currentInline.Parent == null)
            {
                return null;
            }
            // Inline → paragraph → section. A paragraph inside a table cell has a cell as parent,
            // so this then returns null.
            return (currentInline.Parent.Parent as Section);
        }

        private void richTextBox_editor_LostFocus(object sender, RoutedEventArgs e)
        {
            MessageBox.Show("");
        }

        private void contextMenu_Showing(object sender, Telerik.Windows.Controls.RichTextBoxUI.Menus.ContextMenuEventArgs e)
        {
            Telerik.Windows.Controls.RichTextBoxUI.ContextMenu contextMenu = sender as Telerik.Windows.Controls.RichTextBoxUI.ContextMenu;
            if (contextMenu != null)
            {
               // For the rich text box tagged as the change-sentences one, the custom items are
               // hidden from the menu.
               if (contextMenu.ContentBuilder.RadRichTextBox.Tag as string  == SingleFeeder.changeSentences_UC.RichTextBoxTag)
               {
                    var menu = contextMenu.ContentBuilder as customMenuBuilder;
                    if (menu != null)
                    {
                        menu.HideCustomMenuItems();
                    }
               }
            }
            // The image is taken from the inline just before the caret of the main editor's active
            // document, not from the box that raised the menu.
            DocumentElement element = richTextBox_editor.ActiveDocumentEditor.Document.CaretPosition.GetPreviousInline();
            if (element is Telerik.Windows.Documents.Model.ImageInline)
            {
                // Variable tags are told apart case-insensitively. Any other tag is parsed as an
                // image tag, and a positive set id passes its name and id to the menu builder.
                if (element.Tag != null && !element.Tag.ToLower().Contains("variable#0x01#"))
                {
                    var tag = new SingleFeeder.SFImageInlineTag(element.Tag);
                    if (tag.PictureSetId > 0)
                    {
                        menuBuild.setImageNameAndId(tag.ImageName, tag.PictureSetId);
                    }
                }
            }
        }


    }
}
