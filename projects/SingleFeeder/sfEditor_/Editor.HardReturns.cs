/*
 * Removes every "¬" character from the editor's document after the user confirms with Yes. Spans
 * left empty are deleted, unless they are their parent's only span. The document and editor
 * layouts are then refreshed. Any exception is caught and handed to the error and logging helpers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.Versioning;
using System.Windows;
using System.Windows.Controls;
using SingleFeeder;
using Telerik.Windows.Controls;
using Telerik.Windows.Documents.Model;

namespace sfEditor_
{
    public partial class Editor : UserControl, IEditorImageClient
    {
        private void btnRemoveHardReturns_Click(object sender, RoutedEventArgs e)
        {
            // Any answer other than Yes leaves the document untouched.
            if (MessageBoxResult.Yes == FGMessageBox.Show(SharedTextResources.Editor_RemoveHardReturns_Question, SharedTextResources.Editor_RemoveHardReturns_QuestionHeader, MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.OK))
            {
                try
                {
                    if (richTextBox_editor.Document != null)
                    {
                        var spans = from span in richTextBox_editor.Document.EnumerateChildrenOfType<Span>()
                                    where span.Text.Contains("¬")
                                    select span;
                        // ToList takes a snapshot of the matching spans first, so the loop is not
                        // walking the document tree while it removes spans from it.
                        foreach (var span in spans.ToList())
                        {
                            var parent = span.Parent;
                            // Only Span children count, and the count is taken before this span is
                            // changed.
                            var spanCountOnlyOneSpan = parent.Children.OfType<Span>().Count() == 1;
                            string text = span.Text;
                            // For example, "abc¬" becomes "abc". A lone "¬" in a paragraph that
                            // also holds other spans becomes empty and is removed below.
                            text = text.Replace("¬", string.Empty);
                            // When the span is its parent's only span and nothing else is left, its
                            // text becomes a single space, so the paragraph keeps one visible run.
                            if (spanCountOnlyOneSpan && text == string.Empty)
                            {
                                text = " ";
                            }
                            if (text == string.Empty)
                            {
                                span.Parent.Children.Remove(span);
                            }
                            else
                            {
                                span.Text = text;
                            }
                        }
                    }
                    // This refreshes the layout so the edited text is shown.
                    richTextBox_editor.Document.UpdateLayout();
                    richTextBox_editor.UpdateEditorLayout(false);
                }
                catch (Exception ex)
                {
                    // An exception stops the loop, and spans already edited keep their changes.
                    ErrorInLogMessage();
                    SimpleHelper.LogExceptionAndMethod(ex);
                }
            }
            return;
        }
    }
}
