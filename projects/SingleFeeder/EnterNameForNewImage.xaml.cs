/*
 * Implements a WPF dialog that takes an image from a document, lets the user choose a name, a
 * language and a category, and stores the image in the picture database or merges it with a
 * picture already stored there. The constructor resolves the database and configuration services,
 * fills the language list, checks the category and proposes a name that is not yet used. Pressing
 * OK copies the control values into fields and starts a BackgroundWorker that tries the insert.
 * The worker sets the needsConfirm or needsCancel flags, and the completion handler on the UI
 * thread turns them into Confirm or Cancel, which close the window with a MyDialogResult. Until
 * Release is called, closing only hides the window, so one instance can be reused through Reset.
 * Merge mode widens the window and shows a database tree where the user picks a picture to merge
 * with.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Shapes;
using System.Text.RegularExpressions;
using Telerik.Windows.Documents.FormatProviders.Xaml;
using System.IO;
using Microsoft.Win32;
using System.Threading;
using System.Windows.Threading;
using System.Windows.Markup;
using System.Windows.Controls.Primitives;

namespace SingleFeeder
{
    /// <summary>
    /// Interaction logic for EnterNameForNewImage.xaml
    /// </summary>
    public partial class EnterNameForNewImage : Window, IEnterNameForNewImage
    {
        #region consts
        /// <summary>
        /// Window height while the merge panel is off; ToggleMerge switches back to it when merge
        /// mode ends.
        /// </summary>
        private const double normalHeight = 434;
        /// <summary>
        /// Window width while the merge panel is off, paired with normalHeight.
        /// </summary>
        private const double normalWidth = 368;
        /// <summary>
        /// Matches a number in parentheses at the very end of a name, such as "Logo(3)", with the
        /// digits in group 1. GetNextUnusedImageName raises that number to find a free name.
        /// </summary>
        private static Regex regexImageExtension = new Regex(@"\((\d+)\)\z", RegexOptions.Compiled);
        #endregion consts

        #region vars
        /// <summary>
        /// Set to true only by GetDummy.
        /// </summary>
        private bool isDummy;

        /// <summary>
        /// Gets a value indicating whether this instance is dummy.
        /// </summary>
        /// <returns></returns>
        public bool IsDummy
        {
            get { return isDummy; }
            private set { isDummy = value; }
        }
        #region name
        /// <summary>
        /// Name to build on when proposing a free name. It is kept only for new images that came
        /// with a name, and any key other than Return in the name box clears it.
        /// </summary>
        private string proposedImageName;
        #endregion name
        #region image
        private SFImageInline image;
        private IDatabaseCommands dbmanager = null;
        private IConfigManager cfgManager = null;
        #endregion image
        #region other

        private IEditorImageClient caller;
        /// <summary>
        /// While false, Window_Closing hides the window instead of closing it. Release and GetDummy
        /// set it to true.
        /// </summary>
        private bool released = false;
        /// <summary>
        /// Category picker created in the constructor and reused for every category change. It is
        /// released and closed only when this window really closes.
        /// </summary>
        private CategoryWindow categoryWindow = null;
        private bool showErrorTooBig = false;
        /// <summary>
        /// Set when the worker offers to overwrite a picture that has the same name; Reset clears
        /// it.
        /// </summary>
        private bool pictureWithThatNameExists = false;
        /// <summary>
        /// Override cursor removed by BufferCursor, so that RestoreCursor can put it back.
        /// </summary>
        private System.Windows.Input.Cursor bufferCursor = null;
        private bool unsupported;
        private bool warnBeforeCancel;
        private bool columnDatabaseImageEnabledBackground;
        /// <summary>
        /// Database picture id passed to the document-image worker, which overwrites that picture.
        /// </summary>
        private int dbPictureId;
        private BackgroundWorker bgwSaveImage;
        /// <summary>
        /// Set by the save worker on success or after the user agrees to overwrite. Cleared before
        /// each run and read in bgwSaveImage_Completed.
        /// </summary>
        private bool needsConfirm = false;
        /// <summary>
        /// Set by the save worker when the dialog should close without success. Takes precedence
        /// over needsConfirm in the completion handler.
        /// </summary>
        private bool needsCancel = false;
        /// <summary>
        /// Result passed to Cancel when needsCancel is set.
        /// </summary>
        private EnterImageNameResult cancelDialogResult;
        private BackgroundWorker bgwUseDocumentImage;
        /// <summary>
        /// Set when overwriting with the document image fails with a database exception, which
        /// stops the completion handler from confirming.
        /// </summary>
        private bool bgwDocImgError;
        /// <summary>
        /// Maps the CRC of a database picture to the CRCs of the document images merged onto it.
        /// The public constructor creates it empty; the private constructor used by GetDummy leaves
        /// it null.
        /// </summary>
        private Dictionary<string, List<string>> crcsOfMergedImages;

        /// <summary>
        /// Gets or sets the CRCS of merged images.
        /// </summary>
        public Dictionary<string, List<string>> CrcsOfMergedImages
        {
            get { return crcsOfMergedImages; }
            set { crcsOfMergedImages = value; }
        }
        /// <summary>
        /// Gets the CRCS of merged images.
        /// </summary>
        /// <returns></returns>
        public Dictionary<string, List<string>> GetCrcsOfMergedImages()
        {
            return this.CrcsOfMergedImages;
        }
        #endregion other

        #endregion vars

        #region init

        /// <summary>
        /// Gets the dummy.
        /// </summary>
        /// <returns></returns>
        public static EnterNameForNewImage GetDummy()
        {
            // The window is created through the application dispatcher because WPF windows belong
            // to the UI thread. Invoke blocks, so instance is set before it is returned. The
            // private constructor skips InitializeComponent and the services, and released is set
            // so that closing the dummy skips the hide logic.
            EnterNameForNewImage instance = null;
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new ThreadStart(() =>
            {
                instance = new EnterNameForNewImage();
                instance.IsDummy = true;
                instance.released = true;
            }));
            return instance;
        }

        /// <summary>
        /// Gets a value indicating whether this instance is dummy.
        /// </summary>
        /// <returns></returns>
        public bool GetIsDummy()
        {
            return this.IsDummy;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="EnterNameForNewImage"/> class.
        /// </summary>
        private EnterNameForNewImage()
        {

        }

        /// <summary>
        /// Initializes a new instance of the <see cref="EnterNameForNewImage"/> class.
        /// </summary>
        /// <param name="image">The image.</param>
        /// <param name="selectedLangShort">The selected lang short.</param>
        /// <param name="imageName">Name of the image.</param>
        /// <param name="caller">The caller.</param>
        /// <param name="warnBeforeCancel">if set to <c>true</c> [warn before cancel].</param>
        /// <param name="allowMerge">if set to <c>true</c> [allow merge].</param>
        public EnterNameForNewImage(
            SFImageInline image, 
            string selectedLangShort, 
            string imageName = null, 
            IEditorImageClient caller = null, 
            bool warnBeforeCancel = false, 
            bool allowMerge = false
            )
            : this(
            image,
            imageName,
            selectedLangShort,
            1,
            false,
            caller != null,
            warnBeforeCancel,
            caller,
            allowMerge)
        {
        }

        /// <summary>
        /// Enters the name for new image.
        /// </summary>
        /// <param name="image">The image.</param>
        /// <param name="selectedLangShort">The selected lang short.</param>
        /// <param name="warnBeforeCancel">if set to <c>true</c> [warn before cancel].</param>
        /// <param name="allowMerge">if set to <c>true</c> [allow merge].</param>
        /// <returns></returns>
        public IEnterNameForNewImage NewEnterNameForNewImage(
            SFImageInline image,
            string selectedLangShort,
            bool warnBeforeCancel,
            bool allowMerge)
        {
            // Goes through the short constructor with no name and no caller. That constructor
            // passes category 1, imageExists false and canSkip false, because caller is null.
            return new EnterNameForNewImage(
                image,
                selectedLangShort,
                null,
                null,
                warnBeforeCancel,
                allowMerge);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="EnterNameForNewImage"/> class.
        /// </summary>
        /// <param name="image">The image.</param>
        /// <param name="imageName">Name of the image.</param>
        /// <param name="selectedLangShort">The selected lang short.</param>
        /// <param name="categoryId">The category id.</param>
        /// <param name="imageExists">if set to <c>true</c> [image exists].</param>
        /// <param name="canSkip">if set to <c>true</c> [can skip].</param>
        /// <param name="warnBeforeCancel">if set to <c>true</c> [warn before cancel].</param>
        /// <param name="allowMerge">if set to <c>true</c> [allow merge].</param>
        public EnterNameForNewImage(
            SFImageInline image,
            string imageName,
            string selectedLangShort,
            int categoryId,
            bool imageExists,
            bool canSkip,
            bool warnBeforeCancel = false,
            IEditorImageClient caller = null,
            bool allowMerge = false
            )
        {
            // Must come first: every following line uses named controls from the XAML.
            InitializeComponent();
            // Cancelled is the default, so every way of closing other than Confirm reports a
            // cancel.
            MyDialogResult = EnterImageNameResult.Cancelled;
            // Skip is shown only when skipping is allowed and merging is not. For example, canSkip
            // true with allowMerge true collapses the button.
            btnSkip.Visibility = (canSkip && !allowMerge) ? Visibility.Visible : Visibility.Collapsed;
            btnMergeImages.Visibility = allowMerge ? Visibility.Visible : Visibility.Collapsed;

            // Removes any busy override cursor so the user sees the normal pointer while the
            // dialog is up. RestoreCursor puts it back on OK or when the dialog hides.
            BufferCursor();

            dbmanager = SF_Resolver.Resolve<IDatabaseCommands>();
            cfgManager = SF_Resolver.Resolve<IConfigManager>();

            // Must be assigned before ApplyImage, which reads caller to decide whether to fetch
            // replacement image bytes.
            this.caller = caller;
            ApplyImage(image);
            this.warnBeforeCancel = warnBeforeCancel;
            List<string> langsShort = new List<string>();
            List<string> langsLong = new List<string>();

            // Fills two lists by ref that are paired by index. Each combo item shows the long name
            // and keeps the short code in Tag, which LanguageShort reads back. The item whose code
            // equals selectedLangShort starts selected.
            dbmanager.GetAllLanguages(ref langsShort, ref langsLong);
            for (int i = 0; i < langsLong.Count; i++)
            {
                this.cmbLanguage.Items.Add(new ComboBoxItem() { Content = langsLong[i], Tag = langsShort[i], IsSelected = langsShort[i] == selectedLangShort });
            }
            // A categoryId below 1 means use the last category from the configuration.
            // ValidateCategoryId falls back to 1 for unknown ids. For example, 0 with a stored 7
            // gives 7 if category 7 has a name, and 1 if it does not.
            if (categoryId < 1)
            {
                CategoryId = ValidateCategoryId(cfgManager.GetLastUsedCategoryId());
            }
            else
            {
                CategoryId = ValidateCategoryId(categoryId);
            }

            btnChangeCategory.Content = dbmanager.GetCategoryNameById(CategoryId);

            // Runs after CategoryId is set, because the proposed name is checked for collisions
            // within that category.
            FillInImageName(imageName, imageExists);

            // Created with the current category preselected. btnChangeCategory_Click reuses it.
            if (categoryWindow == null)
                categoryWindow = new CategoryWindow(CategoryTree.Documents, CategoryId, EditorType.Document);

            CrcsOfMergedImages = new Dictionary<string, List<string>>();
        }

        /// <summary>
        /// Enters the name for new image.
        /// </summary>
        /// <param name="sfImageInline">The sf image inline.</param>
        /// <param name="imageName">Name of the image.</param>
        /// <param name="selectedLangShort">The selected lang short.</param>
        /// <param name="categoryId">The category id.</param>
        /// <param name="imageExists">if set to <c>true</c> [image exists].</param>
        /// <param name="canSkip">if set to <c>true</c> [can skip].</param>
        /// <param name="warnBeforeCancel">if set to <c>true</c> [warn before cancel].</param>
        /// <param name="allowMerge">if set to <c>true</c> [allow merge].</param>
        public IEnterNameForNewImage NewEnterNameForNewImage(
            SFImageInline sfImageInline,
            string imageName,
            string selectedLangShort,
            int categoryId,
            bool imageExists,
            bool canSkip,
            bool warnBeforeCancel,
            bool allowMerge)
        {
            return new EnterNameForNewImage(
                sfImageInline,
                imageName,
                selectedLangShort,
                categoryId,
                imageExists,
                canSkip,
                warnBeforeCancel,
                null,
                allowMerge);
        }

        #endregion init

        #region public 
        #region name
        /// <summary>
        /// Fills the name of the in image.
        /// </summary>
        /// <param name="imageName">Name of the image.</param>
        /// <param name="imageExists">if set to <c>true</c> [image exists].</param>
        private void FillInImageName(string imageName, bool imageExists)
        {
            // The name is kept as a proposal only for a new image that came with a non-empty name;
            // otherwise it is cleared.
            if (!imageExists && !string.IsNullOrEmpty(imageName))
            {
                this.proposedImageName = imageName;
            }
            else
            {
                this.proposedImageName = null;
            }

            // An existing image shows its name unchanged. For a new image a free name is proposed;
            // with no proposal the text box keeps whatever text it already had.
            if (imageExists)
            {
                this.tbNewName.Text = imageName;
            }
            else
            {
                FillInProposedImageName();
            }
            tbNewName.Focus();
        }

        /// <summary>
        /// Fills the in proposed image name.
        /// </summary>
        private void FillInProposedImageName()
        {
            // After the user has typed in the box, proposedImageName is null, so a category change
            // no longer replaces the typed name.
            if (!string.IsNullOrEmpty(proposedImageName))
            {
                tbNewName.Text = GetNextUnusedImageName(proposedImageName, CategoryId);
            }
        }

        /// <summary>
        /// Validates the category id.
        /// </summary>
        /// <param name="categoryId">The category id.</param>
        /// <returns></returns>
        private int ValidateCategoryId(int categoryId)
        {
            // Accepts ids above -1 for which the database returns a category name. Anything else
            // falls back to category 1.
            if (categoryId > -1 && dbmanager.GetCategoryNameById(categoryId) != null)
            {
                return categoryId;
            }
            else
            {
                return 1;
            }
        }

        /// <summary>
        /// Gets the next unused image name.
        /// </summary>
        /// <param name="imageName">Name of the image.</param>
        /// <param name="categoryId">The category id.</param>
        /// <returns></returns>
        private string GetNextUnusedImageName(string imageName, int categoryId)
        {
            // The used names are fetched once for the starting name and category. Each loop pass
            // looks up the lower-cased candidate in that same list.
            List<string> usedNames = dbmanager.GetUsedPictureNames(imageName, categoryId);
            bool checkagain = false;

            // Trace: with "photo" and "photo(2)" used, "Photo" has no suffix and becomes
            // "Photo(2)". That name is still taken, so the regex raises it to "Photo(3)", which is
            // returned. A start of "Scan(4)" goes straight to "Scan(5)".
            while (usedNames.Contains(imageName.ToLower()))
            {
                if (checkagain || regexImageExtension.IsMatch(imageName))
                {
                    imageName = regexImageExtension.Replace(
                        imageName,
                        match =>
                        {
                            int num;
                            // If the digits do not parse as an Int32, the suffix is left as it is.
                            if (Int32.TryParse(match.Groups[1].Value, out num))
                            {
                                return String.Format("({0})", num + 1);
                            }
                            return match.Value;
                        });
                } 
                else
                {
                    // Appends "(2)" to a name without a number suffix. checkagain makes later
                    // passes raise that number.
                    imageName = String.Format("{0}(2)", imageName);
                    checkagain = true;
                }
            }

            return imageName;
        }
        #endregion name

        #region image

        /// <summary>
        /// Applies the image.
        /// </summary>
        /// <param name="image">The image.</param>
        private void ApplyImage(SFImageInline image)
        {
            // The unsupported flag and the image are stored first because the rest of this method
            // and the save path read them.
            this.unsupported = image.Unsupported;
            this.image = image;

            // Images that are not file based are previewed from their bitmap, unless unsupported,
            // in which case the merge preview area shows a notice instead.
            if (!image.IsFileBased)
            {
                if (!unsupported)
                {
                    image1.Source = image.bitmapImage;
                }
                else
                {
                    ShowUnsupportedImageMessage();
                }

                // With a caller, replacement original bytes are fetched by CRC: through the
                // unknown-image lookup for unsupported images and through the metafile lookup
                // otherwise. They are applied only when a match is found.
                if (caller != null)
                {
                    SFImageInline imageNew = null;
                    if (unsupported)
                    {
                        imageNew = caller.GetUnknownDOCXImageByCrc(image.CRC32);
                    }
                    else
                    {
                        imageNew = caller.GetUnknownDOCXMetafileByCrc(image.CRC32);
                    }

                    if (imageNew != null)
                    {
                        this.image.OverwriteImageBytesOriginal(imageNew.ImageBytesOriginal);
                    }
                }//if
            }
            else if (image.PictureId <= 0)
            {
                image1.Source = image.GetFileBasedPreviewImage();
            }
            else
            {
                image1.Source = SFImageInline.GetPreview(image.PictureId);
            }
        }

        /// <summary>
        /// Resets the named image dialog.
        /// </summary>
        /// <param name="image">The image.</param>
        public void Reset(SFImageInline image)
        {
            
            // Resets with an empty name for a new image, so no name is proposed and the text box
            // keeps its current text.
            Reset(image, string.Empty, false);
        }

        /// <summary>
        /// Resets the named image dialog.
        /// </summary>
        /// <param name="image">The image.</param>
        /// <param name="imageName">Name of the image.</param>
        /// <param name="imageExists">if set to <c>true</c> [image exists].</param>
        public void Reset(SFImageInline image, string imageName, bool imageExists)
        {
            // Reset prepares a hidden instance for the next image. If merge mode is on it is
            // switched off first, which stores the current size as the merge size and restores the
            // normal size. The result goes back to Cancelled before the new image is applied.
            BufferCursor();
            if (GridDatabaseImages.IsEnabled)
            {
                ToggleMerge(null, null);
            }
            FillInImageName(imageName, imageExists);
            MyDialogResult = EnterImageNameResult.Cancelled;
            pictureWithThatNameExists = false;

            ApplyImage(image);
        }

        /// <summary>
        /// Buffers the cursor.
        /// </summary>
        private void BufferCursor()
        {
            // Mouse.OverrideCursor must be changed on the UI thread. When this is called from a
            // non-STA thread, such as the save worker, it calls itself again synchronously through
            // the application dispatcher and returns.
            if (Thread.CurrentThread.GetApartmentState() != ApartmentState.STA)
            {
                Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, new Action(() =>
                    {
                        BufferCursor();
                    }));
                return;
            }
            // A cursor is saved only when an override is active, so an earlier saved cursor is
            // kept if none is set now.
            if (Mouse.OverrideCursor != null)
            {
                bufferCursor = Mouse.OverrideCursor;
                Mouse.OverrideCursor = null;
            }
        }

        /// <summary>
        /// Restores the cursor.
        /// </summary>
        private void RestoreCursor()
        {
            // Same thread hop as BufferCursor, for restoring from a non-STA thread.
            if (Thread.CurrentThread.GetApartmentState() != ApartmentState.STA)
            {
                Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, new Action(() =>
                {
                    RestoreCursor();
                }));
                return;
            }
            // bufferCursor is not cleared after use, so every later restore applies the same
            // cursor again.
            if (bufferCursor != null)
            {
                Mouse.OverrideCursor = bufferCursor;
            }
        }
        #endregion image

        #region get region
        /// <summary>
        /// Set by Confirm from the image name, or by callers through the public setter.
        /// </summary>
        string currentImageName;

        /// <summary>
        /// Gets the name of the image.
        /// </summary>
        /// <value>
        /// The name of the image.
        /// </value>
        public string ImageName
        {
            get { return currentImageName; }
            set { currentImageName = value; }
        }

        int currentCategoryId;

        /// <summary>
        /// Gets the category id.
        /// </summary>
        /// <value>
        /// The category id.
        /// </value>
        public int CategoryId
        {
            get { return currentCategoryId; }
            private set { currentCategoryId = value; }
        }
        /// <summary>
        /// Id of the database picture whose name collided, set when the worker offers to overwrite
        /// it.
        /// </summary>
        int foundPictureId;

        /// <summary>
        /// Gets the existing picture id.
        /// </summary>
        /// <value>
        /// The existing picture id.
        /// </value>
        public int ExistingPictureId
        {
            get { return foundPictureId; }
            private set { foundPictureId = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [show error too big].
        /// </summary>
        /// <value>
        /// <c>true</c> if [show error too big]; otherwise, <c>false</c>.
        /// </value>
        public bool ShowErrorTooBig
        {
            // Only stored and returned in this class.
            get
            {
                return showErrorTooBig;
            }
            set
            {
                showErrorTooBig = value;
            }
        }
        #endregion get region

        #region set region

        /// <summary>
        /// Gets or sets a value indicating whether [image name fixed].
        /// </summary>
        /// <value>
        /// <c>true</c> if [image name fixed]; otherwise, <c>false</c>.
        /// </value>
        public bool ImageNameFixed
        {
            get
            {
                return this.imageNameFixed;
            }
            // Fixing the name also disables the text box. The save worker offers an overwrite when
            // both the name and the category are fixed.
            set
            {
                imageNameFixed = value;
                tbNewName.IsEnabled = !value;
            }
        }
        private bool imageNameFixed;

        /// <summary>
        /// Gets the language short.
        /// </summary>
        /// <value>
        /// The language short.
        /// </value>
        public string LanguageShort
        {
            get
            {
                // Reads the Tag set in the constructor, and returns an empty string when no item
                // is selected. It reads a control, so the worker uses the asyncLanguageShort copy
                // instead.
                if (cmbLanguage.SelectedItem is ComboBoxItem)
                {
                    return (cmbLanguage.SelectedItem as ComboBoxItem).Tag as string;
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// Gets the language long.
        /// </summary>
        /// <value>
        /// The language long.
        /// </value>
        public string LanguageLong
        {
            get
            {
                // Returns the displayed long name of the selected item, or an empty string when
                // nothing is selected.
                if (cmbLanguage.SelectedItem is ComboBoxItem)
                {
                    return (cmbLanguage.SelectedItem as ComboBoxItem).Content as string;
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [language short fixed].
        /// </summary>
        /// <value>
        /// <c>true</c> if [language short fixed]; otherwise, <c>false</c>.
        /// </value>
        public bool LanguageShortFixed
        {
            // Has no field of its own: it is the inverse of the combo box's IsEnabled.
            get
            {
                return !cmbLanguage.IsEnabled;
            }
            set
            {
                cmbLanguage.IsEnabled = !value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [category id fixed].
        /// </summary>
        /// <value>
        /// <c>true</c> if [category id fixed]; otherwise, <c>false</c>.
        /// </value>
        public bool CategoryIdFixed
        {
            get
            {
                return categoryIdFixed;
            }
            set
            {
                // Fixing the category also disables the category button.
                categoryIdFixed = value;
                btnChangeCategory.IsEnabled = !value;
            }
        }
        private bool categoryIdFixed;

        EnterImageNameResult myDialogResult;

        /// <summary>
        /// Gets the result.
        /// </summary>
        /// <value>
        /// The result.
        /// </value>
        public EnterImageNameResult MyDialogResult
        {
            get { return myDialogResult; }
            private set { myDialogResult = value; }
        }
        /// <summary>
        /// Gets my dialog result.
        /// </summary>
        /// <returns></returns>
        public EnterImageNameResult GetMyDialogResult()
        {
            return this.MyDialogResult;
        }

        #endregion

        #endregion public

        #region properties

        /// <summary>
        /// Copies of control values taken on the UI thread before the save worker starts, because
        /// the worker cannot read the controls.
        /// </summary>
        object cmbLanguage_SelectedItem;
        string tbNewName_Text;
        string asyncLanguageShort;

        /// <summary>
        /// Created the first time the merge panel is filled and reused afterwards.
        /// </summary>
        DatabaseTreeViewBuilder<PictureNode> treeBuilder;

        /// <summary>
        /// One-shot timer that scrolls the tree after it has been built.
        /// </summary>
        DispatcherTimer scrollTimer; 
        #endregion properties

        #region Events
        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            // Stops when the license warning reports that it was shown.
            if (UCLicenseWarning.ShowWarnWindowIfNecessary(true, true))
            {
                return;
            }
            // A selected language and a non-empty name are both required; otherwise the no-name
            // message is shown.
            if (cmbLanguage.SelectedItem != null && !String.IsNullOrEmpty(tbNewName.Text))
            {
                // Clicks are ignored while a save is already running.
                if(bgwSaveImage == null || !bgwSaveImage.IsBusy)
                {
                    cmbLanguage_SelectedItem = cmbLanguage.SelectedItem;
                    tbNewName_Text = tbNewName.Text;
                    // Text set through code can be longer than the box's MaxLength, so the length
                    // is checked before saving.
                    if(tbNewName_Text.Length > tbNewName.MaxLength)
                    {
                        MessageBoxImage msgImage = MessageBoxImage.Asterisk;
                        FGMessageBox.Show(string.Format(SharedTextResources.EnterNameForNewImage_NameTooLong_Format, tbNewName.MaxLength), null, MessageBoxButton.OK, msgImage, MessageBoxResult.OK);
                        return;
                    }
                    // The cursor and both flags are reset before each run, so a completion acts
                    // only on what this run decided.
                    RestoreCursor();
                    asyncLanguageShort = LanguageShort;
                    needsConfirm = false;
                    needsCancel = false;
                    image.Freeze();

                    // A new worker is made for every run. Disabling the window blocks input until
                    // bgwSaveImage_Completed enables it again.
                    bgwSaveImage = new BackgroundWorker();
                    bgwSaveImage.DoWork += new DoWorkEventHandler(bgwSaveImage_DoWork);
                    bgwSaveImage.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bgwSaveImage_Completed);
                    bgwSaveImage.RunWorkerAsync();
                    IsEnabled = false;
                }
            }
            else
            {
                MessageBoxImage msgImage = MessageBoxImage.Asterisk;
                FGMessageBox.Show(SharedTextResources.EnterNameForNewImage_NoName, null, MessageBoxButton.OK, msgImage, MessageBoxResult.OK);
            }
        }

        /// <summary>
        /// Runs on the UI thread, because the worker was started from it. Exceptions from DoWork
        /// arrive in e.Error: a packet-size database error gets the too-big message, and anything
        /// else gets the generic one.
        /// </summary>
        private void bgwSaveImage_Completed(object sender, RunWorkerCompletedEventArgs e)
        {
            IsEnabled = true;
            if (e.Error != null)
            {
                SFDatabaseException dbEx = e.Error as SFDatabaseException;
                if (dbEx != null && dbEx.Type == SFDBExceptionType.MaxAllowedPacketExceeded)
                    FGMessageBox.Show(SharedTextResources.EnterNameForNewImage_msgImageTooBigForDatabase);
                else
                    FGMessageBox.Show(SharedTextResources.Message_UnknownErrorPleaseInformUs, null,
                                        MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
                return;
            }
            // If neither flag is set, for example when the name was taken, the window stays open
            // for another try.
            if (needsCancel)
            {
                Cancel(cancelDialogResult);
            }
            else if (needsConfirm)
            {
                Confirm();
            }
        }

        /// <summary>
        /// Runs on a worker thread. Message boxes are shown through Dispatcher.Invoke, which blocks
        /// this thread until the box is closed.
        /// </summary>
        private void bgwSaveImage_DoWork(object sender, DoWorkEventArgs e)
        {
            image.Name = tbNewName_Text;
            
            // With a caller, a name already used in another language of this category is refused.
            // Both flags stay false, so the dialog stays open.
            if(caller != null && image.isImageExistingInOtherLanguage(CategoryId, tbNewName_Text))
            {
                Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, new Action(() =>
                {
                    string str = string.Format(SharedTextResources.EnterNameForNewImage_msgImageNameTakenInCategory1_Format, tbNewName_Text);
                    FGMessageBox.Show(str, SharedTextResources.EnterNameForNewImage_msgImageNameTakenInCategory1_Format_Title, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                }));
                BufferCursor();
                return;
            }

            int existingPictureId;
            string name, existingLanguageShort;
            int existingCategoryId;
            int existingDbPictureId;
            bool existsInOtherCategoryOrLanguage;
            // Outcomes in order: inserted, then confirm. Found in another category or language,
            // then cancel with ImageFound. Image content not in the database but the name taken
            // (existingPictureId above 0), then an overwrite prompt or an error. Any other case
            // ends in the already-exists branch below.
            bool success = image.TryAddToDB(asyncLanguageShort, CategoryId, out existingPictureId, out name, 
                out existingCategoryId, out existingLanguageShort, out existsInOtherCategoryOrLanguage);

            if (success)
            {
                needsConfirm = true;
            }
            else if (existsInOtherCategoryOrLanguage)
            {
                needsCancel = true;
                cancelDialogResult = EnterImageNameResult.ImageFound;
            }
            else if (!image.existsInDB(out existingDbPictureId, out name, 
                out existingCategoryId, out existingLanguageShort) && existingPictureId > 0)
            {
                // An overwrite is offered only with a caller, or when both the name and the
                // category are fixed. Yes overwrites the picture and confirms, No cancels with
                // AnotherImage, and Cancel cancels with Cancelled.
                if ((caller != null) || (ImageNameFixed && CategoryIdFixed))
                {//ask if existing image should be overwritten
                    this.ExistingPictureId = existingPictureId;
                    pictureWithThatNameExists = true;
                    MessageBoxResult msgResult = MessageBoxResult.None;
                    Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, new Action(() =>
                    {
                        msgResult = FGMessageBox.Show(string.Format(SharedTextResources.EnterNameForNewImage_msgImageNameTakenInCategory2_Format, this.tbNewName_Text, this.btnChangeCategory.Content, this.LanguageLong),
                            SharedTextResources.EnterNameForNewImage_msgImageNameTakenInCategory2_Format_Title,
                            MessageBoxButton.YesNoCancel, MessageBoxImage.None);
                    }));
                    switch (msgResult)
                    {
                        case MessageBoxResult.Cancel:
                            needsCancel = true;
                            cancelDialogResult = EnterImageNameResult.Cancelled;
                            break;
                        case MessageBoxResult.No:
                            needsCancel = true;
                            cancelDialogResult = EnterImageNameResult.AnotherImage;
                            break;
                        case MessageBoxResult.Yes:
                            image.OverwriteExistingPictureInDB(existingPictureId);
                            needsConfirm = true;
                            break;
                    }
                }
                else
                {
                    // Without the right to overwrite, the user is only told the name is taken. The
                    // flags stay false, so the dialog remains open for a new name.
                    Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, new Action(() =>
                    {
                        string str = string.Format(SharedTextResources.EnterNameForNewImage_msgImageNameTakenInCategory3_Format, tbNewName_Text, btnChangeCategory.Content, LanguageLong);

                        FGMessageBox.Show(str, SharedTextResources.EnterNameForNewImage_msgImageNameTakenInCategory1_Format_Title, MessageBoxButton.OK, MessageBoxImage.Exclamation);


                        BufferCursor();
                    }));
                }
            }//existinPictureId > -1 = image in db
            else
            {
                // The image content already exists: the message names the stored picture, its long
                // language name and its category path. The path falls back to the "unknown" text
                // when the category is not found.
                CategoryHelper<PictureNode> helper = new CategoryHelper<PictureNode>();
                helper.UpdateCategoryTree(null, null, null, null, null);
                string existingName = SharedTextResources.unknown;
                CategoryNode existingCategory;
                if (helper.TryGetCategory(existingCategoryId, out existingCategory))
                {
                    existingName = existingCategory.Path;
                }
                string existingLanguageLong = dbmanager.GetLanguageLong(existingLanguageShort);
                MessageBoxImage msgImage = MessageBoxImage.Error;
                Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, new Action(() =>
                {
                    FGMessageBox.Show(string.Format(SharedTextResources.EnterNameForNewImage_msgImageUploadalreadyExists_Format, name, existingLanguageLong, existingName),
                        SharedTextResources.EnterNameForNewImage_msgImageUploadalreadyExists_Format_Title,
                        MessageBoxButton.OK, msgImage, MessageBoxResult.OK);
                }));
                needsCancel = true;
                cancelDialogResult = EnterImageNameResult.ImageFound;
            }
        }

        /// <summary>
        /// Sets the name of the image.
        /// </summary>
        /// <param name="name">The name.</param>
        public void setImageName(string name)
        {
            // Changes only the text box; any name proposal is kept.
            tbNewName.Text = name;
        }
        private void Confirm()
        {
            // The name comes from the image, which the save worker or MergeImageConfirm has
            // already set.
            this.ImageName = image.Name;
            this.MyDialogResult = EnterImageNameResult.Ok;
            // Close goes through Window_Closing, which normally hides the window instead of
            // destroying it.
            this.Close();
        }
        private void Cancel(EnterImageNameResult result)
        {
            this.MyDialogResult = result;
            this.Close();
        }
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            Cancel(EnterImageNameResult.Cancelled);
        }
        private bool WarnUserBeforeCancelIfNecessary()
        {
            // Returns true when hiding may go ahead. It prompts only when the result is still
            // Cancelled and warnBeforeCancel is set; then only Yes allows it. Results Ok,
            // ImageFound or AnotherImage never prompt.
            return !(this.MyDialogResult == EnterImageNameResult.Cancelled && warnBeforeCancel) ||
                (DisplayCancelWarning() == MessageBoxResult.Yes);
        }
        private static MessageBoxResult DisplayCancelWarning()
        {
            MessageBoxButton msgButton = MessageBoxButton.YesNo;
            MessageBoxImage msgImage = MessageBoxImage.Exclamation;
            return FGMessageBox.Show(SharedTextResources.Message_ConfirmCancelSaving, SharedTextResources.Message_ConfirmCancelHeader,
                msgButton, msgImage, MessageBoxResult.OK);
        }
        private void btnSkip_Click(object sender, RoutedEventArgs e)
        {
            Cancel(EnterImageNameResult.AnotherImage);
        }

        private void newNameTextBlock_KeyDown(object sender, KeyEventArgs e)
        {
            // Return acts like OK, with a null sender and null arguments.
            if (e.Key == Key.Return)
            {
                btnOk_Click(null, null);
            }
            else
            {
                // Any other key marks the name as edited, so later category changes do not
                // overwrite it.
                proposedImageName = null;
            }
        }

        /// <summary>
        /// Release this instance. Window will be closed afterwards automatically.
        /// </summary>
        public void Release()
        {
            released = true;
        }

        /// <summary>
        /// Releases window for closing, then closes window.
        /// </summary>
        public void ReleaseAndClose()
        {
            Release();
            Close();
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // Closing is refused while either worker is running, so their completion handlers
            // still find the window.
            if ((this.bgwSaveImage != null && this.bgwSaveImage.IsBusy)
                || (this.bgwUseDocumentImage != null && this.bgwUseDocumentImage.IsBusy))
            {
                e.Cancel = true;
                return;
            }
            else if (!released && WarnUserBeforeCancelIfNecessary())
            {
                RestoreCursor();
                e.Cancel = true;
                this.Visibility = Visibility.Hidden;
            }
            else if (released)
            {
                categoryWindow.Release();
                categoryWindow.Close();
            }
            else
            {
                // The cancel warning was declined, so the dialog stays visible.
                e.Cancel = true;
            }
        }
        private void btnChangeCategory_Click(object sender, RoutedEventArgs e)
        {
            // Recreates the picker if it is missing; otherwise the one from the constructor is
            // reused.
            if (this.categoryWindow == null)
            {
                categoryWindow = new CategoryWindow(CategoryTree.Documents, CategoryId, EditorType.Document);
            }
            categoryWindow.ShowDialog();
            // Only an accepted pick changes the category. The name is then proposed again for the
            // new category, unless the user has edited it.
            if (categoryWindow.MyDialogResult)
            {
                btnChangeCategory.Content = categoryWindow.CategoryName;
                CategoryId = categoryWindow.CategoryId;
                FillInProposedImageName();
            }
        }
        private void Window_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            tbNewName.Focus();
        }

        /// <summary>
        /// GridDatabaseImages.IsEnabled is the merge-mode flag. Switching off saves the current
        /// size as the merge size, so merge mode reopens at the size the user last gave it. It
        /// starts at 484 by 720.
        /// </summary>
        private void ToggleMerge(object sender, RoutedEventArgs e)
        {
            bool enableMerge;
            if (!GridDatabaseImages.IsEnabled)
            {
                GridDatabaseImages.IsEnabled = enableMerge = true;
            }
            else
            {
                GridDatabaseImages.IsEnabled = enableMerge = false;
                this.mergeHeight = this.Height;
                this.mergeWidth = this.Width;
            }

            this.Height = enableMerge ? this.mergeHeight : normalHeight;
            this.Width = enableMerge ? this.mergeWidth : normalWidth;
            this.ResizeMode = enableMerge ? ResizeMode.CanResizeWithGrip : ResizeMode.NoResize;
            Visibility sameWithMergeOn = enableMerge ? Visibility.Visible : Visibility.Collapsed;
            Visibility sameWithMergeOff = !enableMerge ? Visibility.Visible : Visibility.Collapsed;

            // The database column takes the remaining width in merge mode and collapses to auto
            // width otherwise.
            ColumnDatabaseImages.Width = enableMerge ? new GridLength(1, GridUnitType.Star) : new GridLength(0, GridUnitType.Auto);
            // Merge-only controls are shown, and OK, Cancel and merge are hidden, or the reverse.
            GridDatabaseImages.Visibility = btnCancelMergeImages.Visibility =
                GridUseDocumentImage.Visibility = sameWithMergeOn;
            btnOk.Visibility = btnCancel.Visibility = btnMergeImages.Visibility = sameWithMergeOff;

            // The name and category cannot be changed while merging.
            tbNewName.IsEnabled = btnChangeCategory.IsEnabled = !enableMerge;

            UpdateDatabasePictures();
        }

        #region database images

        /// <summary>
        /// Does nothing unless merge mode is on. It also runs on every language change, so the tree
        /// lists pictures for the selected language.
        /// </summary>
        private void UpdateDatabasePictures()
        {
            if (GridDatabaseImages.IsEnabled)
            {
                // The tree builder is made once. Its item events put back the remembered selection
                // as nodes are added.
                if (treeBuilder == null)
                {
                    var helper = new CategoryHelper<PictureNode>();
                    treeBuilder = new DatabaseTreeViewBuilder<PictureNode>(
                        imageTreeView, 
                        helper, 
                        null, 
                        null,
                        null,
                        null,
                        null,
                        null,
                        null,
                        null,
                        null,
                        null,
                        null,
                        true
                        );
                    treeBuilder.ItemAdded += new EventHandler<DatabaseTreeViewBuilder<PictureNode>.ItemEventArgs<PictureNode>>(treeBuilder_ItemAdded);
                    treeBuilder.CategoryItemAdded += new EventHandler<DatabaseTreeViewBuilder<PictureNode>.CategoryEventArgs>(treeBuilder_CategoryItemAdded);
                }
                // Called with a null sender so the remembered selection is not overwritten before
                // the rebuild. It also refreshes the preview and the buttons.
                ExistingImageChanged(null, null);
                treeBuilder.BuildTree(true, LanguageShort, null, null, null, null, true);

                // After each build the timer fires once after 300 ms to scroll to the selection or
                // to the first item.
                if (scrollTimer == null)
                {
                    scrollTimer = new DispatcherTimer();
                    scrollTimer.Interval = TimeSpan.FromMilliseconds(300);
                    scrollTimer.Tick += new EventHandler(scrollTimer_Tick);
                }
                scrollTimer.IsEnabled = true;
                
            }
        }
        /// <summary>
        /// -1 means no remembered selection. selectedDbNodeIsImage tells whether the id is a
        /// picture set id or a category id.
        /// </summary>
        private int selectedDbNodeId = -1;
        private bool selectedDbNodeIsImage = true;

        void scrollTimer_Tick(object sender, EventArgs e)
        {
            scrollTimer.IsEnabled = false;
            imageTreeView.ScrollToSelectedItemOrFirstItem();
        }

        void treeBuilder_ItemAdded(object sender, DatabaseTreeViewBuilder<PictureNode>.ItemEventArgs<PictureNode> e)
        {
            RestoreSelection(e.Item, e.TreeViewItem);
        }

        private void treeBuilder_CategoryItemAdded(object sender, DatabaseTreeViewBuilder<PictureNode>.CategoryEventArgs e)
        {
            RestoreSelection(e.Category, e.TreeViewItem);
        }

        /// <summary>
        /// Tree selection handler; only real tree events with items remember the selection. A
        /// picture in another language shows a notice and disables both "use" buttons, which always
        /// share the same state.
        /// </summary>
        private void ExistingImageChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            PictureNode selectedPicture = GetSelectedPicture(sender != null && imageTreeView.Items.Count > 0);
            bool newEnabled = selectedPicture != null;
            if (newEnabled)
            {
                if (selectedPicture.LangShort == LanguageShort)
                {
                    HideMessage();
                    databaseImage.Source = SFImageInline.GetPreview(selectedPicture.Id);
                }
                else
                {
                    ShowNoImageForLanguageMessage();
                    newEnabled = false;
                }
            }
            else
            {
                ShowNoImageChoosenMessage();
            }
            btnUseDatabaseImage.IsEnabled = btnUseDocumentImage.IsEnabled = newEnabled;
        }

        private void ShowNoImageForLanguageMessage()
        {
            databaseImage.Source = null;
            tbPreviewText.Text = SharedTextResources.UCPictureLanguage_NoImageForThisLanguage;
            PreviewGrid.Visibility = Visibility.Visible;
        }

        private void ShowNoImageChoosenMessage()
        {
            databaseImage.Source = null;
            tbPreviewText.Text = SharedTextResources.UCPictureLanguage_NoImageChoosenPart1;
            PreviewGrid.Visibility = Visibility.Visible;
        }

        private void HideMessage()
        {
            PreviewGrid.Visibility = Visibility.Collapsed;
        }

        private void ShowUnsupportedImageMessage()
        {
            databaseImage.Source = null;
            tbPreviewText.Text = SharedTextResources.UCPictureLanguage_UnsupportedImage;
            PreviewGrid.Visibility = Visibility.Visible;
        }
        /// <summary>
        /// Returns null when nothing is selected or the selection is a category.
        /// </summary>
        private PictureNode GetSelectedPicture(bool bufferSelection)
        {
            PictureNode result = treeBuilder.GetNode<PictureNode>(imageTreeView.SelectedItem as TreeViewItemMultiSelect);
            if (bufferSelection)
            {
                BufferSelectedDbNode(result);
            }
            return result;
        }

        /// <summary>
        /// A picture is remembered by its PictureSetId, a category by its Id, and no selection by
        /// -1. RestoreSelection compares against these values.
        /// </summary>
        private void BufferSelectedDbNode(PictureNode node)
        {
            if (node != null)
            {
                this.selectedDbNodeIsImage = true;
                this.selectedDbNodeId = node.PictureSetId;
            }
            else
            {
                CategoryNode category = treeBuilder.GetNode<CategoryNode>(imageTreeView.SelectedItem as TreeViewItemMultiSelect);
                if (category != null)
                {
                    this.selectedDbNodeIsImage = false;
                    this.selectedDbNodeId = category.Id;
                }
                else
                {
                    this.selectedDbNodeId = -1;
                }
            }
        }
        
        /// <summary>
        /// Called for each node the builder adds. The matching node is selected and the preview
        /// refreshed, so the selection survives a rebuild.
        /// </summary>
        private void RestoreSelection(DatabaseNode node, TreeViewItemMultiSelect item)
        {
            PictureNode pictureNode = node as PictureNode;
            CategoryNode categoryNode = node as CategoryNode;
            if ((pictureNode != null && selectedDbNodeIsImage && selectedDbNodeId == pictureNode.PictureSetId)
                || (categoryNode != null && !selectedDbNodeIsImage && selectedDbNodeId == categoryNode.Id))
            {
                item.IsSelected = true;
                ExistingImageChanged(null, null);
            }
        }
        
        #endregion database images

        #region merge settings
        /// <summary>
        /// Starting merge-mode size. ToggleMerge overwrites it with the user's size when merge mode
        /// is switched off.
        /// </summary>
        double mergeHeight = 484;
        double mergeWidth = 720;
        #endregion

        private void cmbLanguage_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            UpdateDatabasePictures();
        }

        private void btnUseDatabaseImage_Click(object sender, RoutedEventArgs e)
        {
            MergeImageConfirm(false);
        }

        private void btnUseDocumentImage_Click(object sender, RoutedEventArgs e)
        {
            MergeImageConfirm(true);
        }

        /// <summary>
        /// The overwrite runs through Dispatcher.Invoke, so it executes on the UI thread while this
        /// thread waits. Database exceptions are handled there and set bgwDocImgError; other
        /// exceptions come back through Invoke into e.Error.
        /// </summary>
        private void bgwUseDocumentImage_DoWork(object sender, DoWorkEventArgs e)
        {
            if (this.dbPictureId > -1)
            {
                this.Dispatcher.Invoke(DispatcherPriority.Normal, (ThreadStart)delegate
                {
                    try
                    {
                        this.image.OverwriteExistingPictureInDB(this.dbPictureId);
                    }
                    catch (SFDatabaseException ex)
                    {
                        Console.WriteLine("SFDatabaseException: {0}\r\n\r\n{1}\r\n\r\nInner Exception\r\n{2}", ex.Type, ex, ex.InnerException);
                        switch (ex.Type)
                        {
                            case SFDBExceptionType.MaxAllowedPacketExceeded:
                                FGMessageBox.Show(SharedTextResources.EnterNameForNewImage_msgImageTooBigForDatabase);
                                break;
                            default:
                                MessageBoxImage msgImage = MessageBoxImage.Error;
                                FGMessageBox.Show(SharedTextResources.Message_UnknownErrorPleaseInformUs, null,
                                                    MessageBoxButton.OK, msgImage, MessageBoxResult.OK);
                                break;
                        }
                        bgwDocImgError = true;
                    }
                });
            }
        }

        /// <summary>
        /// Re-enables the window and rethrows other exceptions. It confirms only when the overwrite
        /// succeeded.
        /// </summary>
        private void bgwUseDocumentImage_Completed(object sender, RunWorkerCompletedEventArgs e)
        {
            IsEnabled = true;
            if (e.Error != null)
            {
                throw e.Error;
            }
            if(!bgwDocImgError)
                Confirm();
        }
        
        /// <summary>
        /// The image takes over the selected picture's id, set id and name. With document data, a
        /// worker overwrites that picture and confirms. Otherwise the CRC link is recorded and the
        /// dialog confirms at once.
        /// </summary>
        private void MergeImageConfirm(bool useDocumentImageData)
        {
            if (ColumnDatabaseImages.IsEnabled)
            {
                columnDatabaseImageEnabledBackground = false;
                PictureNode selectedPicture = GetSelectedPicture(false);
                if (selectedPicture != null)
                {
                    image.PictureId = selectedPicture.Id;
                    image.PictureSetId = selectedPicture.PictureSetId;
                    image.Name = selectedPicture.Name;
                    if(useDocumentImageData)
                    {
                        useDocumentImageDataInBgw(image.PictureId);
                    }
                    else
                    {
                        // Key is the database picture's CRC and the value lists the merged
                        // document CRCs. For example, merging document images X and then Y onto
                        // picture A gives A mapped to X and Y.
                        if (!CrcsOfMergedImages.ContainsKey(selectedPicture.Crc32))
                        {
                            CrcsOfMergedImages[selectedPicture.Crc32] = new List<string>();
                        }
                        CrcsOfMergedImages[selectedPicture.Crc32].Add(image.CRC32);
                        Confirm();
                    }

                }
            }
        }

        private void useDocumentImageDataInBgw(int pictureId)
        {
            // Ignored while a run is busy. The error flag is cleared per run, and the window stays
            // disabled until completion.
            if (bgwUseDocumentImage == null || !bgwUseDocumentImage.IsBusy)
            {
                dbPictureId = pictureId;
                bgwDocImgError = false;
                bgwUseDocumentImage = new BackgroundWorker();
                bgwUseDocumentImage.DoWork += new DoWorkEventHandler(bgwUseDocumentImage_DoWork);
                bgwUseDocumentImage.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bgwUseDocumentImage_Completed);
                bgwUseDocumentImage.RunWorkerAsync();
                IsEnabled = false;
            }
        }
        #endregion Events
    }
}
