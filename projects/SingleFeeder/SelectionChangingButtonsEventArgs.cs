using System;

namespace SingleFeeder
{
    /// <summary>
    /// A class for possibly enabling or disabling buttons
    /// </summary>
    public class SelectionChangingButtonsEventArgs : EventArgs
    {
        /// <summary>
        /// Both flags default to false, so buttons stay disabled unless a handler sets them.
        /// </summary>
        private bool enableButton1;
        /// <summary>
        /// Set to true if you want to enable button 1
        /// </summary>
        public bool EnableButton1
        {
            get { return enableButton1; }
            set { enableButton1 = value; }
        }
        private bool enableButton2;
        /// <summary>
        /// Set to true if you want to enable button 2
        /// </summary>
        public bool EnableButton2
        {
            get { return enableButton2; }
            set { enableButton2 = value; }
        }
    }
}
