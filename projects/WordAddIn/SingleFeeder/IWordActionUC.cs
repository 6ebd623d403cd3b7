/*
 * Contract for a WPF user control shown in WordMainWindow, which receives the controller and the
 * pending action and is notified as each new step starts.
 */
using System.Windows;
using System.Windows.Controls;

namespace SingleFeeder
{
    public interface IWordActionUC
    {
        void ApplyContext(WPFWordController controller, WordMainWindow window, WPFWordActionEventArgs nextAction);

        /// <summary>
        /// Every out parameter, hide included, must be assigned before returning, so the host
        /// always gets a full sizing choice.
        /// </summary>
        void GetWindowSizing(out SizeToContent sizeToContent, out ResizeMode resizeMode, out double width, out double height, out bool hide);

        void PerformingNewStep(WPFWordActionEventArgs actionEventArgs, IWordWPFAction action);

        void Close();
    }
}
