/*
 * Handles the editor control's UI events. These toggle a side panel, step through pages of a
 * RadRichTextBox by scrolling, and keep a page label in step with scrolling. They also rename a
 * tab after a save, run the ribbon Insert commands and switch the displayed language. Page
 * navigation and the page label both treat the child boxes under the document's first layout box
 * as its pages. Most ribbon handlers mark the status bar busy through main(), run one editor
 * command, then reset it, or reset it with the log target and log the exception. The language
 * switch relies on the tabObject kept in each RadTabItem's Tag and on the flags
 * languageChangeCanceled and dbChange.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.IO.Packaging;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using System.Xml.Serialization;
using HtmlAgilityPack;
using Microsoft.Win32;
using sfEditor_.Assist;
using SharedControls;
using SingleFeeder;
using Telerik.Windows.Controls;
using Telerik.Windows.Documents.Layout;
using Telerik.Windows.Documents.Model;
using Telerik.Windows.Documents.RichTextBoxCommands;
using Telerik.Windows.Documents.Spreadsheet.Model;
using Encoding = System.Text.Encoding;
using Paragraph = Telerik.Windows.Documents.Model.Paragraph;
using Table = Telerik.Windows.Documents.Model.Table;
using Point = System.Windows.Point;
using System.Net.WebSockets;
using System.Net.Security;
using System.Windows.Markup;
using System.Linq;
using Telerik.Windows.Documents;
using System.Windows.Controls.Primitives;
using System.Net.NetworkInformation;

namespace sfEditor_
{
    /// <summary>
    /// Interaction logic for Editor.xaml
    /// </summary>
    public partial class Editor : UserControl, SingleFeeder.IEditorImageClient
    {
        #region hübsch einrichten

        /// <summary>
        /// Toggles the left column of the tools grid between 300 (expanded) and 50 (collapsed).
        /// Only a width of exactly 300 counts as expanded, so any other width, including one not
        /// set by this handler, leads to expanding. Each expansion builds a new TocHelper and
        /// refills its tree view, so the tree is rebuilt on every opening and left alone on
        /// collapse.
        /// </summary>
        private void bookmark_image_MouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (grid_tools_layout.ColumnDefinitions[0].Width.Value == 300)
            {
                grid_tools_layout.ColumnDefinitions[0].Width = new GridLength(50);
            }
            else
            {
                grid_tools_layout.ColumnDefinitions[0].Width = new GridLength(300);
                TocHelper tocHelper = new TocHelper(this);
                tocHelper.setTreeview();
            }
        }

        #endregion

        #region Ribbon Tab: Document - Tab: Page Navigation

        private void richTextBox_editor_SelectionChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// movePage checks its flags in the order next, previous, first, so passing only previous =
        /// true here selects the previous-page branch.
        /// </summary>
        private void btn_pageNavigationBack_Click(object sender, RoutedEventArgs e)
        {
            movePage(false, false, false, true);
        }

        private void btn_pageNavigationForward_Click(object sender, RoutedEventArgs e)
        {
            // Only next is true, which selects the first branch of movePage.
            movePage(false, false, true, false);
        }

        private void btn_pageNavigationFirst_Click(object sender, RoutedEventArgs e)
        {
            // Only first is true; movePage reaches this branch after finding next and previous
            // false.
            movePage(true, false, false, false);
        }

        private void btn_pageNavigationLast_Click(object sender, RoutedEventArgs e)
        {
            // movePage reaches its last-page branch by falling through the other three checks, so
            // it never reads the last argument itself.
            movePage(false, true, false, false);
        }

        /// <summary>
        /// Moves the view to another page by scrolling the editor, using the child layout boxes of
        /// the document's first layout box as the pages. The code compares ChildIndex + 1 with
        /// CurrentVisiblePage, treating ChildIndex as 0-based and the visible page as 1-based.
        /// Because one scroll to a page's top may not change the visible page, most branches step
        /// the offset by one unit until it does. Scrolling is done with the page-label handler
        /// detached, and the label is refreshed once at the end.
        /// </summary>
        private void movePage(bool first, bool last, bool next, bool previous)
        {
            int currentPage = richTextBox_editor.CurrentVisiblePage;
            DocumentPosition caretPosition = richTextBox_editor.Document.CaretPosition;
            LayoutBox firstPage = richTextBox_editor.Document.FirstLayoutBox;

            // Detached so the stepwise scrolling below does not call updatePageNum for every
            // offset; it is attached again as the last step of this method.
            richTextBox_editor.VerticalScrollBar.ValueChanged -= VerticalScrollBar_ValueChanged;
            
            if (next)
            {
                foreach (LayoutBox layoutBox in firstPage.ChildLayoutBoxes)
                {
                    // Picks the first page whose 1-based number is greater than the current page.
                    // Example: on page 2 of 5, ChildIndex 0 and 1 give 1 and 2 and are skipped, so
                    // ChildIndex 2 (page 3) is chosen. On the last page no box matches and the
                    // view does not move.
                    if (layoutBox.ChildIndex + 1 > currentPage)
                    {
                        // The page box's location supplies the vertical offset where stepping
                        // starts.
                        Telerik.Windows.Documents.Model.PointF p = layoutBox.GetPositionHandler().Location;
                        double y = p.Y;
                        // Scrolling to the page's top offset alone may not change
                        // CurrentVisiblePage, so the offset moves down one unit at a time until
                        // the visible page changes, or until it passes the scroll maximum.
                        while (currentPage == richTextBox_editor.CurrentVisiblePage && y <= richTextBox_editor.VerticalScrollBar.Maximum) 
                        {
                            richTextBox_editor.ScrollToVerticalOffset(y);
                            y = y + 1;
                        }
                        // Only the first matching page is scrolled to.
                        break;
                    }
                }
            }
            else if (previous)
            {
                foreach (LayoutBox layoutBox in firstPage.ChildLayoutBoxes)
                {
                    // Matches the page whose 1-based number is exactly one less than the current
                    // page. Example: on page 3, ChildIndex 1 gives 3 - 2 = 1 and is chosen. On
                    // page 1 no box matches and the view does not move.
                    if ((currentPage - (layoutBox.ChildIndex + 1)) == 1)
                    {
                        Telerik.Windows.Documents.Model.PointF p = layoutBox.GetPositionHandler().Location;
                        double y = p.Y;
                        // Steps the offset one unit at a time from that page's top until the page
                        // before the starting page is the visible one.
                        while (richTextBox_editor.CurrentVisiblePage != currentPage-1) 
                        {
                            richTextBox_editor.ScrollToVerticalOffset(y);
                            y = y + 1;
                        }
                        break;
                    }
                }
            }
            else if (first)
            {
                // The first page needs no stepping: the view jumps straight to the Y layout offset
                // of the document's first layout box.
                richTextBox_editor.ScrollToVerticalOffset(((LayoutElement)((DocumentElement)richTextBox_editor.Document).FirstLayoutBox).LayoutOffset.Y);
            }
            else
            {
                // ChildLayoutBoxes.Last is the box of the final page; its location is where
                // stepping starts.
                LayoutBox l = (LayoutBox)((DocumentElement)richTextBox_editor.Document).FirstLayoutBox.ChildLayoutBoxes.Last;
                double y = l.GetPositionHandler().Location.Y;
                // The offset is stepped until the visible page equals the page count, which is the
                // 1-based number of the last page, or until it passes the scroll maximum.
                while (firstPage.ChildLayoutBoxes.Count !=richTextBox_editor.CurrentVisiblePage && y <= richTextBox_editor.VerticalScrollBar.Maximum)
                {
                    richTextBox_editor.ScrollToVerticalOffset(y);
                    y = y + 1;
                }
            }
            // The layout is updated before updatePageNum reads CurrentVisiblePage and the page
            // count for the label.
            richTextBox_editor.UpdateEditorLayout();
            
            updatePageNum();
            richTextBox_editor.VerticalScrollBar.ValueChanged += VerticalScrollBar_ValueChanged;
        }

        #endregion

        #region Page Navigation Label

        /// <summary>
        /// Runs when the editor gets a document. A null document is skipped. Otherwise the sections
        /// are refreshed from the new document and IsReadOnlyDocumentUpdate is called.
        /// </summary>
        private void richTextBox_editor_DocumentChanged(object sender, EventArgs e)
        {
            if ((sender as RadRichTextBox).Document != null)
            {
                updateSections((sender as RadRichTextBox).Document);
                IsReadOnlyDocumentUpdate();
            }
        }

        /// <summary>
        /// Climbs the Parent chain from the element's first layout box and stops at the first
        /// SectionLayoutBox. It returns that box's ChildIndex as is, without the + 1 that movePage
        /// adds when comparing with CurrentVisiblePage.
        /// </summary>
        public int GetPageNumberForDocumentElement(DocumentElement element)
        {
            //find the parent SectionLayoutBox for the element
            LayoutBox parent = element.FirstLayoutBox;
            while (!(parent is SectionLayoutBox))
            {
                parent = parent.Parent;
            }

            return parent.ChildIndex;
        }

        #endregion

        /// <summary>
        /// Sets the language label and the page label once the editor has loaded. Any exception is
        /// logged together with its method, and the user is told that error details are in the log,
        /// so the Loaded event does not fail.
        /// </summary>
        private void richTextBox_editor_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // The label text is the shared prefix followed by the long name of the selected
                // language.
                label_currentLanguage.Content = SingleFeeder.SharedTextResources.Editor_lblCurrentLanguage + GetSelectedLanguage().LanguageLong;

                updatePageNum();
            }
            catch (Exception ex)
            {
                SingleFeeder.SimpleHelper.LogExceptionAndMethod(ex);
                SingleFeeder.FGMessageBox.ShowErrorDetailsInLog();
            }
        }

        /// <summary>
        /// Keeps the page label in step with scrolling; movePage detaches this handler while it
        /// scrolls.
        /// </summary>
        private void VerticalScrollBar_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            updatePageNum();
        }

        public RadTabControl getTabControl()
        {
            return tab_documents;
        }

        /// <summary>
        /// Writes the current visible page and the page count into the navigation label. The count
        /// is the number of child boxes under the document's first layout box. If that box is null
        /// or has no children, -1 is passed as the count.
        /// </summary>
        private void updatePageNum()
        {
            int currentPage = richTextBox_editor.CurrentVisiblePage;

            int pageCount = -1;
            LayoutBox firstPage = richTextBox_editor.Document.FirstLayoutBox;
            if (firstPage != null && firstPage.ChildLayoutBoxes.Count > 0)
            {
                pageCount = firstPage.ChildLayoutBoxes.Count;
            }

            // The current page is the first format argument and the count the second.
            lblPageNavigation.Content = String.Format(SingleFeeder.SharedTextResources.Editor_lblPageNavigation_Format, currentPage, pageCount);
        }

        /// <summary>
        /// While the left button is held, moves the popup's placement rectangle to the mouse
        /// position relative to this control. Rect(Point, Point) spans between two corners, so the
        /// second point (200, 200) is a fixed corner, not a size. Example: with the mouse at (50,
        /// 80) the rectangle runs from (50, 80) to (200, 200).
        /// </summary>
        private void intellisenceDragGrid_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                intellisence.PlacementRectangle = new Rect(new Point(e.GetPosition(this).X, e.GetPosition(this).Y), new Point(200, 200));
            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
        }
        /// <summary>
        /// Reports the popup's current horizontal and vertical offsets to intellisenceHolder.
        /// Convert.ToInt32 rounds each double to the nearest integer, with halves going to the even
        /// one, e.g. 12.5 becomes 12.
        /// </summary>
        private void thumb_MouseMove(object sender, MouseEventArgs e)
        {
            this.intellisenceHolder.wasMoved(Convert.ToInt32(this.intellisence.HorizontalOffset),Convert.ToInt32(this.intellisence.VerticalOffset));
        }
        private void pdfViewer_DocumentChanged(object sender, EventArgs e)
        {
            //adjust zoom level so that all pages are shown completely after opening a pdf in the viewer
            pdfViewer.ScaleFactor = 0.2;
        }
        /// <summary>
        /// Each opening creates a new DispatcherTimer, stores it in the dispatcherTimer field and
        /// starts it with a three-second interval. The tick handler stops it, so each timer ticks
        /// once.
        /// </summary>
        private void popup_pdfViewer_Opened(object sender, EventArgs e)
        {
            dispatcherTimer = new DispatcherTimer();
            dispatcherTimer.Tick += new EventHandler(dispatcherTimer_Tick);
            dispatcherTimer.Interval = new TimeSpan(0, 0, 3);
            dispatcherTimer.Start();
        }
        private void dispatcherTimer_Tick(object sender, EventArgs e)
        {
            dispatcherTimer.Stop();
        }

        public void callAttachInsert(string name, int id)
        {
        }

        /// <summary>
        /// Changes the list entry after a file was saved under a new name
        /// </summary>
        /// <param name="id"></param>
        /// <param name="name"></param>
        /// <param name="old_name"></param>
        public Assist.tabObject changeNameFromSaveUnder(int id, string name, string old_name, SingleFeeder.DocumentTree tree)
        {
            // The target is emptyTabItem when that field is set, otherwise the selected tab. The
            // field is cleared at the end, so a later call falls back to the selected tab unless
            // the field is set again.
            Assist.tabObject tab = null;
            RadTabItem radTabItem = null;
            if (emptyTabItem != null)
            {
                tab = (Assist.tabObject)emptyTabItem.Tag;
                radTabItem = emptyTabItem;
            }
            else
            {
                tab = (Assist.tabObject)((tab_documents.SelectedItem as RadTabItem).Tag);
                radTabItem = tab_documents.SelectedItem as RadTabItem;
            }
            // Records on the tab's tabObject that it is saved, along with the new tree, name and
            // book id and the short code of the currently selected language.
            if (tab != null)
            {
                tab.setSaveStatus(true);
                tab.Tree = tree;
                tab.setDocumentName(name);
                tab.BookId = id;
                tab.setLang(getSelectedShortLang());
            }
            // updateTab sets the name on the tabObject again, shows it in the tab header and marks
            // the tab as saved; it does nothing when the item or its Tag is null.
            updateTab(radTabItem, name);
            emptyTabItem = null;
            return tab;
        }

        /// <summary>
        /// Renames the tab's tabObject, writes the name into the header StackPanel through a new
        /// tabManagement and marks the tab as saved. A null tab or a tab without a Tag is left
        /// unchanged.
        /// </summary>
        private void updateTab(RadTabItem tab, string docName)
        {
            if (tab != null && tab.Tag != null)
            {
                Assist.tabObject tabObject = tab.Tag as Assist.tabObject;
                Assist.tabManagement tabManagement = new Assist.tabManagement(this);

                tabObject.setDocumentName(docName);
                tabManagement.setDocnameFromStackPanel(tab.Header as StackPanel, docName);
                tabManagement.toSaved(tab);   
            }
        }

        #region Ribbon Tab: Error Handling Test

        /// <summary>
        /// Reads the whole file chosen in the dialog into memory, decodes the bytes as UTF-8 text
        /// and computes a CRC32 string of that text with helperFunc.
        /// </summary>
        private void btn_throw_exception_to_test_error_handling_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog ofd = new OpenFileDialog();
            ofd.ShowDialog();
            var fileStream = new FileStream(ofd.FileName, FileMode.Open);
            var memoryStream = new MemoryStream();
            fileStream.CopyTo(memoryStream);
            string inhalt = Encoding.UTF8.GetString(memoryStream.ToArray());
            string crc32 = helperFunc.CRC32OfString(inhalt);
        }

        #endregion

        #region Ribbon Tab: Feedback Hints

        /// <summary>
        /// Forwards the toggle button's event, with its original sender and arguments, to the main
        /// window's handler for turning tips on.
        /// </summary>
        private void btn_tips_Checked(object sender, RoutedEventArgs e)
        {
            this.main().btnEnableDisableTips_Checked(sender, e);
        }

        /// <summary>
        /// Forwards the event to the main window's handler for turning tips off.
        /// </summary>
        private void btn_tips_Unchecked(object sender, RoutedEventArgs e)
        {
            this.main().btnEnableDisableTips_Unchecked(sender, e);
        }
        /// <summary>
        /// If the button was checked, setting IsChecked to false raises Unchecked, which then
        /// reaches the main window through the handler above.
        /// </summary>
        public void uncheck_btn_tips()
        {
            btn_tips.IsChecked = false;
        }

        #endregion
        #region RadRibbonTabInsert
        #region tab_Pages radGroup Insert

        /// <summary>
        /// If the caret is inside a multi-column text table, the page break goes after that table.
        /// The caret moves past the table's end, the break is inserted, and the caret moves on to
        /// look for a table there. If there is none, or its column count differs, a new table from
        /// MultiColumnText.AddNewTable is inserted right after the break. CutPasteTableContent then
        /// gets the original table, the caret from before the command and the current caret. All of
        /// this is one undo group. Outside such a table, only a page break is inserted.
        /// </summary>
        private void btn_Insert_PageBreak_Click(object sender, RoutedEventArgs e)
        {
            string shortName = "tab_insert/group_pages/insert_page_break";
            main().setStatusLabelAndStatusProgress(null, true, true);

            try
            {
                Table table = ActualMultiColumnTextTable();
                if(table!=null) {
                         MultiColumnText m = new MultiColumnText(table);
                        // The column count of the original table decides whether a table found
                        // after the break can be reused.
                        int oldmode = GetMultiColumnCount(table);
                        // Caret position taken before any move; it is the start position passed to
                        // CutPasteTableContent.
                        DocumentPosition oldTablePositionstart = new DocumentPosition(richTextBox_editor.Document.CaretPosition);
                        // Groups the break, any new table and the content move so one undo reverts
                        // them together; the group ends after the message box.
                        richTextBox_editor.BeginUndoGroup();
                        richTextBox_editor.Document.CaretPosition.MoveToEndOfDocumentElement(table);
                        richTextBox_editor.Document.CaretPosition.MoveToNext();
                        richTextBox_editor.InsertPageBreak();
                        // Position right after the inserted break, kept so the caret can return
                        // there if a new table must be inserted.
                        DocumentPosition oldtableposition = new DocumentPosition(richTextBox_editor.Document.CaretPosition);

                        richTextBox_editor.Document.CaretPosition.MoveToNextInline();
                        Table newTable = ActualMultiColumnTextTable();
                        // A table after the break with the same column count is reused, and the
                        // caret stays where it is.
                        if (newTable != null && oldmode == GetMultiColumnCount(newTable))
                        {
                    }
                        else { 
                        // quickfix, to find correct spot after page break aka where new table should be inserted
                        richTextBox_editor.Document.CaretPosition.MoveToPosition(oldtableposition); 

                        newTable = m.AddNewTable();

                            richTextBox_editor.InsertTable(newTable);
                    }

                        CutPasteTableContent(table, oldTablePositionstart, new DocumentPosition(richTextBox_editor.Document.CaretPosition));
                        // Puts the caret at the first position of the table cell it is in after
                        // the content move.
                        richTextBox_editor.Document.CaretPosition.MoveToFirstPositionInTableCell();

                        MessageBoxResult r = System.Windows.MessageBox.Show(SingleFeeder.SharedTextResources.Editor_msgColumnUpdateCanTakeMinutes, SingleFeeder.SharedTextResources.Editor_msgColumnUpdateCanTakeMinutes_Title, MessageBoxButton.YesNo);

                        richTextBox_editor.EndUndoGroup();
                    
                }

                else richTextBox_editor.InsertPageBreak();
                main().setStatusLabelAndStatusProgress(null, false, false);
            }
            catch
               (Exception ex)
            {
                main().setStatusLabelAndStatusProgress(null, false, false, SingleFeeder.log_target.log);
                SingleFeeder.SimpleHelper.LogExceptionAndMethod(ex);
            }
        }

        #endregion

        #region tab_Tables radGroup Insert

        /// <summary>
        /// Busy status, Telerik's insert-table dialog, then reset; on an exception the status is
        /// reset with the log target and the exception is logged.
        /// </summary>
        private void btn_InsertTable_Dialog_Click(object sender, RoutedEventArgs e)
        {
            string shortName = "tab_insert/group_tables/insert_table";
            main().setStatusLabelAndStatusProgress(null, true, false);

            try
            {
                richTextBox_editor.ShowInsertTableDialog();

                main().setStatusLabelAndStatusProgress(null, false, false);
            }
            catch (Exception ex)
            {
                main().setStatusLabelAndStatusProgress(null, false, false, SingleFeeder.log_target.log);
                SingleFeeder.SimpleHelper.LogExceptionAndMethod(ex);
            }
        }

        #endregion

        #region tab_Pictures radGroup Insert

        /// <summary>
        /// An open-file dialog is built through helperFunc with the last picture import path. The
        /// insertion itself is done by running InsertPictureCommand against the editor.
        /// </summary>
        private void btn_insert_picture_Click(object sender, RoutedEventArgs e)
        {
            string shortName = "tab_insert/group_pictures/insert_picture";
            main().setStatusLabelAndStatusProgress(null, true, false);

            try
            {
                OpenFileDialog ofd = helperFunc.SafeOpenFileDialog("", "", false, cfgManager.GetPictureLastImportPath());
                InsertPictureCommand insertPictureCommand = new InsertPictureCommand(richTextBox_editor);
                insertPictureCommand.Execute();

                main().setStatusLabelAndStatusProgress(null, false, false);
            }
            catch (Exception ex)
            {
                main().setStatusLabelAndStatusProgress(null, false, false, SingleFeeder.log_target.log);
                SingleFeeder.SimpleHelper.LogExceptionAndMethod(ex);
            }
        }

        /// <summary>
        /// Opens the editor's insert-caption dialog, wrapped in the same busy and reset status
        /// calls.
        /// </summary>
        private void btn_show_caption_dialog_Click(object sender, RoutedEventArgs e)
        {
            string shortName = "tab_insert/group_pictures/insert_caption";
            main().setStatusLabelAndStatusProgress(null, true, false);

            try
            {
                richTextBox_editor.ShowInsertCaptionDialog();

                main().setStatusLabelAndStatusProgress(null, false, false);
            }
            catch (Exception ex)
            {
                main().setStatusLabelAndStatusProgress(null, false, false, SingleFeeder.log_target.log);
                SingleFeeder.SimpleHelper.LogExceptionAndMethod(ex);
            }
        }


        #endregion

        #region tab_Links radGroup Insert

        /// <summary>
        /// Opens the editor's insert-hyperlink dialog.
        /// </summary>
        private void btn_insert_hyperlink_Click(object sender, RoutedEventArgs e)
        {
            string shortName = "tab_insert/group_links/insert_hyperlink";
            main().setStatusLabelAndStatusProgress(null, true, false);

            try
            {
                richTextBox_editor.ShowInsertHyperlinkDialog();

                main().setStatusLabelAndStatusProgress(null, false, false);
            }
            catch (Exception ex)
            {
                main().setStatusLabelAndStatusProgress(null, false, false, SingleFeeder.log_target.log);
                SingleFeeder.SimpleHelper.LogExceptionAndMethod(ex);
            }
        }

        /// <summary>
        /// Opens the editor's bookmark management dialog, where bookmarks are added as well as
        /// managed.
        /// </summary>
        private void btn_insert_bookmark_Click(object sender, RoutedEventArgs e)
        {
            string shortName = "tab_insert/group_links/insert_bookmark";
            main().setStatusLabelAndStatusProgress(null, true, false);

            try
            {
                richTextBox_editor.ShowManageBookmarksDialog();

                main().setStatusLabelAndStatusProgress(null, false, false);
            }
            catch (Exception ex)
            {
                main().setStatusLabelAndStatusProgress(null, false, false, SingleFeeder.log_target.log);
                SingleFeeder.SimpleHelper.LogExceptionAndMethod(ex);
            }
        }

        /// <summary>
        /// Opens the editor's cross-reference window.
        /// </summary>
        private void btn_insert_crossreference_Click(object sender, RoutedEventArgs e)
        {
            string shortName = "tab_insert/group_links/insert_cross_reference";
            main().setStatusLabelAndStatusProgress(null, true, false);

            try
            {
                richTextBox_editor.ShowInsertCrossReferenceWindow();

                main().setStatusLabelAndStatusProgress(null, false, false);
            }
            catch (Exception ex)
            {
                main().setStatusLabelAndStatusProgress(null, false, false, SingleFeeder.log_target.log);
                SingleFeeder.SimpleHelper.LogExceptionAndMethod(ex);
            }
        }

        #endregion
        #region tab_Comments radGroup Insert

        /// <summary>
        /// Runs InsertCommentCommand against the editor at the current selection.
        /// </summary>
        private void btn_insert_comment_Click(object sender, RoutedEventArgs e)
        {
            string shortName = "tab_insert/group_comments/insert_new_comment";
            main().setStatusLabelAndStatusProgress(null, true, false);

            try
            {
                InsertCommentCommand insertCommentCommand = new InsertCommentCommand(richTextBox_editor);
                insertCommentCommand.Execute();

                main().setStatusLabelAndStatusProgress(null, false, false);
            }
            catch (Exception ex)
            {
                main().setStatusLabelAndStatusProgress(null, false, false, SingleFeeder.log_target.log);
                SingleFeeder.SimpleHelper.LogExceptionAndMethod(ex);
            }
        }

        /// <summary>
        /// Moves to the previous comment in the document through the editor.
        /// </summary>
        private void btn_navigate_to_previous_comment_Click(object sender, RoutedEventArgs e)
        {
            string shortName = "tab_insert/group_comments/navigate_to_previous_comment";
            main().setStatusLabelAndStatusProgress(null, true, false);

            try
            {
                richTextBox_editor.GoToPreviousComment();

                main().setStatusLabelAndStatusProgress(null, false, false);
            }
            catch (Exception ex)
            {
                main().setStatusLabelAndStatusProgress(null, false, false, SingleFeeder.log_target.log);
                SingleFeeder.SimpleHelper.LogExceptionAndMethod(ex);
            }
        }

        /// <summary>
        /// Moves to the next comment in the document through the editor.
        /// </summary>
        private void btn_navigate_to_next_comment_Click(object sender, RoutedEventArgs e)
        {
            string shortName = "tab_insert/group_comments/navigate_to_next_comment";
            main().setStatusLabelAndStatusProgress(null, true, false);

            try
            {
                richTextBox_editor.GoToNextComment();
                main().setStatusLabelAndStatusProgress(null, false, false);
            }
            catch (Exception ex)
            {
                main().setStatusLabelAndStatusProgress(null, false, false, SingleFeeder.log_target.log);
                SingleFeeder.SimpleHelper.LogExceptionAndMethod(ex);
            }
        }

        /// <summary>
        /// After DeleteCommentCommand runs, SelectedComment is set to null, so the editor no longer
        /// holds the removed comment as selected.
        /// </summary>
        private void btn_delete_selected_comment_Click(object sender, RoutedEventArgs e)
        {
            string shortName = "tab_insert/group_comments/delete_comment";
            main().setStatusLabelAndStatusProgress(null, true, false);

            try
            {
                DeleteCommentCommand deleteCommentCommand = new DeleteCommentCommand(richTextBox_editor);
                deleteCommentCommand.Execute();
                richTextBox_editor.SelectedComment = null;
                main().setStatusLabelAndStatusProgress(null, false, false);
            }
            catch (Exception ex)
            {
                main().setStatusLabelAndStatusProgress(null, false, false, SingleFeeder.log_target.log);
                SingleFeeder.SimpleHelper.LogExceptionAndMethod(ex);
            }
        }

        /// <summary>
        /// longName is chosen from ShowComments before ToggleComments flips it: a visible state
        /// means this click hides comments, a hidden state means it shows them.
        /// </summary>
        private void btn_show_hide_comments_Click(object sender, RoutedEventArgs e)
        {
            string longName = "";
            if (richTextBox_editor.ShowComments == true)
                longName = "tab_insert/group_comments/hide_comments";
            else if (richTextBox_editor.ShowComments == false)
                longName = "tab_insert/group_comments/show_comments";
            main().setStatusLabelAndStatusProgress(null, true, false);

            try
            {
                richTextBox_editor.ToggleComments();

                main().setStatusLabelAndStatusProgress(null, false, false);
            }
            catch (Exception ex)
            {
                main().setStatusLabelAndStatusProgress(null, false, false, SingleFeeder.log_target.log);
                SingleFeeder.SimpleHelper.LogExceptionAndMethod(ex);
            }
        }

        /// <summary>
        /// Removes every comment in the document with one editor call.
        /// </summary>
        private void btn_delete_all_comments_Click(object sender, RoutedEventArgs e)
        {
            string shortName = "tab_insert/group_comments/delete_all_comments";
            main().setStatusLabelAndStatusProgress(null, true, false);

            try
            {
                richTextBox_editor.DeleteAllComments();
                main().setStatusLabelAndStatusProgress(null, false, false);
            }
            catch (Exception ex)
            {
                main().setStatusLabelAndStatusProgress(null, false, false, SingleFeeder.log_target.log);
                SingleFeeder.SimpleHelper.LogExceptionAndMethod(ex);
            }
        }

        #endregion


        #region tab_Lines radGroup Insert

        private void btnPaste_Horizontal_Line_Click(object sender, RoutedEventArgs e)
        {
            string shortName = "tab_insert/group_lines/insert_horizontal_line";
            main().setStatusLabelAndStatusProgress(null, true, false);

            try
            {
                main().setStatusLabelAndStatusProgress(null, false, false);
            }
            catch (Exception ex)
            {
                main().setStatusLabelAndStatusProgress(null, false, false, SingleFeeder.log_target.log);
                SingleFeeder.SimpleHelper.LogExceptionAndMethod(ex);
            }
        }

        private void btnPaste_Vertical_Line_Click(object sender, RoutedEventArgs e)
        {
            string shortName = "tab_insert/group_lines/insert_vertical_line";
            main().setStatusLabelAndStatusProgress(null, true, false);

            try
            {
                main().setStatusLabelAndStatusProgress(null, false, false);
            }
            catch (Exception ex)
            {
                main().setStatusLabelAndStatusProgress(null, false, false, SingleFeeder.log_target.log);
                SingleFeeder.SimpleHelper.LogExceptionAndMethod(ex);
            }
        }

        #endregion
        #endregion

        #region RadGroup Languages

        /// <summary>
        /// Switches the displayed language. If dbChange is set, all tabs are closed and only the
        /// label is refreshed. With a selected tab, a deep copy of the current document is stored
        /// in it and the tabs are saved. Saved switches the tabs to the new language, Aborted
        /// restores the old combo selection, and Async leaves the rest to Editor_SavedTabAsync.
        /// Without a tab, SelectedTabLanguageChanged applies the language at once.
        /// </summary>
        private void cmbAllUsedLanguages_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // This flag is set just before the handler restores the old selection itself. Clearing
            // it and returning makes that restoring SelectionChanged a no-op.
            if (languageChangeCanceled)
            {
                languageChangeCanceled = false;
                return;
            }

            string longName = "tab_languages/group_languages/change_the_displayed_language";
            
            // main is compared with null before it is invoked, so the status bar is only touched
            // when it is set.
            if (main != null)
            {
                main().setStatusLabelAndStatusProgress(null, true, true);
            }
            
            

            try
            {
                BufferScrollingAndCaret(true);
                
                if (dbChange)
                {
                    // On dbChange the open tabs are removed without saving or a language switch,
                    // and the flag is cleared so the next selection change takes the normal path.
                    tab_documents.Items.Clear();
                    dbChange = false;
                    RefreshUsedLanguageLabel();
                    return;
                }

                Assist.tabObject tabObject = null;
                RadTabItem tab = (RadTabItem) tab_documents.SelectedItem;
                string shortLang = GetSelectedLanguage().LanguageShort;

                if (tab != null)
                {
                    tabObject = (Assist.tabObject) tab.Tag;
                    // The deep copy keeps the tab's stored document separate from later edits in
                    // the editor while saving and switching run.
                    tabObject.documentSrc = ((DocumentElement) richTextBox_editor.ActiveDocumentEditor.Document).CreateDeepCopy() as RadDocument;

                    // Subscribed before saving so an asynchronous save can carry on the switch.
                    // For the Saved and Aborted results it is removed again here.
                    SavedTabAsync += Editor_SavedTabAsync;

                    SaveTabsResult saveRes = saveTabs(false, e, true);
                    
                    if (saveRes == SaveTabsResult.Saved)
                    {
                        SavedTabAsync -= Editor_SavedTabAsync;
                        //empty clipboard because MIF will detect clipboard values as long as they are not cleared manually in case of copy&paste
                        DataObject data = Clipboard.GetDataObject() as DataObject;
                        if (data != null && data.GetData("SelectedParagraphs") != null)
                        {
                            System.Windows.Clipboard.Clear();
                        }
                        // Runs only after a successful synchronous save, applying the new short
                        // language to the tabs.
                        changeLanguageInTabs(shortLang);
                    }
                    else if (saveRes == SaveTabsResult.Aborted)
                    {
                        SavedTabAsync -= Editor_SavedTabAsync;

                        // The old selection is restored only when exactly one item was removed.
                        // The flag is set first, so the SelectionChanged raised by this assignment
                        // returns at once.
                        if (e.RemovedItems.Count == 1)
                        {
                            languageChangeCanceled = true;
                            cmbAllUsedLanguages.SelectedItem = e.RemovedItems[0];
                        }
                        main().setStatusLabelAndStatusProgress(string.Empty, false, false);
                    }
                    else if (saveRes == SaveTabsResult.Async)
                    {
                        // The async save is still running, so the status bar is left as it is and
                        // the handler returns.
                        return;
                    }
                }
                else
                {
                    SelectedTabLanguageChanged();
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged and the status bar reset only when main is set.
                if (main != null)
                {
                    main().setStatusLabelAndStatusProgress(null, false, false, SingleFeeder.log_target.log);
                    SingleFeeder.SimpleHelper.LogExceptionAndMethod(ex);
                }
            }
        }

        /// <summary>
        /// Loads the selected tab's stored document into the editor and records the newly selected
        /// short language on that tab. Then the dictionary choice and the language labels are
        /// updated. With no selected tab, or a Tag that is not a tabObject, only the language steps
        /// run.
        /// </summary>
        private void SelectedTabLanguageChanged()
        {
            tabObject tabObject = null;
            if (tab_documents.SelectedItem != null)
            {
                tabObject = ((RadTabItem)tab_documents.SelectedItem).Tag as Assist.tabObject;
            }
            if (tabObject != null)
            {
                richTextBox_editor.Document = tabObject.documentSrc;
            }
            
            string shortLang = GetSelectedLanguage().LanguageShort;

            if (tabObject != null)
            {
                tabObject.setLang(shortLang);
            }
            
            this.getWhichDictionaryYouUse();
            RefreshUsedLanguageLabel();

            if (main != null)
            {
                string longName = "tab_languages/group_languages/change_the_displayed_language";
                main().setStatusLabelAndStatusProgress(null, false, false);
            }
        }

        /// <summary>
        /// Shows the selected language as "short (long)" in lblUsedLanguage, stores the short code
        /// in its Tag and updates label_currentLanguage. For example, short "en" and long "English"
        /// give "en (English)". A null selection leaves all labels unchanged.
        /// </summary>
        private void RefreshUsedLanguageLabel()
        {
            var cl = GetSelectedLanguage();
            if (cl != null)
            {
                lblUsedLanguage.Content = String.Format("{0} ({1})", cl.LanguageShort, cl.LanguageLong);
                lblUsedLanguage.Tag = GetSelectedLanguage().LanguageShort;
                label_currentLanguage.Content = SingleFeeder.SharedTextResources.Editor_lblCurrentLanguage + cl.LanguageLong;
            }
        }

        #endregion

        /// <summary>
        /// Returns the stream's entire content as Base64. MemoryStream.ToArray copies all bytes
        /// whatever the stream's Position. Example: the bytes 0x01 0x02 0x03 give "AQID".
        /// </summary>
        private string ImageToBase64String(System.IO.MemoryStream stream)
        {
            byte[] imageBytes = stream.ToArray();
            string b64String = Convert.ToBase64String(imageBytes);

            return b64String;
        }
    }
}
