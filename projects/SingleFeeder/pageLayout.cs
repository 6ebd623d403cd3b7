/*
 * Lists two layouts: PageLayout at 0 and WebLayout at 1.
 */
using System.Windows.Controls;
using System.Windows.Threading;

namespace SingleFeeder
{
    public enum pageLayout
    {
        PageLayout,
        WebLayout
    }

}
