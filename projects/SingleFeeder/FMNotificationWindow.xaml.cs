/*
 * Dialog window showing a message under a given title; its constructor passes the parent window
 * and itself to FMWindowCentering before filling the text.
 */
using System.Windows;

namespace SingleFeeder
{
	/// <summary>
	/// Interaction logic for FMNotificationWindow.xaml
	/// </summary>
	public partial class FMNotificationWindow : Window
	{
		public FMNotificationWindow(FrameMakerMainWindow parent, string message, string header)
		{
			InitializeComponent();
			FMWindowCentering c = new FMWindowCentering(parent, this);

			//--- Header ---
			this.Title = header;

			//--- Message ---
			tbMessage.Text = message;
		}
	}
}
