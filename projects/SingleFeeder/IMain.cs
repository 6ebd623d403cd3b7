/*
 * Declares what other code calls on the main window: status and tip display, enabling the GUI,
 * refreshing views and the tree, adding books to a document tree, and search filtering.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace SingleFeeder
{
    public interface IMain
    {
        ImageSource GetIcon();
        void refreshTipWindow(tip_target_Editor tipTarget);
        /// <summary>
        /// When not given, target defaults to log_target.status_label and formatting to
        /// log_formatting.NONE.
        /// </summary>
        void setStatusLabelAndStatusProgress(string status, bool show_loading_animation = false, bool show_loading_cursor = false,
                                           log_target target = log_target.status_label, log_formatting formatting = log_formatting.NONE);

        //GUI
        void SetEnabled(bool enabled, bool showWait = false, string showWaitMessage = null, bool keepUCRootEnabled = false);

        void refreshUCUsing();
        void refreshUC();

        //helper
        void RefreshTreeView();

        //viewHelper
        bool GetIsSegmentationBySentence();

        void AddSelectedBook(IDatabaseNode node, DocumentTree tree);
        void AddSelectedBooks(List<IDatabaseNode> nodes, DocumentTree tree);
        void btnEnableDisableTips_Checked(object sender, RoutedEventArgs e);
        void btnEnableDisableTips_Unchecked(object sender, RoutedEventArgs e);

        // settings
        List<int> GetStatusFilter(DocumentTree tree, bool yes);

        void RefreshSearchStatusFilter();

        void ResetSearch();

        void SearchFuzzyUnit(int spanId, string languageShort);
    }
}
