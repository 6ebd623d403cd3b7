/*
 * Wraps the WPF message box so that every message appears on the default desktop, and offers a
 * preset error box that points the user to the log for details.
 */
using System;
using System.Windows;
using SingleFeeder.Properties;

namespace SingleFeeder
{
    public class FGMessageBox
    {
        /// <summary>
        /// This function shows a message box. The message box is always shown on the current desktop.
        /// </summary>
        public static MessageBoxResult Show(string text, string caption = null, MessageBoxButton buttons = MessageBoxButton.OK,
            MessageBoxImage icon = MessageBoxImage.None, MessageBoxResult defaultResult = MessageBoxResult.OK)
        {
            // Threads that are not STA also echo the text to the console first, so the message
            // still reaches output; the box is shown in either case.
            if (System.Threading.Thread.CurrentThread.GetApartmentState() != System.Threading.ApartmentState.STA)
            {
                Console.WriteLine("MESSAGE BOX FROM BACKGROUND THREAD: {0}", text);
            }

            return MessageBox.Show(text, caption, buttons, icon, defaultResult, MessageBoxOptions.DefaultDesktopOnly);
        }

        public static MessageBoxResult ShowErrorDetailsInLog()
        {
            string header = Resources.ErrorHeader;
            MessageBoxImage error = MessageBoxImage.Error;
            return Show(Resources.FgMessageBox_msgError, header, MessageBoxButton.OK, error, MessageBoxResult.OK);
        }
    }
}
