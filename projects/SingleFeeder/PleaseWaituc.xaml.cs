/*
 * Shows a waiting message whose text gains zero to three trailing dots in a repeating cycle,
 * refreshed every 500 ms by a timer, next to an animated image.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using SharedControls;
using System.Windows.Media.Animation;

namespace SingleFeeder
{
	/// <summary>
	/// Interaction logic for PleaseWaitUC.xaml
	/// </summary>
	public partial class PleaseWaitUC : UserControl
	{
		public static DependencyProperty MessageProperty =
   DependencyProperty.Register(
       "Message",
       typeof(string),
       typeof(PleaseWaitUC));

		public PleaseWaitUC()
		{
			InitializeComponent();
			ImgLoad.ApplyGifSourceFromImageSource();
			startIterating();
			startIterating();
		}

		/// <summary>
		/// Number of dots the next tick appends; it cycles 0, 1, 2, 3, then back to 0.
		/// </summary>
		int countDots = 0;
		int maxCountDots = 3;

		private void startIterating()
		{
			System.Windows.Forms.Timer t = new System.Windows.Forms.Timer();
			t.Interval = 500;//ms
			t.Tick += new EventHandler(t_Tick);
			t.Start();
		}

		private void t_Tick(object sender, EventArgs e)
		{
			string strDots = "";
			for (int i = 0; i < countDots; i++)
			{
				strDots += ".";
			}
			// The message is read on every tick, so a changed Message shows on the next tick; for
			// example, count 2 gives "Loading..".
			tbMessage.Text = (string)GetValue(MessageProperty) + strDots;
			countDots++;
			// After three dots are shown, the count reaches 4 and is reset.
			if (countDots > maxCountDots)
			{
				countDots = 0;
			}
		}
	}
}
