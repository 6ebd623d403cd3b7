using System;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Navigation;
using System.Diagnostics;

namespace SingleFeeder
{
    /// <summary>
    /// Interaktionslogik für GettingStartedWindow.xaml
    /// </summary>
    public partial class GettingStartedWindow : Window
    {
        /// <summary>
        /// Each URI text comes from resources; new Uri throws UriFormatException if one is not an
        /// absolute URI, so the window then cannot be constructed.
        /// </summary>
        public GettingStartedWindow()
        {
            InitializeComponent();                                                                  //init XAML components
            hyperlinkDemo.NavigateUri = new Uri(SharedTextResources.NavigateUriDemo);               //set navigation URI demo
            hyperlinkWebinar.NavigateUri = new Uri(SharedTextResources.GettingsStartedWindow_NavigateUriWebinar); //set navigation URI webinar
            hyperlinkManual.NavigateUri = new Uri(SharedTextResources.GettingsStartedWindow_NavigateUriManual);   //set navigation URI manual
        }

        /// <summary>
        /// Navigate to link
        /// </summary>
        private void hyperlinkRequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            // Opens the link with the system's default handler for the URI instead of navigating
            // inside the window.
            Process.Start(((Hyperlink)sender).NavigateUri.ToString());      //start browser with link
        }
    }
}
