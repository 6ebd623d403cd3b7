/*
 * Exception for XLIFF errors, carrying a plain, formatted or default corrupted-document message.
 */
using System;

namespace SingleFeeder
{
    public class XLIFFException : Exception
    {
        public XLIFFException(string messageFromat, params object[] args) : base(string.Format(messageFromat, args)) { }

        public XLIFFException(string message) : base(message)
        { }

        /// <summary>
        /// Takes its message from the same corrupted-document resource as the DOCX, IDML and SFMIF
        /// exceptions.
        /// </summary>
        public XLIFFException() : base(XamlInterfaceResources.msg_CorruptedDocument) { }
    }
}
