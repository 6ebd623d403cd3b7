using System;
using System.IO;
using System.Runtime.InteropServices;

namespace SingleFeeder
{
    /// <summary>
    /// Hands a file to the user's e-mail program through Windows' Simple MAPI (MAPISendMail of
    /// MAPI32.DLL): a new message with the file attached, shown to the user to complete and send.
    /// </summary>
    public static class MAPIMailWrapper
    {
        #region Simple MAPI

        private const int MAPI_LOGON_UI = 0x00000001;
        private const int MAPI_DIALOG = 0x00000008;

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        private class MapiMessage
        {
            public int reserved;
            public string subject;
            public string noteText;
            public string messageType;
            public string dateReceived;
            public string conversationID;
            public int flags;
            public IntPtr originator;
            public int recipCount;
            public IntPtr recips;
            public int fileCount;
            public IntPtr files;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        private class MapiFileDesc
        {
            public int reserved;
            public int flags;
            /// <summary>
            /// -1: the attachment has no place in the text.
            /// </summary>
            public int position = -1;
            public string path;
            public string name;
            public IntPtr type;
        }

        [DllImport("MAPI32.DLL", CharSet = CharSet.Ansi)]
        private static extern int MAPISendMail(IntPtr session, IntPtr hwnd, MapiMessage message, int flags, int reserved);

        #endregion

        /// <summary>
        /// Opens a new message with subject, text and the file attached in the e-mail program.
        /// Returns MAPI's result (0: sent, 1: the user cancelled, others: MAPI's error codes), or
        /// null where Simple MAPI cannot be called (no MAPI32.DLL, as on Linux).
        /// </summary>
        public static int? SendMail(string filePath, string subject, string text)
        {
            var file = new MapiFileDesc { path = filePath, name = Path.GetFileName(filePath) };
            IntPtr files = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(MapiFileDesc)));
            Marshal.StructureToPtr(file, files, false);
            try
            {
                var message = new MapiMessage { subject = subject, noteText = text, fileCount = 1, files = files };
                return MAPISendMail(IntPtr.Zero, IntPtr.Zero, message, MAPI_LOGON_UI | MAPI_DIALOG, 0);
            }
            catch (Exception ex)
            {
                SimpleHelper.LogExceptionAndMethod(ex);
                return null;
            }
            finally
            {
                Marshal.DestroyStructure(files, typeof(MapiFileDesc));
                Marshal.FreeHGlobal(files);
            }
        }
    }
}
