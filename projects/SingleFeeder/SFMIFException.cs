/*
 * Exception for SFMIF errors, carrying a plain, formatted or default corrupted-document message.
 */
using System;

namespace SingleFeeder
{
    public class SFMIFException : Exception
    {
        /// <summary>
        /// Formats during construction, so a malformed format string throws FormatException rather
        /// than this exception.
        /// </summary>
        public SFMIFException(string messageFromat, params object[] args) : base(string.Format(messageFromat, args)) { }

        public SFMIFException(string message) : base(message)
        { }

        public SFMIFException() : base(XamlInterfaceResources.msg_CorruptedDocument) { }
    }
}
