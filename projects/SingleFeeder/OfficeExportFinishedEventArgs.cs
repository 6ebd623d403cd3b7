/*
 * Carries details of a finished Office export to event handlers as plain settable properties, each
 * backed by its own field with no validation.
 */
using System;

namespace SingleFeeder
{
    public class OfficeExportFinishedEventArgs : EventArgs
    {
        #region Fields
        private bool _IsMIF;
        /// <summary>
        /// Nullable, so handlers must allow for the type being left unset, which is the default.
        /// </summary>
        private OfficeDocumentType? _DocumentType;
        private string _DocumentName;
        private string _FilePath;
        private bool _HasInternalFileLinks;
        #endregion

        #region Properties
        public bool IsMIF { get { return _IsMIF; } set { _IsMIF = value; } }


        public OfficeDocumentType? DocumentType { get { return _DocumentType; } set { _DocumentType = value; } }


        public string DocumentName { get { return _DocumentName; } set { _DocumentName = value; } }


        public string FilePath { get { return _FilePath; } set { _FilePath = value; } }


        public bool HasInternalFileLinks { get { return _HasInternalFileLinks; } set { _HasInternalFileLinks = value; } }
        #endregion
    }
}
