/*
 * Shows a grid of statuses and lets the user tick which ones apply, either to one document and its
 * translations or to a chosen set of translation units. The constructor used fixes the mode and
 * loads StatusInfo rows into dgvStatus. The checkbox handlers copy each tick into the row's
 * StatusInfo and set its dirty flags. On confirm, btnFinish_Click writes only the dirty rows
 * through DbManager, using the mode to pick the write path. It then closes the hosting dialog or
 * raises Finished. The static ShowDialog builds such a dialog in translation-set mode.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

using System.Data.SqlClient;
using SingleFeeder;

namespace SingleFeeder
{
     /// <summary>
     /// Interaction logic for AssignStatusUC.xaml
     /// </summary>
     public partial class AssignStatusUC : UserControl
     {
        /// <summary>
        /// Set only by the constructors; it decides which grid columns show and which write method
        /// btnFinish_Click runs.
        /// </summary>
        private enum Mode
        {
            Document,
            TranslationSets
        }

        private Mode mode = Mode.Document;

        #region == Fields & properties ====================================================================
        private int _documentId;
        public int DocumentId
        {
            get { return _documentId; }
            private set { _documentId = value; }
        }

        private string _documentName;
        public string DocumentName
        {
            get { return _documentName; }
            private set { _documentName = value; }
        }

        private DocumentTree _tree;
        public DocumentTree Tree
        {
            get { return _tree; }
            private set { _tree = value; }
        }

        private Control _caller;
        public Control Caller
        {
            get { return _caller; }
            private set { _caller = value; }
        }

        private List<int> _translationSetIds;
        public List<int> TranslationSetIds
        {
            get { return _translationSetIds; }
            private set { _translationSetIds = value; }
        }

        private List<int> _spanIds;
        public List<int> SpanIds
        {
            get { return _spanIds; }
            private set { _spanIds = value; }
        }

        #region == Resolved objects ==
        /// <summary>
        /// Static, so one resolved instance is shared by every control; each read of the property
        /// passes the field to SF_Resolver.ResolveOnce before returning it.
        /// </summary>
        private static IDatabaseCommands _dbmanager;
        private static IDatabaseCommands DbManager
        {
            get
            {
                SF_Resolver.ResolveOnce(ref _dbmanager);
                return _dbmanager;
            }
        }

        private static IHelperFunctions _helper;
        private static IHelperFunctions Helper
        {
            get
            {
                SF_Resolver.ResolveOnce(ref _helper);
                return _helper;
            }
        }
        #endregion
        #endregion

        /// <summary>
        /// Raised only when the control is not the whole content of its Caller window, for hosts
        /// that embed it rather than show it as a dialog.
        /// </summary>
        public event EventHandler<FinishedEventArgs> Finished;

        /// <summary>
        /// Tree is assigned before the header is filled because the book label is read from it, so
        /// Tree must be non-null whenever documentName is non-empty; an empty name leaves the
        /// header as the markup defines it.
        /// </summary>
        public AssignStatusUC(int documentId, string documentName, DocumentTree tree, Control caller)
        {
            mode = Mode.Document;
            DocumentId = documentId;
            DocumentName = documentName;
            Tree = tree;
            Caller = caller;

            InitializeComponent();

            if (!string.IsNullOrEmpty(documentName))
            {
                lblHeader.Content = string.Format(SharedTextResources.AssignStatusUC_lblHeader_Format, documentName);
                BookLabelRun.Text = Tree.GetBookLabel();
            }

            // Fill listview
            FillDocumentData();
        }

        /// <summary>
        /// The document status column, hint and explanation are collapsed because in this mode only
        /// translation-unit statuses are written.
        /// </summary>
        public AssignStatusUC(List<int> translationSetIds, List<int> spanIds, Control caller)
        {
            mode = Mode.TranslationSets;
            TranslationSetIds = translationSetIds;
            SpanIds = spanIds;
            Caller = caller;

            InitializeComponent();

            // Adapt labels
            tbDocumentStatusHint.Visibility =
                colDocumentStatus.Visibility =
                gridExplanation.Visibility = Visibility.Collapsed;
            lblHeader.Content = SharedTextResources.AssignStatusUC_lblHeader_TransUnits;

            // Fill listview
            FillTranslationSetData();
        }

        private void FillTranslationSetData()
        {
            dgvStatus.ItemsSource = StatusInfo.LoadTranslationSetStatuses(TranslationSetIds);
        }

        private void FillDocumentData()
        {
            dgvStatus.ItemsSource = StatusInfo.LoadDocumentStatuses(DocumentId, Tree);
            Console.WriteLine("BreakPoint only");
        }

        #region == Checkbox changed handling ==
        /// <summary>
        /// IsChecked.Value requires the document checkbox to be two-state; a null value would
        /// throw.
        /// </summary>
        private void DocumentCheckBox_Click(object sender, RoutedEventArgs e)
        {
            StatusInfo info;
            CheckBox checkbox;
            if (!GetInfoFromCheckbox(sender, out info, out checkbox))
            {
                return;
            }

            info.EnabledForDocument = checkbox.IsChecked.Value;
            info.DocumentStateDirty = true;

            // Statuses not allowed for translations keep the translations checkbox untouched.
            if (info.AllowedForTranslations)
            {
                PassValueToTranslationsCheckbox(checkbox);
            }
        }

        /// <summary>
        /// Climbs the visual tree until it reaches the DataGridRow, so the checkbox must sit inside
        /// a grid row, then finds the row's checkbox named "Translations".
        /// </summary>
        private void PassValueToTranslationsCheckbox(CheckBox documentCheckBox)
        {
            DependencyObject currentObject = documentCheckBox;
            while (!(currentObject is DataGridRow))
            {
                currentObject = VisualTreeHelper.GetParent(currentObject);
            }
            DataGridRow row = (DataGridRow)currentObject;
            CheckBox translationCheckBox = SimpleHelper.GetVisualChild<CheckBox>(row, "Translations");
            // Checking the document box always checks translations; unchecking sets a three-state
            // box to indeterminate (null) and a two-state box to false.
            if (documentCheckBox.IsChecked.Value)
            {
                translationCheckBox.IsChecked = true;
            }
            else if(translationCheckBox.IsThreeState)
            {
                translationCheckBox.IsChecked = null;
            }
            else
            {
                translationCheckBox.IsChecked = false;
            }
        }

        private void TranslationsCheckBox_Changed(object sender, RoutedEventArgs e)
        {
            StatusInfo info;
            CheckBox checkbox;
            if (!GetInfoFromCheckbox(sender, out info, out checkbox))
            {
                return;
            }

            // Nullable comparison, so null equals null; an unchanged value, including a repeated
            // indeterminate state, marks nothing dirty.
            if (info.EnabledForTranslationsTriState == checkbox.IsChecked)
            {
                return; // Don't do anything if the checkbox data didn't change
            }

            if (checkbox.IsChecked != null) // Handle as two-state value
            {
                info.EnabledForTranslations = checkbox.IsChecked.Value;
                info.TranslationsStateDirty = true;
                // While a translation is in progress the document state follows the translations
                // state, so both are written on confirm.
                if (info.TranslationInProgress)
                {
                    info.EnabledForDocument = info.EnabledForTranslations;
                    info.DocumentStateDirty = true;
                }
            }
            else
            {
                // Status is set for some translation units but not for the other ones
                info.EnabledForTranslations = true;
                // Not dirty, so a status left indeterminate is neither added nor removed when the
                // data is written.
                info.TranslationsStateDirty = false;
                if(info.TranslationInProgress)
                {
                    info.EnabledForDocument = true;
                    info.DocumentStateDirty = false;
                }
            }

        }

        /// <summary>
        /// Gets a cast information object from the dependency object. Returns false if it was not possible to cast. If in doubt use document mode.
        /// </summary>
        private static bool GetInfoFromCheckbox(object sender, out StatusInfo info, out CheckBox checkbox)
        {
            // Short-circuit evaluation means info is assigned here only when sender is a CheckBox;
            // otherwise it is set to null below, while checkbox may still hold the cast result.
            if ((checkbox = sender as CheckBox) != null &&
                        (info = checkbox.DataContext as StatusInfo) != null)
            {
                return true;
            }
            info = null;
            return false;
        }

       #endregion

        #region == Database interaction ==
        private void WriteDocumentData()
        {
            // Both queries are deferred and run again for each list built below, always reading
            // the current row flags.
            IEnumerable<StatusInfo> allDeclaredTranslationUnitsInfo = dgvStatus.Items.OfType<StatusInfo>().Where(info => info.DocumentStateDirty);
            IEnumerable<StatusInfo> allDeclaredTranslationSetsInfo = dgvStatus.Items.OfType<StatusInfo>().Where(info => info.TranslationsStateDirty);

            // Example: a dirty row with EnabledForDocument true goes into addedStatusIds, and one
            // with false goes into deletedStatusIds; rows that are not dirty go into neither list.
            List<int> addedStatusIds = allDeclaredTranslationUnitsInfo.Where(info => info.EnabledForDocument)
                                 .Select(info => info.StatusId).ToList();
            List<int> deletedStatusIds = allDeclaredTranslationUnitsInfo.Where(info => !info.EnabledForDocument)
                                 .Select(info => info.StatusId).ToList();
            List<int> addedTranslationSetStatusIds = allDeclaredTranslationSetsInfo.Where(info => info.EnabledForTranslations)
                                 .Select(info => info.StatusId).ToList();
            List<int> deletedTranslationSetStatusIds = allDeclaredTranslationSetsInfo.Where(info => !info.EnabledForTranslations)
                                 .Select(info => info.StatusId).ToList();

            // Each database call is skipped when its list is empty, so an untouched grid writes
            // nothing.
            if (addedStatusIds.Count > 0)
                DbManager.AddStatusesToDocument(DocumentId, addedStatusIds);
            if (addedTranslationSetStatusIds.Count > 0)
                DbManager.AddStatusesToDocumentTranslationSets(DocumentId, addedTranslationSetStatusIds);
            if (deletedStatusIds.Count > 0)
                DbManager.RemoveStatusesFromDocument(DocumentId, deletedStatusIds);
            if (deletedTranslationSetStatusIds.Count > 0)
                DbManager.RemoveStatusesFromDocumentTranslationSets(DocumentId, deletedTranslationSetStatusIds);
        }

        private void WriteTranslationSetData()
        {
            // Only rows whose translations state was changed to a two-state value are written;
            // indeterminate rows are left out.
            List<int> addedStatusIds = dgvStatus.Items.OfType<StatusInfo>()
                                                .Where(info => info.TranslationsStateDirty && info.EnabledForTranslations == true)
                                                .Select(info => info.StatusId).ToList();
            List<int> deletedStatusIds = dgvStatus.Items.OfType<StatusInfo>()
                                                  .Where(info => info.TranslationsStateDirty && info.EnabledForTranslations == false)
                                                  .Select(info => info.StatusId).ToList();

            // Unlike document mode, both calls run even when their status list is empty.
            DbManager.AddStatusesToTranslationUnits(TranslationSetIds, SpanIds, addedStatusIds);
            DbManager.RemoveStatusesFromTranslationUnits(TranslationSetIds, SpanIds, deletedStatusIds);
            // DocumentStateDirty can only become true here through TranslationsCheckBox_Changed on
            // a translation-in-progress status.
            if (dgvStatus.Items.OfType<StatusInfo>().Any(info => info.DocumentStateDirty)) // If statuses were also set to documents --> synchronize with the status manager
            {
                DbManager.SynchronizeTranslationInProgressStatuses(null, true, true);
            }
        }

        #endregion

        private void btnFinish_Click(object sender, RoutedEventArgs e)
        {
            // Confirm and cancel both route here; only the confirm button writes data, and both
            // then close or notify.
            bool isOkButton = btnConfirm.Equals(sender);
            if (isOkButton)
            {
                switch (mode)
                {
                    case Mode.Document:
                        WriteDocumentData();
                        break;
                    case Mode.TranslationSets:
                        WriteTranslationSetData();
                        break;
                }
            }

            Window owner = Caller as Window;
            // Setting DialogResult closes a window shown with ShowDialog and makes it return that
            // value, so true means confirmed and false means cancelled.
            if (owner != null && owner.Content == this) // Only toogle window a window contains only this control - for modal window handling
            {
                owner.DialogResult = isOkButton;
            }
            else if (Finished != null)
            {
                Finished(this, new FinishedEventArgs(isOkButton));
            }
        }

        /// <summary>
        /// Collects the translation set IDs and out-of-scope span IDs that depend on the given
        /// translation, then shows them modally. The return value is the window's DialogResult.
        /// </summary>
        public static bool? ShowDialog(int translationId)
        {
            HashSet<int> statusTranslationSetIds;
            HashSet<int> outOfScopeSpanIds;
            DbManager.GetDependentTranslationIds(translationId, out statusTranslationSetIds, out outOfScopeSpanIds);
            // The window sizes itself to the control, is capped at 400 pixels high, cannot be
            // resized and stays on top of other windows.
            Window w = new Window
            {
                SizeToContent = SizeToContent.WidthAndHeight,
                MaxHeight = 400,
                ResizeMode = ResizeMode.NoResize,
                Topmost = true
            };
            // The window is passed as Caller and becomes the control's whole content, so
            // btnFinish_Click closes it through DialogResult instead of raising Finished.
            AssignStatusUC statusUC = new AssignStatusUC(statusTranslationSetIds.ToList(), outOfScopeSpanIds.ToList(), w)
            {
                Width = 400
            };
            w.Content = statusUC;
            return w.ShowDialog();
        }
     }
}
