/*
 * A WPF window whose constructor loads its XAML-declared content and whose load handler is empty.
 */
using System.Windows;
namespace elveTor.ChangeSentences
{
    public partial class ChangeSentences_Window : Window
    {
        public ChangeSentences_Window()
        {
            // Named XAML elements stay null until this call runs.
            this.InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
        }
    }
}
