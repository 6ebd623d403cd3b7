/*
 * Shows a modal licensing dialog that does one of two jobs: it checks and updates a stored trial
 * key, or it collects a customer name and serial number. The constructor lays out the window from
 * its two flags. Unless only a number is to be entered, it then reads the stored key through the
 * getter delegate, works out the days left and writes a new key back through the update delegate.
 * That check can set TerminateStart, and ShowNumberWindow then returns false without opening the
 * dialog. Entering a number raises regLic, whose handlers read LicNr and CuName and may cancel to
 * keep the dialog open.
 */
using System;
using System.Windows;
using System.Windows.Navigation;
using System.Diagnostics;
using System.Windows.Media.Imaging;
using System.ComponentModel;

namespace SingleFeeder
{
    /// <summary>
    /// Interaction logic for NumberWindow.xaml
    /// </summary>
    public partial class NumberWindow : Window
    {
        #region attributes
        /// <summary>
        /// Delegate type for callers that supply a key string, used both for the stored trial key
        /// and for an optional number to prefill.
        /// </summary>
        public delegate string GetINumberDelegate();
        private GetINumberDelegate getINumber;
        /// <summary>
        /// Callback that stores a changed key; its bool result is not read here.
        /// </summary>
        public delegate bool UpdateINumberDelegate(string newINumber);
        private UpdateINumberDelegate updateINumberDelegate;

        /// <summary>
        /// Optional; when non-null the layout switches to upgrade texts, and in number-only mode
        /// its result fills tbNumber.
        /// </summary>
        private GetINumberDelegate getNumber;

        /// <summary>
        /// Trial length in days; the remaining days are this value minus the whole days elapsed
        /// since the date read from the key.
        /// </summary>
        private const int TrialPeriod = 90;
        /// <summary>
        /// When false, the layout collapses the text boxes and the full-start button and sizes the
        /// window to its content.
        /// </summary>
        private bool parentIsSFMain;

        private bool insertNumberOnly;

        private string licNr;
        private string cuName;
        
        /// <summary>
        /// Set during the trial check when the key is unusable or dated in the future;
        /// ShowNumberWindow then skips the dialog.
        /// </summary>
        private bool terminateStart = false;
        #endregion

        #region events/delegates
        /// <summary>
        /// Raised by the full-start button after its input is validated; a handler that sets Cancel
        /// keeps the dialog open.
        /// </summary>
        public event EventHandler<CancelEventArgs> regLic;
        #endregion

        #region properties
        public string LicNr
        {
            get { return licNr; }
            private set { licNr = value; }
        }

        public string CuName
        {
            get { return cuName; }
            set { cuName = value; }
        }

        public bool TerminateStart
        {
            get { return terminateStart; }
            private set { terminateStart = value; }
        }
        #endregion


        public NumberWindow(
            bool parentIsSFMain, 
            bool insertNumberOnly,
            GetINumberDelegate getINumber,
            UpdateINumberDelegate updateINumberDelegate,
            
            GetINumberDelegate getNumberDelegate = null)
        {
            InitializeComponent();
            hyperlinkDemo.NavigateUri = new Uri(SharedTextResources.NavigateUriDemo);
            
            this.parentIsSFMain = parentIsSFMain;
            this.insertNumberOnly = insertNumberOnly;

            // Layout runs before the trial check so that TrialIsExpired can override the
            // visibility it sets.
            InitializeWindowLayout(getNumberDelegate != null);

            Icon = BitmapFrame.Create(new Uri("pack://application:,,,/SharedControls;component/Images/logo.ico", UriKind.RelativeOrAbsolute));

            this.getINumber = getINumber;
            this.updateINumberDelegate = updateINumberDelegate;

            this.getNumber = getNumberDelegate;
            // The trial check runs only in full mode; number-only mode never reads or writes the
            // stored key.
            if (!insertNumberOnly)
            {
                CheckRemainingTrialDays();
            }
            else if (getNumber != null)
            {
                tbNumber.Text = getNumber();
            }
        }

        /// <summary>
        /// Arranges the layout of the window.
        /// </summary>
        private void InitializeWindowLayout(bool upgrade)
        {
            if (parentIsSFMain)
            {
                btnStartTrial.Focus();

                if (insertNumberOnly)
                {
                    this.Title = SharedTextResources.NumberWindow_title_numberOnly;
                    tb1.Text = upgrade ? SharedTextResources.NumberWindow_tb1_upgrade : SharedTextResources.NumberWindow_tb1_numberOnly;
                    tb2.Visibility = Visibility.Collapsed;
                    btnStartTrial.Visibility = Visibility.Collapsed;
                    btnStartFull.Content = upgrade ? SharedTextResources.NumberWindow_btnStart_upgrade : SharedTextResources.NumberWindow_btnStart_numberOnly;
                    tb3.Text = upgrade ? SharedTextResources.NumberWindow_tb3_upgrade : SharedTextResources.NumberWindow_tb3_numberOnly;
                    tbDemo.Visibility = upgrade ? Visibility.Collapsed : Visibility.Visible;

                    FocusTbCustomerName();
                }
                else
                {
                    tbDemo.Visibility = Visibility.Collapsed;
                }
            }
            else
            {
                btnStartFull.Visibility = grdTextBoxes.Visibility = tbDemo.Visibility = Visibility.Collapsed;
                rowTextBoxes.Height = GridLength.Auto;
                ResizeMode = System.Windows.ResizeMode.NoResize;
                MinHeight = 0;
                SizeToContent = SizeToContent.Height;
                tb3.Text = SharedTextResources.NumberWindow_tb3Ext;
            }
        }

        /// <summary>
        /// Called by the contructor. Updates the the number of days left.
        /// </summary>
        private void CheckRemainingTrialDays()
        {
            TerminateStart = false;
            string lastKey = getINumber();

            // Keys that are blank or shorter than 54 characters are rejected and stop the start.
            if (String.IsNullOrWhiteSpace(lastKey) || lastKey.Length < 54)
            {
                MessageBoxImage warning = MessageBoxImage.Exclamation;
                MessageBox.Show(
                    SharedTextResources.NumberWindow_warning,
                    SharedTextResources.HintHeader, 
                    MessageBoxButton.OK, 
                    warning);
                TerminateStart = true;
            }
            else if (NumbersConverter.IsDefaultINumber(lastKey))
            {
                // A default key starts a fresh trial: a new key with its counter set to the full
                // TrialPeriod is stored.
                string newKey = NumbersConverter.CreateNewINumber();
                newKey = NumbersConverter.UpdateINumberCounter(newKey, TrialPeriod);
                updateINumberDelegate(newKey);

                UpdateRemainingDaysText(TrialPeriod);
            }
            else
            {
                try
                {
                    // Any exception from reading the date, or from the steps below, lands in the
                    // catch block and stops the start.
                    DateTime compareDate = NumbersConverter.ReConvertINumber(lastKey);

                    // A stored date later than today is handled like an invalid key.
                    if (DateTime.Now.Date < compareDate.Date)
                    {
                        MessageBoxImage warning = MessageBoxImage.Exclamation;
                        MessageBox.Show(
                            SharedTextResources.NumberWindow_warning,
                            SharedTextResources.HintHeader, 
                            MessageBoxButton.OK, 
                            warning);
                        TerminateStart = true;
                        return;
                    }

                    // Days truncates, so partial days do not count: a date 10 days and 5 hours ago
                    // gives 10 and leaves 80, which is written back as the counter, while 95 days
                    // ago gives -5 and takes the expired path.
                    TimeSpan lastTimeSpan = DateTime.Now - compareDate;
                    int TrialPeriodLast = TrialPeriod - lastTimeSpan.Days;

                    UpdateRemainingDaysText(TrialPeriodLast);

                    // trial has expired -> store the key with a counter of zero
                    if (TrialPeriodLast <= 0)
                    {
                        // Runs after UpdateRemainingDaysText so the expiry texts replace the day
                        // count it wrote.
                        TrialIsExpired();

                        string newKey = NumbersConverter.UpdateINumberCounter(lastKey, 0);
                        updateINumberDelegate(newKey);
                        return;
                    }
                    else
                    {
                        string newKey = NumbersConverter.UpdateINumberCounter(lastKey, TrialPeriodLast);
                        updateINumberDelegate(newKey);
                    }
                }
                catch
                {
                    MessageBoxImage warning = MessageBoxImage.Exclamation;
                    MessageBox.Show(
                        SharedTextResources.NumberWindow_warning,
                        SharedTextResources.HintHeader, 
                        MessageBoxButton.OK, 
                        warning);

                    TerminateStart = true;
                }
            }
        }

        /// <summary>
        /// Called when the trial period has expired.
        /// </summary>
        private void TrialIsExpired()
        {
            // Shows tb1 again even if UpdateRemainingDaysText collapsed it, and blanks the runs
            // that held the day count.
            tb1.Text = SharedTextResources.NumberWindow_tb1_exp;
            tb1.Visibility = Visibility.Visible;
            tb2Run1.Text = SharedTextResources.NumberWindow_tb2Run1_exp;
            tb2Run2.Text = "";
            tb2Run3.Text = "";
            tb2.Visibility = Visibility.Visible;

            btnStartTrial.IsEnabled = false;

            // Outside the main window the trial button is swapped for one that closes the dialog
            // with false.
            if (!parentIsSFMain)
            {
                btnStartTrial.Visibility = Visibility.Collapsed;
                btnExpiredOk.Visibility = Visibility.Visible;
            }

            FocusTbCustomerName();
        }

        public bool ShowNumberWindow()
        {
            if (!TerminateStart)
            {
                // CuName is copied into the box before showing, so a caller can prefill it through
                // the setter.
                tbCustomerName.Text = CuName;
                this.ShowDialog();
                // Setting DialogResult in a button handler closes the modal dialog, and that value
                // is returned here.
                return DialogResult.Value;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Update the number of days left.
        /// </summary>
        private void UpdateRemainingDaysText(int days)
        {
            string s = "e";
            // Only 1 and -1 drop the suffix; for example 80 yields "80 Tage" and 1 yields "1 Tag".
            if (days == 1 || days == -1) { s = ""; }

            tb2Run2.Text = String.Format("{0} Tag{1}", days, s);
            // The introductory text stays visible only when the full TrialPeriod remains, as for a
            // freshly started trial.
            if (days < TrialPeriod)
            {
                tb1.Visibility = Visibility.Collapsed;
            }
        }

        public void FocusTbCustomerName()
        {
            tbCustomerName.Focus();
            tbCustomerName.SelectAll();
        }

        public void FocusTbNumber()
        {
            tbNumber.Focus();
            tbNumber.SelectAll();
        }

        private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            this.Title = this.Width + " x " + this.Height;
        }

        /// <summary>
        /// OnClick: starts the trial period for the whole software.
        /// </summary>
        private void btnStartTrial_Click(object sender, RoutedEventArgs e)
        {
            // Closing with true lets the caller continue in trial mode.
            this.DialogResult = true;
        }

        /// <summary>
        /// OnClick: starts the full version as specified by the given serial number.
        /// </summary>
        private void btnStartFull_Click(object sender, RoutedEventArgs e)
        {
            // With no subscriber the button has no effect and the dialog stays open.
            if (regLic == null) return;

            string customerName = tbCustomerName.Text.Trim();
            string number = tbNumber.Text.Trim();

            // The name is checked before the number; each failure warns and focuses the empty box
            // without closing the dialog.
            if (String.IsNullOrEmpty(customerName))
            {
                MessageBoxImage warning = MessageBoxImage.Exclamation;
                MessageBox.Show(
                    SharedTextResources.NumberWindow_warning_noName,
                    SharedTextResources.HintHeader,
                    MessageBoxButton.OK,
                    warning);
                tbCustomerName.Focus();
            }
            else if (String.IsNullOrEmpty(number))
            {
                MessageBoxImage warning = MessageBoxImage.Exclamation;
                MessageBox.Show(
                    SharedTextResources.NumberWindow_warning_noNumber,
                    SharedTextResources.HintHeader,
                    MessageBoxButton.OK,
                    warning);
                tbNumber.Focus();
            }
            else
            {
                // Stored before regLic is raised so handlers can read them through the properties.
                LicNr = number;
                CuName = customerName;

                CancelEventArgs args = new CancelEventArgs();
                regLic(this, args);
                if (!args.Cancel)
                {
                    this.DialogResult = true;
                }
            }
        }


        void btnExpiredOk_Click(object sender, RoutedEventArgs e)
        {
            // Only shown outside the main window after expiry; returns false to the caller.
            this.DialogResult = false;
        }

        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            // A demo customer name is filled in only when the box is empty, then the link target
            // is started as a process.
            if (String.IsNullOrEmpty(tbCustomerName.Text))
            {
                tbCustomerName.Text = SharedTextResources.NumberWindow_DemoCustomerName;
            }

            Process.Start(e.Uri.ToString());
        }
    }
}
