using System;
using System.Windows;

namespace SingleFeeder
{
    /// <summary>
    /// Keeps a dialog of the client above FrameMaker and centres it over FrameMaker's window once
    /// it is shown (the client's own main window is hidden and cannot be the owner).
    /// </summary>
    class FMWindowCentering
    {
        protected FrameMakerMainWindow main;
        protected Window window;

        public FMWindowCentering(FrameMakerMainWindow main, Window window)
        {
            this.main = main;
            this.window = window;
            window.Topmost = true;
            window.ShowInTaskbar = true;
            window.Loaded += window_Loaded;
        }

        private void window_Loaded(object sender, RoutedEventArgs e)
        {
            main.CenterWindowInFrameMaker(window);
            window.Activate();
        }
    }
}
