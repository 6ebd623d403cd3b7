/*
 * Shows a small borderless, topmost dialog that mails an exported Office or MIF file through
 * MAPIMailWrapper. The static ShowDialog builds the window around an instance made by the private
 * constructor. That instance's one-shot timer fires half a second later, composes the message body
 * from the export arguments, and sends it. Setting the window's DialogResult closes the window and
 * becomes ShowDialog's return value.
 */
using System;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace SingleFeeder
{
    public partial class SendEMail : UserControl
    {
        public static string docxEMailEmbed = SharedTextResources.SendEMail_constDocxEMailEmbed;
        public static string docxEMailLink = SharedTextResources.SendEMail_constDocxEMailLink;
        public static string mifEMailEmbed = SharedTextResources.SendEMail_constMifEMailEmbed;
        public static string mifEMailLink = SharedTextResources.SendEMail_constDocxEMailLink;
        private DispatcherTimer sendTimer;
        private OfficeExportFinishedEventArgs exportFinishedArgs;

        private SendEMail(OfficeExportFinishedEventArgs exportFinishedArgs)
        {
            InitializeComponent();
            this.exportFinishedArgs = exportFinishedArgs;

            // The delay lets ShowDialog show the window first, since the tick needs Parent to be
            // that window.
            sendTimer = new DispatcherTimer();
            sendTimer.Interval = TimeSpan.FromMilliseconds(500);
            sendTimer.Tick += sendTimer_Tick;

            Width = 500;
            Height = 100;

            sendTimer.IsEnabled = true;
        }

        private void sendTimer_Tick(object sender, EventArgs e)
        {
            // Disabled at once so the send runs only one time.
            sendTimer.IsEnabled = false;
            var window = Parent as Window;
            window.Focus();
            StringBuilder b = new StringBuilder();
            // MIF exports take precedence over DocumentType; for other exports only DOCX and
            // Sheet build a message.
            if (exportFinishedArgs.IsMIF)
            {
                b.Append(SharedTextResources.SendEMail_msgSendingEmail_Format_Part01);
            }
            else if (exportFinishedArgs.DocumentType.HasValue)
            {
                switch (exportFinishedArgs.DocumentType.Value)
                {
                    case OfficeDocumentType.DOCX:
                        b.Append(SharedTextResources.SendEMail_msgSendingEmail_Format_Part02);
                        break;

                    case OfficeDocumentType.Sheet:
                        b.Append(SharedTextResources.SendEMail_msgSendingEmail_Format_Part03);
                        break;

                    default:
                        // Unsupported type: DialogResult is set to false, which closes the window.
                        window.DialogResult = false;
                        return;
                }
            }
            else
            {
                // Neither MIF nor a document type is present, so nothing is sent.
                window.DialogResult = false;
                return;
            }
            // Only the file name, without folder or extension, is inserted; for example, a path
            // ending in Report.docx gives Report.
            b.AppendFormat(SharedTextResources.SendEMail_msgSendingEmail_Format_Part04, Path.GetFileNameWithoutExtension(exportFinishedArgs.FilePath));
            // Exports with internal file links add a note plus the embed text that matches MIF or
            // DOCX.
            if (exportFinishedArgs.HasInternalFileLinks)
            {
                b.AppendLine();
                b.AppendLine(SharedTextResources.SendEMail_msgSendingEmail_Format_Part05);
                b.AppendFormat(SharedTextResources.SendEMail_msgSendingEmail_Format_Part06, exportFinishedArgs.IsMIF ? mifEMailEmbed : docxEMailEmbed);
            }
            int? returnValue = MAPIMailWrapper.SendMail(exportFinishedArgs.FilePath, exportFinishedArgs.DocumentName, b.ToString());
            // Any non-null value from SendMail counts as success, including zero.
            window.DialogResult = returnValue != null;
        }

        /// <summary>
        /// Returns the DialogResult set by the timer: true after a send that returned a value,
        /// false when nothing was sent or SendMail returned null.
        /// </summary>
        public static bool? ShowDialog(OfficeExportFinishedEventArgs args)
        {
            Window window = new Window()
            {
                WindowStyle = WindowStyle.None,
                Content = new SendEMail(args),
                SizeToContent = SizeToContent.WidthAndHeight,
                ResizeMode = ResizeMode.NoResize,
                Topmost = true,
                WindowStartupLocation = WindowStartupLocation.CenterScreen
            };
            return window.ShowDialog();

        }
    }
}
