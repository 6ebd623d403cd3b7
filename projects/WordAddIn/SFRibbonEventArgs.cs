using System;

namespace SingleFeederWordAddIn
{
    /// <summary>
    /// A click on a button of the ribbon: the WordAction it stands for (by name) and the title of
    /// the window the action opens.
    /// </summary>
    public class SFRibbonEventArgs : EventArgs
    {
        public SFRibbonEventArgs(string action, string windowTitle)
        {
            Action = action;
            WindowTitle = windowTitle;
        }

        public string Action { get; private set; }
        public string WindowTitle { get; private set; }
    }
}
