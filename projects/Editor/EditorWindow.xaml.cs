using System.Windows;
using System.Windows.Controls;

using SingleFeeder;

namespace sfEditor_
{
    /// <summary>
    /// Interaction logic for EditorWindow.xaml
    /// </summary>
    public partial class EditorWindow : Window
    {
        public EditorWindow() {
            // Loads the markup; without it, realEditor and troll stay null.
            InitializeComponent();
        }
    }
}
