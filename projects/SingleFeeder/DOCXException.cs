/*
 * Exception for DOCX errors, carrying a plain message, a formatted message or a default
 * corrupted-document message.
 */
using System;

namespace SingleFeeder
{
    public class DOCXException : Exception
    {
        public DOCXException(string message) : base(message) { }

        /// <summary>
        /// Formats at once, so a placeholder index beyond the values throws FormatException
        /// instead.
        /// </summary>
        public DOCXException(string messageFormat, params Object[] values) : base(string.Format(messageFormat, values)) { }

        public DOCXException() : base(XamlInterfaceResources.msg_CorruptedDocument) { }
    }
}
