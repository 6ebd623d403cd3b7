using System;

namespace SingleFeeder
{
    /// <summary>
    /// Tells the host of AssignStatusUC that OK or Cancel was clicked, when the control is not the
    /// content of its own modal window.
    /// </summary>
    public class FinishedEventArgs : EventArgs
    {
        /// <summary>
        /// true: OK, the statuses were written; false: Cancel, nothing was written. As the
        /// DialogResult that a modal window gets in the same place.
        /// </summary>
        public bool DialogResult { get; private set; }

        public FinishedEventArgs(bool dialogResult)
        {
            this.DialogResult = dialogResult;
        }
    }
}
