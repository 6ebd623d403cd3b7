/*
 * A modal window that gives back a chosen variable's name: the insert handler stores the name and
 * ends the dialog with true, and the close handler ends it with false.
 */
using System.Windows;

namespace SingleFeeder
{
    /// <summary>
    /// Interaction logic for FMVariableOverviewWindow.xaml
    /// </summary>
    public partial class FMVariableOverviewWindow : Window
    {
        private FMWindowCentering centering;
        
        private string _variableName;
        public string VariableName
        {
            get { return this._variableName; }
            set { this._variableName = value; }
        }

        public FMVariableOverviewWindow(FrameMakerMainWindow parent)
        {
            InitializeComponent();
            this.centering = new FMWindowCentering(parent, this);

            this.Title = FMClient.FMVariableOverviewWindow_title;
        }

        void varOverview_InsertVariable(object sender, VariableEventArgs e)
        {
            // Stored before DialogResult is set, because setting DialogResult closes a modal
            // window and returns from ShowDialog, after which the caller reads this name.
            this.VariableName = e.Variable.Name;
            this.DialogResult = true;
        }

        void varOverview_CloseWindow(object sender, System.EventArgs e)
        {
            this.DialogResult = false;
        }
    }
}
