/*
 * A WPF dialog that reads a typed name and stores it in a public field when its button is clicked,
 * then closes itself.
 */
using System.Windows;
using System.Windows.Controls;

namespace sfEditor_.Windows
{
    /// <summary>
    /// Interaction logic for EnterNameForVariable.xaml
    /// </summary>
    public partial class EnterNameForVariable : Window
    {
        /// <summary>
        /// Only the button handler assigns this, so it stays empty if the window is closed any
        /// other way.
        /// </summary>
        public string name = "";
        public EnterNameForVariable()
        {
            InitializeComponent();
        }

        private void button1_Click(object sender, RoutedEventArgs e)
        {
            name = textBox1.Text;
            this.Close();
        }
    }
}
