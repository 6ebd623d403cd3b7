/*
 * Gives the editor's ribbon its formatting and export actions: lists, indents, alignment, writing
 * direction, line background colour, styles, headers and footers, page numbers, a table of
 * contents, translation and uni-language prompts, and PDF export. Each handler follows the same
 * pattern. It sets a local help path, calls main().setStatusLabelAndStatusProgress with true
 * before its try block, and does the work on richTextBox_editor or in a dialog. It then calls the
 * same method with false on success, or with the four-argument form and log_target.formatted in
 * the catch, after which SimpleHelper.LogExceptionAndMethod logs the exception. The handlers share
 * no state of their own beyond the editor, the list toggle buttons, the colour pickers and the
 * configuration manager.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using SharedControls;
using SingleFeeder;
using Telerik.Windows.Controls;
using Telerik.Windows.Documents;
using Telerik.Windows.Documents.FormatProviders;
using Telerik.Windows.Documents.FormatProviders.Pdf;
using Telerik.Windows.Documents.Model;
using Telerik.Windows.Documents.RichTextBoxCommands;
using Image = System.Windows.Controls.Image;

namespace sfEditor_
{
    /// <summary>
    /// Interaction logic for Editor.xaml
    /// </summary>
    public partial class Editor : UserControl, IEditorImageClient
    {
        #region form_events
        /// <summary>
        /// translating the selected text in a new tabpage
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnTranslate_Click(object sender, RoutedEventArgs e)
        {
            var tabNameForHelp = "tab_languages/group_create_translation/create_translation";
            // This call sits before the try block, so an exception thrown by main() or by the
            // status call is not handled by this method's catch.
            main().setStatusLabelAndStatusProgress(null, true);
            try
            {
                // The text within the selection bounds is taken as it stands, so formatting runs
                // inside one paragraph stay on one line.
                string selected_text = richTextBox_editor.Document.Selection.GetSelectedText();

                // With no selection the text is empty, and the translation dialog is opened
                // with an empty string.
                translation Translation = new translation(this, selected_text);
                // ShowDialog blocks until the translation window closes, so userChoice is read
                // only after the user has finished with it.
                Translation.ShowDialog();
                // Success and Cancel both end with the plain two-argument status call, and Failure
                // uses the same four-argument form as the catch block; if userChoice holds any
                // other value, no closing status call is made and the status stays as it was set
                // at the start.
                if (Translation.userChoice == translation.user_choice.Success)
                {
                    main().setStatusLabelAndStatusProgress(null, false);
                }
                else if (Translation.userChoice == translation.user_choice.Cancel)
                {
                    main().setStatusLabelAndStatusProgress(null, false);
                }
                else if (Translation.userChoice == translation.user_choice.Failure)
                {
                    main().setStatusLabelAndStatusProgress(null, false, false, log_target.formatted);
                }
            }
            catch (Exception ex)
            {
                if (main != null)
                {
                    main().setStatusLabelAndStatusProgress(null, false, false, log_target.formatted);
                    SimpleHelper.LogExceptionAndMethod(ex);
                }
            }
        }

        /// <summary>
        /// Assigning one paragraph to one specific uni-language
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnAsignUniLanguage_Click(object sender, RoutedEventArgs e)
        {
            var tabNameForHelp = "tab_languages/group_assign_uni_language/assign_uni_language";
            main().setStatusLabelAndStatusProgress(null, true);
            try
            {
                // The selected text is put into the resource format string, so an empty selection
                // yields the message with an empty placeholder; a format string whose placeholders
                // do not match would throw a FormatException, which the catch below handles.
                string message = string.Format(SharedTextResources.Editor_msgUniLanguageAddSentence,
                                                richTextBox_editor.Document.Selection.GetSelectedText());

                // The box offers Yes, No and Cancel, but only Yes is tested below; No, Cancel and
                // closing the box all fall into the else branch.
                var result = System.Windows.MessageBox.Show(message
                    , SharedTextResources.Editor_msgUniLanguageAddSentence_Title
                    , MessageBoxButton.YesNoCancel);

                // Both branches make the same status call and neither changes the document, so the
                // user's answer has no other effect here.
                if (result == MessageBoxResult.Yes)
                {
                    main().setStatusLabelAndStatusProgress(null, false);
                }
                else
                {
                    //NO Option handling: Do nothing
                    main().setStatusLabelAndStatusProgress(null, false);
                }
            }
            catch (Exception ex)
            {
                main().setStatusLabelAndStatusProgress(null, false, false, log_target.formatted);
                SimpleHelper.LogExceptionAndMethod(ex);
            }
        }

        /// <summary>
        /// Bullets and numbering are handled as exclusive toggles: the numbered button is unchecked
        /// before bullets are toggled, so the two buttons do not both show as checked. IsChecked is
        /// a nullable bool, and .Value throws InvalidOperationException when it is null; that
        /// exception ends in the catch block.
        /// </summary>
        private void btn_toggleBullet_List_Click(object sender, RoutedEventArgs e)
        {
            string tabNameForHelp = "tab_formatting/group_paragraph/insert_enumeration_points";
            main().setStatusLabelAndStatusProgress(null, true, true);
            try
            {
                if (btn_toggleNumbered_List.IsChecked.Value) btn_toggleNumbered_List.IsChecked = false;

                // The command toggles bullets on the paragraphs the editor's current selection or
                // caret covers.
                richTextBox_editor.Commands.ToggleBulletsCommand.Execute();
                main().setStatusLabelAndStatusProgress(null, false);
            }
            catch (Exception ex)
            {
                main().setStatusLabelAndStatusProgress(null, false, false, log_target.formatted);
                SimpleHelper.LogExceptionAndMethod(ex);
            }
        }

        /// <summary>
        /// This mirrors the bullet toggle: the bullet button is unchecked first, then numbering is
        /// toggled through the editor's command set, and a null IsChecked on the bullet button
        /// likewise ends in the catch.
        /// </summary>
        private void btn_toggleNumbered_List_Click(object sender, RoutedEventArgs e)
        {
            string tabNameForHelp = "tab_formatting/group_paragraph/insert_numbered_list";
            main().setStatusLabelAndStatusProgress(null, true, true);
            try
            {
                if (btn_toggleBullet_List.IsChecked.Value) btn_toggleBullet_List.IsChecked = false;

                richTextBox_editor.Commands.ToggleNumberedCommand.Execute();
                main().setStatusLabelAndStatusProgress(null, false);
            }
            catch (Exception ex)
            {
                main().setStatusLabelAndStatusProgress(null, false, false, log_target.formatted);
                SimpleHelper.LogExceptionAndMethod(ex);
            }
        }

        /// <summary>
        /// The five custom-list handlers react to a left mouse press and not to a Click event. Each
        /// one clears both toggle buttons and passes a style name as a string to
        /// ChangeListStyleCommand, so the string must match a list style name the command accepts.
        /// </summary>
        private void btn_customList_None_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            string tabNameForHelp = "tab_formatting/group_paragraph/insert_customList_None";
            main().setStatusLabelAndStatusProgress(null, true, true);
            try
            {
                btn_toggleNumbered_List.IsChecked = false;
                btn_toggleBullet_List.IsChecked = false;

                // With "None" the list style is removed from the affected paragraphs, and the
                // cleared toggles above match that state.
                richTextBox_editor.Commands.ChangeListStyleCommand.Execute("None");
                main().setStatusLabelAndStatusProgress(null, false);
            }
            catch (Exception ex)
            {
                main().setStatusLabelAndStatusProgress(null, false, false, log_target.formatted);
                SimpleHelper.LogExceptionAndMethod(ex);
            }
        }

        /// <summary>
        /// Bulleted style through the style command; both toggle buttons are cleared first, as in
        /// the other custom-list handlers.
        /// </summary>
        private void btn_customList_Bulleted_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            string tabNameForHelp = "tab_formatting/group_paragraph/insert_customList_Bulleted";
            main().setStatusLabelAndStatusProgress(null, true, true);
            try
            {
                btn_toggleNumbered_List.IsChecked = false;
                btn_toggleBullet_List.IsChecked = false;

                richTextBox_editor.Commands.ChangeListStyleCommand.Execute("Bulleted");
                main().setStatusLabelAndStatusProgress(null, false);
            }
            catch (Exception ex)
            {
                main().setStatusLabelAndStatusProgress(null, false, false, log_target.formatted);
                SimpleHelper.LogExceptionAndMethod(ex);
            }
        }

        /// <summary>
        /// Numbered style; the toggle buttons are cleared even though a numbered list results, so
        /// their state does not follow this menu.
        /// </summary>
        private void btn_customList_Numbered_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            string tabNameForHelp = "tab_formatting/group_paragraph/insert_customList_Numbered";
            main().setStatusLabelAndStatusProgress(null, true, true);
            try
            {
                btn_toggleNumbered_List.IsChecked = false;
                btn_toggleBullet_List.IsChecked = false;

                richTextBox_editor.Commands.ChangeListStyleCommand.Execute("Numbered");
                main().setStatusLabelAndStatusProgress(null, false);
            }
            catch (Exception ex)
            {
                main().setStatusLabelAndStatusProgress(null, false, false, log_target.formatted);
                SimpleHelper.LogExceptionAndMethod(ex);
            }
        }

        /// <summary>
        /// NumberedParenthesis style, passed by name in the same way as the other custom-list
        /// entries.
        /// </summary>
        private void btn_customList_NumberedParenthesis_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            string tabNameForHelp = "tab_formatting/group_paragraph/insert_customList_NumberedParenthesis";
            main().setStatusLabelAndStatusProgress(null, true, true);
            try
            {
                btn_toggleNumbered_List.IsChecked = false;
                btn_toggleBullet_List.IsChecked = false;

                richTextBox_editor.Commands.ChangeListStyleCommand.Execute("NumberedParenthesis");
                main().setStatusLabelAndStatusProgress(null, false);
            }
            catch (Exception ex)
            {
                main().setStatusLabelAndStatusProgress(null, false, false, log_target.formatted);
                SimpleHelper.LogExceptionAndMethod(ex);
            }
        }

        /// <summary>
        /// NumberedHierarchical style, passed by name; the toggle buttons are cleared beforehand,
        /// as in the sibling handlers.
        /// </summary>
        private void btn_customList_NumberedHierarchical_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            string tabNameForHelp = "tab_formatting/group_paragraph/insert_customList_NumberedHierarchical";
            main().setStatusLabelAndStatusProgress(null, true, true);
            try
            {
                btn_toggleNumbered_List.IsChecked = false;
                btn_toggleBullet_List.IsChecked = false;

                richTextBox_editor.Commands.ChangeListStyleCommand.Execute("NumberedHierarchical");
                main().setStatusLabelAndStatusProgress(null, false);

            }
            catch (Exception ex)
            {
                main().setStatusLabelAndStatusProgress(null, false, false, log_target.formatted);
                SimpleHelper.LogExceptionAndMethod(ex);
            }
        }

        /// <summary>
        /// A new DecrementParagraphLeftIndentCommand is built for the editor on each click and
        /// executed once; it is not taken from the editor's Commands collection.
        /// </summary>
        private void btn_decrease_indent_Click(object sender, RoutedEventArgs e)
        {
            string tabNameForHelp = "tab_formatting/group_paragraph/decrease_text_indent";
            main().setStatusLabelAndStatusProgress(null, true, true);
            try
            {
                DecrementParagraphLeftIndentCommand decr_command = new DecrementParagraphLeftIndentCommand(richTextBox_editor);
                decr_command.Execute();
                main().setStatusLabelAndStatusProgress(null, false);
            }
            catch (Exception ex)
            {
                main().setStatusLabelAndStatusProgress(null, false, false, log_target.formatted);
                SimpleHelper.LogExceptionAndMethod(ex);
            }
        }

        /// <summary>
        /// Counterpart of the decrease handler: a fresh IncrementParagraphLeftIndentCommand bound
        /// to richTextBox_editor is created and executed on each click.
        /// </summary>
        private void btn_increase_indent_Click(object sender, RoutedEventArgs e)
        {
            string tabNameForHelp = "tab_formatting/group_paragraph/increase_text_indent";
            main().setStatusLabelAndStatusProgress(null, true, true);
            try
            {
                IncrementParagraphLeftIndentCommand incr_command = new IncrementParagraphLeftIndentCommand(richTextBox_editor);
                incr_command.Execute();
                main().setStatusLabelAndStatusProgress(null, false);
            }
            catch (Exception ex)
            {
                main().setStatusLabelAndStatusProgress(null, false, false, log_target.formatted);
                SimpleHelper.LogExceptionAndMethod(ex);
            }
        }

        #region normalSystemFunctions
        /// <summary>
        /// changing TextAlignment
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnChangeTextAlignmentTo_Left_Click(object sender, RoutedEventArgs e)
        {
            // The alignment handlers call ChangeTextAlignment on the editor directly with a
            // RadTextAlignment value, and the editor applies it to the paragraphs under the
            // current selection.
            string tabNameForHelp = "tab_formatting/group_paragraph/set_text_align_left";
            main().setStatusLabelAndStatusProgress(null, true, true);
            try
            {
                richTextBox_editor.ChangeTextAlignment(Telerik.Windows.Documents.Layout.RadTextAlignment.Left);
                main().setStatusLabelAndStatusProgress(null, false);
            }
            catch (Exception ex)
            {
                main().setStatusLabelAndStatusProgress(null, false, false, log_target.formatted);
                SimpleHelper.LogExceptionAndMethod(ex);
            }
        }

        /// <summary>
        /// changing TextAlignment
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnChangeTextAlignmentTo_Center_Click(object sender, RoutedEventArgs e)
        {
            // Same as the left-alignment handler, with RadTextAlignment.Center.
            string tabNameForHelp = "tab_formatting/group_paragraph/set_text_align_center";
            main().setStatusLabelAndStatusProgress(null, true, true);
            try
            {
                richTextBox_editor.ChangeTextAlignment(Telerik.Windows.Documents.Layout.RadTextAlignment.Center);
                main().setStatusLabelAndStatusProgress(null, false);
            }
            catch (Exception ex)
            {
                main().setStatusLabelAndStatusProgress(null, false, false, log_target.formatted);
                SimpleHelper.LogExceptionAndMethod(ex);
            }
        }

        /// <summary>
        /// changing TextAlignment
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnChangeTextAlignmentTo_Right_Click(object sender, RoutedEventArgs e)
        {
            // Same pattern with RadTextAlignment.Right.
            string tabNameForHelp = "tab_formatting/group_paragraph/set_text_align_right";
            main().setStatusLabelAndStatusProgress(null, true, true);
            try
            {
                richTextBox_editor.ChangeTextAlignment(Telerik.Windows.Documents.Layout.RadTextAlignment.Right);
                main().setStatusLabelAndStatusProgress(null, false);
            }
            catch (Exception ex)
            {
                main().setStatusLabelAndStatusProgress(null, false, false, log_target.formatted);
                SimpleHelper.LogExceptionAndMethod(ex);
            }
        }

        /// <summary>
        /// changing TextAlignment
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnChangeTextAlignmentTo_Justify_Click(object sender, RoutedEventArgs e)
        {
            // Same pattern with RadTextAlignment.Justify.
            string tabNameForHelp = "tab_formatting/group_paragraph/set_text_align_justify";
            main().setStatusLabelAndStatusProgress(null, true, true);
            try
            {
                richTextBox_editor.ChangeTextAlignment(Telerik.Windows.Documents.Layout.RadTextAlignment.Justify);
                main().setStatusLabelAndStatusProgress(null, false);
            }
            catch (Exception ex)
            {
                main().setStatusLabelAndStatusProgress(null, false, false, log_target.formatted);
                SimpleHelper.LogExceptionAndMethod(ex);
            }
        }

        /// <summary>
        /// changing FlowDirection
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btn_changeFlowDirectionTo_LeftToRight_Click(object sender, RoutedEventArgs e)
        {
            // The writing direction is passed to ChangeParagraphFlowDirectionCommand as a string,
            // "LeftToRight" here, which the command applies to the selected paragraphs.
            string tabNameForHelp = "tab_formatting/group_paragraph/set_write_direction_to_left_to_right";
            main().setStatusLabelAndStatusProgress(null, true, true);
            try
            {
                richTextBox_editor.Commands.ChangeParagraphFlowDirectionCommand.Execute("LeftToRight");
                main().setStatusLabelAndStatusProgress(null, false);
            }
            catch (Exception ex)
            {
                main().setStatusLabelAndStatusProgress(null, false, false, log_target.formatted);
                SimpleHelper.LogExceptionAndMethod(ex);
            }
        }

        /// <summary>
        /// changing FlowDirection
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btn_changeFlowDirectionTo_RightToLeft_Click(object sender, RoutedEventArgs e)
        {
            // The same command with "RightToLeft"; the two handlers differ only in this string.
            string tabNameForHelp = "tab_formatting/group_paragraph/set_write_direction_to_right_to_left";
            main().setStatusLabelAndStatusProgress(null, true, true);
            try
            {
                richTextBox_editor.Commands.ChangeParagraphFlowDirectionCommand.Execute("RightToLeft");
                main().setStatusLabelAndStatusProgress(null, false);
            }
            catch (Exception ex)
            {
                main().setStatusLabelAndStatusProgress(null, false, false, log_target.formatted);
                SimpleHelper.LogExceptionAndMethod(ex);
            }
        }

        /// <summary>
        /// The dialog opens with colorPicker_textForeground.SelectedColor as its start colour. On
        /// OK, the chosen colour is stored in colorPicker_lineBackground.SelectedColor. This method
        /// does not run a document command itself.
        /// </summary>
        public void btnColorPicker_lineBackground_Click(object sender, RoutedEventArgs e)
        {
            string tabNameForHelp = "tab_formatting/group_paragraph/set_color_lineBackground";
            main().setStatusLabelAndStatusProgress(null, true);
            try
            {
                selectColorDialog colorDialog = new selectColorDialog(colorPicker_textForeground.SelectedColor);
                colorDialog.ShowDialog();
                // getDialogResult is read once for each comparison. A result other than OK or
                // Cancel gets no closing status call.
                if (colorDialog.getDialogResult() == selectColorDialog.DialogResult.OK)
                {
                    colorPicker_lineBackground.SelectedColor = colorDialog.getNewColor();
                    main().setStatusLabelAndStatusProgress(null, false);
                }
                else if (colorDialog.getDialogResult() == selectColorDialog.DialogResult.Cancel)
                {
                    main().setStatusLabelAndStatusProgress(null, false);
                }
            }
            catch (Exception ex)
            {
                main().setStatusLabelAndStatusProgress(null, false, false, log_target.formatted);
                SimpleHelper.LogExceptionAndMethod(ex);
            }
        }

        /// <summary>
        /// Displaying a window to manage(add,edit,remove) all format-styles of the document
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btn_show_window_to_edit_format_templates_Click(object sender, RoutedEventArgs e)
        {
            // The manage-styles dialog is opened through the editor's command set; any adding,
            // editing or removing of styles happens inside that dialog.
            var tabNameForHelp = "tab_formatting/group_formats/open_window_with_format_templates";
            main().setStatusLabelAndStatusProgress(null, true, true);
            try
            {
                richTextBox_editor.Commands.ShowManageStylesDialogCommand.Execute();
                main().setStatusLabelAndStatusProgress(null, false);
            }
            catch (Exception ex)
            {
                main().setStatusLabelAndStatusProgress(null, false, false, log_target.formatted);
                SimpleHelper.LogExceptionAndMethod(ex);
            }
        }

        private void btn_header_Click(object sender, RoutedEventArgs e)
        {
            string tabNameForHelp = "tab_formatting/group_headers_and_footers/edit_header";
            main().setStatusLabelAndStatusProgress(null, true);
            try
            {
                // EditHeaderCommand puts the editor into header editing for the current section.
                richTextBox_editor.Commands.EditHeaderCommand.Execute();
                main().setStatusLabelAndStatusProgress(null, false);
            }
            catch (Exception ex)
            {
                main().setStatusLabelAndStatusProgress(null, false, false, log_target.formatted);
                SimpleHelper.LogExceptionAndMethod(ex);
            }
        }

        private void btn_footer_Click(object sender, RoutedEventArgs e)
        {
            string tabNameForHelp = "tab_formatting/group_headers_and_footers/edit_footer";
            main().setStatusLabelAndStatusProgress(null, true);
            try
            {
                // The footer counterpart of the header handler, through EditFooterCommand.
                richTextBox_editor.Commands.EditFooterCommand.Execute();
                main().setStatusLabelAndStatusProgress(null, false);
            }
            catch (Exception ex)
            {
                main().setStatusLabelAndStatusProgress(null, false, false, log_target.formatted);
                SimpleHelper.LogExceptionAndMethod(ex);
            }
        }

        private void btn_pageNumber_Click(object sender, RoutedEventArgs e)
        {
            string tabNameForHelp = "tab_formatting/group_headers_and_footers/add_page_number";
            main().setStatusLabelAndStatusProgress(null, true);
            try
            {
                // InsertPageFieldCommand inserts a page-number field at the caret, so the number
                // is worked out by the document layout and not stored as fixed text.
                richTextBox_editor.Commands.InsertPageFieldCommand.Execute();
                main().setStatusLabelAndStatusProgress(null, false);
            }
            catch (Exception ex)
            {
                main().setStatusLabelAndStatusProgress(null, false, false, log_target.formatted);
                SimpleHelper.LogExceptionAndMethod(ex);
            }
        }

        private void btn_insert_table_of_contents_Click(object sender, RoutedEventArgs e)
        {
            string tabNameForHelp = "tab_formatting/group_directories/editing_table_of_contents";
            main().setStatusLabelAndStatusProgress(null, true);
            try
            {
                 // This opens the table-of-contents dialog; the table itself is inserted only if
                 // the user confirms there.
                 richTextBox_editor.Commands.ShowInsertTableOfContentsDialogCommand.Execute();
                main().setStatusLabelAndStatusProgress(null, false);
            }
            catch (Exception ex)
            {
                main().setStatusLabelAndStatusProgress(null, false, false, log_target.formatted);
                SimpleHelper.LogExceptionAndMethod(ex);
            }
        }
        #endregion normalSystemFunctions
        #endregion form_events
        /// <summary>
        /// this function exports the currently shown book to pdf
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SaveAs_PDF(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Exports the document shown in the editor to a PDF file chosen by the user. The file
            // name is built from the selected tab's caption and the languages listed in
            // cmbAllUsedLanguages. On success, the folder is saved for the next export and
            // recallForSavePdf is told about the new file.
            string tabNameForHelp = "tab_export/export_pdf";
            main().setStatusLabelAndStatusProgress(null, true, true);
            try
            {
                PdfFormatProvider provider = new PdfFormatProvider();
                // With PdfContentsCompressionMode.None, the page content streams are written
                // uncompressed.
                provider.ExportSettings.ContentsCompressionMode = PdfContentsCompressionMode.None;
                string defaultPDfPath = cfgManager.getPDFDirectory();

                // The start folder is the configured PDF directory, unless a last export path has
                // been stored, in which case that path wins; an empty stored path keeps the
                // configured directory.
                if (!string.IsNullOrEmpty(cfgManager.GetPDFLastExportPath()))
                    defaultPDfPath = cfgManager.GetPDFLastExportPath();
                var dialog = helperFunc.SafeSaveFileDialog("", SharedTextResources.pdfFilter, false, defaultPDfPath, ".pdf");

                // SelectedIndex is used as an index without a range check, so with no selected tab
                // the lookup throws and the outer catch handles it.
                RadTabItem selectedTab = (RadTabItem)tab_documents.Items[tab_documents.SelectedIndex];
                // Only the first TextBlock found in the tab's children is used as the base file
                // name, and the loop breaks right after it. With no TextBlock, the name the dialog
                // was created with stays in place.
                foreach (TextBlock textBlock in selectedTab.ChildrenOfType<TextBlock>())
                {
                    dialog.FileName = textBlock.Text;
                    break;
                }
                // Every entry in cmbAllUsedLanguages is turned into a string with ToString, in
                // combo order, and this list is handed to the file-name helper.
                List<string> languages_of_textbox_editor = new List<string>();
                foreach (var localControl in cmbAllUsedLanguages.Items)
                {
                    languages_of_textbox_editor.Add(localControl.ToString());
                }
                // The base name gets a dot and the dialog's DefaultExt before FileNameHelper adds
                // the language information. If the combo has no SelectedItem, the ToString call
                // throws a NullReferenceException, which lands in the outer catch.
                dialog.FileName = FileNameHelper.GetFileNameWithLanguages($"{dialog.FileName}.{dialog.DefaultExt}", languages_of_textbox_editor, cmbAllUsedLanguages.SelectedItem.ToString());
                // ShowDialog returns a nullable bool. True leads to the export, false only resets
                // the status, and null matches neither branch.
                var result = dialog.ShowDialog();
                if (result == true)
                {
                    // The folder is remembered before the export is tried, so it is stored even if
                    // writing the PDF then fails.
                    cfgManager.SetPDFLastExportPath(System.IO.Path.GetDirectoryName(dialog.FileName));
                    // This inner try keeps write errors apart from setup errors: they are logged
                    // and also shown to the user with the exception message.
                    try
                    {
                        // Writing Pdf
                        using (Stream output = dialog.OpenFile())
                        {
                            // The using block disposes the stream right after the export, so the
                            // file is closed before recallForSavePdf runs with its name.
                            provider.Export(richTextBox_editor.Document, output);
                        }

                        // recallForSavePdf gets the saved path and bookId only after the export
                        // has finished without an exception.
                        recallForSavePdf(dialog.FileName, bookId);

                        // The setting is compared to the exact string "FALSE", so any other value,
                        // including lower case, leaves the PDF directory as it is.
                        if (cfgManager.getIsPDFDirectoryAlwaysDefault() == "FALSE")
                        {
                            // Getting the directory
                            System.IO.FileInfo fileInfo1 = new System.IO.FileInfo(dialog.FileName);
                            // DirectoryName gives the folder of the chosen file, the same folder
                            // stored as the last export path above. That folder becomes the new
                            // default PDF directory.
                            string pdfDirectory = fileInfo1.DirectoryName;
                            cfgManager.setPDFDirectory(pdfDirectory);
                        }

                        main().setStatusLabelAndStatusProgress(null, false);
                    }
                    catch (Exception ex)
                    {
                        // The exception message is shown in both the status label and the
                        // message box after an export error.
                        string statusLabelMsg = ex.Message;
                        SimpleHelper.LogExceptionAndMethod(ex);
                        main().setStatusLabelAndStatusProgress(statusLabelMsg, false, false, log_target.formatted);
                        FGMessageBox.Show(statusLabelMsg, null, MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
                    }
                }
                else if (result == false)
                {
                    // A cancelled save dialog only resets the status; no file is written and no
                    // path is stored.
                    main().setStatusLabelAndStatusProgress(null, false);
                }
            }
            catch (Exception ex)
            {
                // This catch covers everything before and around the save dialog (provider setup,
                // configuration lookups, tab and combo access). Unlike the inner catch, it shows
                // no message box.
                main().setStatusLabelAndStatusProgress(null, false, false, log_target.formatted);
                SimpleHelper.LogExceptionAndMethod(ex);
            }
        }
    }
}
