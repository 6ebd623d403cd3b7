using System.Windows.Controls;

namespace SingleFeeder
{
    /// <summary>
    /// This interface is to be implemented by actions that should provide the actual actions that are done inside the addin.
    /// The class needs to have a attribute called WordActionAttribute that provides the corresponding WordAction, the
    /// ActionSelector class finds such classes to make them available.
    /// </summary>
    public interface IWordWPFAction
    {
        /// <summary>
        /// This method needs to be implemented, is called once the WordAction is selected, the method to be implemented should
        /// contain the actual actions
        /// </summary>
        /// <param name="actionEventArgs">contains information about the action: the current word document, whether the action is already complete and optional parameters for the action</param>
        /// <param name="controller">The controller this action is performed with</param>
        /// <param name="bgwWrapper">the background worker enables the automator to run the action on a separate thread, this gives the ability to show/hide activity.</param>
        void PerformAction(WPFWordActionEventArgs actionEventArgs, WPFWordController controller, BackgroundWorkerWrapper bgwWrapper);

        /// <summary>
        /// This method needs to return an object (containing data) required to show the page (called when moving to a new step)
        /// </summary>
        /// <returns></returns>
        object GetDataForUC();
    }
}
