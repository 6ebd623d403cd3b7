/*
 * Exception for IDML errors, carrying a plain, formatted or default corrupted-document message.
 */
using System;

namespace SingleFeeder
{
    public class IDMLException : Exception
    {
        public IDMLException(string messageFromat, params object[] args) : base(string.Format(messageFromat, args)) { }

        public IDMLException(string message) : base(message)
        { }

        /// <summary>
        /// With no detail given, it falls back to the shared corrupted-document resource message.
        /// </summary>
        public IDMLException() : base(XamlInterfaceResources.msg_CorruptedDocument) { }
    }
}
