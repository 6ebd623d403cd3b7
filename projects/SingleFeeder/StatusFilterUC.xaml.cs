/*
 * A drop-down status filter: a button opens a popup menu of StatusInfo items, each with a
 * three-state FilterMode (true includes, false excludes, null ignores the status). Callers fill
 * the menu with one of the two Load methods, which also put the yes and no hint texts into the
 * menu's resources. SetStatusFilter presets the selection and GetStatusFilter reads it back as
 * lists of status ids. Item changes routed to StatusFilterChange set changesDone and refresh the
 * description label, and Confirm raises Changed once for the batch of edits before closing the
 * popup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace SingleFeeder
{
    /// <summary>
    /// Interaktionslogik für StatusFilterUC.xaml
    /// </summary>
    public partial class StatusFilterUC : UserControl
    {
        /// <summary>
        /// Formatted with the label of the filtered items plus either an empty string or the
        /// negation text, giving the yes and no hints.
        /// </summary>
        private string hintFormat = SharedTextResources.StatusFilterUC_constHintFormat;
        private string translationUnitsLabel = SharedTextResources.StatusFilterUC_constTranslationUnitsLabel;

        /// <summary>
        /// Set by StatusFilterChange and cleared only in Confirm when Changed is raised, so it
        /// stays true while no handler is attached.
        /// </summary>
        public bool changesDone = false;

        /// <summary>
        /// Raised when the status filter changed.
        /// </summary>
        public event EventHandler Changed;

        public StatusFilterUC()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Loads all available translation unit statuses.
        /// </summary>
        public void LoadTranslationSetStatuses()
        {
            // Assigning a new ItemsSource replaces the listed items, so any earlier selection must
            // be restored with SetStatusFilter afterwards.
            this.statusMenu.ItemsSource = StatusInfo.LoadStatuses(false, true, false, null, null, true);

            this.ApplyStatusFilterDescription();

            this.statusMenu.Resources["cbYesHint"] = string.Format(this.hintFormat, this.translationUnitsLabel, string.Empty);
            this.statusMenu.Resources["cbNoHint"] = string.Format(this.hintFormat, this.translationUnitsLabel, SharedTextResources.StatusFilterUC_constNot);
        }

        /// <summary>
        /// Loads all available document statuses.
        /// </summary>
        public void LoadDocumentStatuses(IMain main, DocumentTree tree)
        {
            // Passes the include and exclude filters that main currently holds for the tree, so
            // the new items can start from them.
            this.statusMenu.ItemsSource = StatusInfo.LoadStatuses(true, false, true, main.GetStatusFilter(tree, true), main.GetStatusFilter(tree, false), true);

            this.ApplyStatusFilterDescription();

            this.statusMenu.Resources["cbYesHint"] = string.Format(this.hintFormat, tree.GetBooksLabel(), string.Empty);
            this.statusMenu.Resources["cbNoHint"] = string.Format(this.hintFormat, tree.GetBooksLabel(), SharedTextResources.StatusFilterUC_constNot);
        }

        /// <summary>
        /// The same button toggles: a closed popup is opened, an open one is confirmed and closed.
        /// </summary>
        private void btnExpand_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (!this.statusMenu.IsOpen)
            {
                this.Expand();
            }
            else
            {
                this.Confirm();
            }
        }

        private void StatusFilterChange(object sender, RoutedEventArgs e)
        {
            this.changesDone = true;
            this.ApplyStatusFilterDescription();
        }

        private void ApplyStatusFilter(object sender, RoutedEventArgs e)
        {
            this.Confirm();
        }

        private IEnumerable<StatusInfo> GetActiveStatusFilter()
        {
            // Deferred query: every enumeration re-reads the items, so callers see FilterMode
            // values as they are at that moment.
            var result = from info in this.statusMenu.Items.OfType<StatusInfo>()
                         where info.FilterMode.HasValue
                         select info;
            return result;
        }

        private void ApplyStatusFilterDescription()
        {
            var activeFilter = this.GetActiveStatusFilter();

            string result;
            if (activeFilter.Count() > 0)
            {
                // With item A set to include and B to exclude, this gives the "with" text and "A",
                // a comma, then the "without" text and "B".
                result = string.Join(", ",  activeFilter.Select(info => string.Format("{0} \"{1}\"", info.FilterMode.Value ? SharedTextResources.StatusFilterUC_width : SharedTextResources.StatusFilterUC_widthout, info.Name)).ToArray());
            }
            else
            {
                result = SharedTextResources.StatusFilterUC_notFiltered;
            }

            this.lblStatusDescription.Content = result;
        }

        public void GetStatusFilter(out List<int> statusFilterYes, out List<int> statusFilterNo)
        {
            var activeFilter = this.GetActiveStatusFilter();

            // Items whose FilterMode is null are left out of both lists; either list is new and
            // may be empty.
            statusFilterYes = activeFilter.Where(status => status.FilterMode.Value).Select(status => status.StatusId).ToList();
            statusFilterNo = activeFilter.Where(status => !status.FilterMode.Value).Select(status => status.StatusId).ToList();
        }

        public void SetStatusFilter(List<int> statusIdsYes, List<int> statusIdsNo)
        {
            foreach (var info in this.statusMenu.Items.OfType<StatusInfo>())
            {
                // A null list counts as empty, and an id present in both lists becomes include
                // because the yes check comes first.
                if ((statusIdsYes != null) && statusIdsYes.Contains(info.StatusId))
                {
                    info.FilterMode = true;
                }
                else if ((statusIdsNo != null) && statusIdsNo.Contains(info.StatusId))
                {
                    info.FilterMode = false;
                }
                else
                {
                    // Any status listed in neither list is reset, so this call replaces the whole
                    // selection rather than adding to it.
                    info.FilterMode = null;
                }
            }

            this.ApplyStatusFilterDescription();
        }

        private void UserControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Keeps the button content and the popup's minimum width matched to the button's
            // rendered size.
            this.buttonContent.Width = this.btnExpand.ActualWidth;
            this.buttonContent.Height = this.btnExpand.ActualHeight;
            this.statusMenu.MinWidth = this.btnExpand.ActualWidth;
        }

        private void Expand()
        {
            this.statusMenu.IsEnabled = true;
            this.statusMenu.PlacementTarget = this.btnExpand;
            this.statusMenu.Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom;
            this.statusMenu.IsOpen = true;
        }

        private void Confirm()
        {
            if ((this.Changed != null) && this.changesDone)
            {
                // Cleared before raising so a handler can read the filter and make new edits
                // without the flag staying stale.
                this.changesDone = false;
                this.Changed(this, new EventArgs());
            }
            this.statusMenu.IsOpen = false;
            // The menu stays disabled while closed, and Expand enables it again before opening.
            this.statusMenu.IsEnabled = false;
        }
    }
}
