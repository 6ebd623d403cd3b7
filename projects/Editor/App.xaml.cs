using System.Windows;

namespace sfEditor_
{
    public partial class App : Application
    {
    }
}
