/*
 * Holds the per-tab state of an editor tab. This covers the book id, document name, language, save
 * flags, the save callback, the loaded RadDocument, its tree and type, and an optional import
 * container. Most members are plain getters and setters that other code reads and writes.
 * StoreImportedFile picks what to do from the runtime type of the stored container.
 * ProposeDocumentName turns the placeholder name into null.
 */
using System;
using System.Collections.Generic;
using Telerik.Windows.Documents.Model;
using System.Windows.Media;

namespace sfEditor_.Assist
{
    public class tabObject
    {
        private string documentName_;

        /// <summary>
        /// A new tab counts as saved until setSaveStatus(false) is called, unless the constructor
        /// passes false.
        /// </summary>
        private bool saved = true;
        private bool isSaving = false;
        /// <summary>
        /// Stored by setSaveRecall and handed back by getSaveRecall; nothing in this class invokes
        /// it.
        /// </summary>
        private Action<String, bool, String, int, SingleFeeder.DocumentTree, Boolean, tabObject> save;
        private String shortLang;
        private RadDocument documentSrc_;
        private Dictionary<string, ImageSource> typeIcons = new Dictionary<String, ImageSource>();
        private int bookId_;
        private SingleFeeder.DocumentTree tree_;
        private SingleFeeder.DocumentType type_;
        /// <summary>
        /// May hold an Office, XLIFF, IDML or MIF container; StoreImportedFile checks for those
        /// four types, and any other value, including null, stores nothing.
        /// </summary>
        private object specialTypeObject_;
        private string readOnlyXaml_;
        private bool applyShowInSatelliteState_;

        public int BookId
        {
            get
            {
                return bookId_;
            }

            set
            {
                bookId_ = value;
            }
        }

        public SingleFeeder.DocumentTree Tree
        {
            get
            {
                return tree_;
            }

            set
            {
                tree_ = value;
            }
        }

        public SingleFeeder.DocumentType Type
        {
            get
            {
                return type_;
            }

            set
            {
                type_ = value;
            }
        }

        public Object SpecialTypeObject
        {
            get
            {
                return specialTypeObject_;
            }

            set
            {
                specialTypeObject_ = value;
            }
        }

        public String ReadOnlyXaml
        {
            get
            {
                return readOnlyXaml_;
            }

            set
            {
                readOnlyXaml_ = value;
            }
        }

        public bool ApplyShowInSatelliteState
        {
            get
            {
                return applyShowInSatelliteState_;
            }

            set
            {
                applyShowInSatelliteState_ = value;
            }
        }

        /// <summary>
        /// The document, language, save callback, type and container are not set here, so callers
        /// must assign them afterwards through the setters and properties.
        /// </summary>
        public tabObject(int bookId, String documentName, bool saved, SingleFeeder.DocumentTree tree)
        {            
            BookId = bookId;
            documentName_ = documentName;
            this.saved = saved;
            isSaving = false;
            Tree = tree;
        }

        public RadDocument documentSrc
        {
            get { return this.documentSrc_; }
            set { this.documentSrc_ = value; }
        }

        public void setSaveStatus(bool value)
        {
            saved = value;
        }

        public void setIsSaving(bool value)
        {
            isSaving = value;
        }

        public void setSaveRecall(Action<String, bool, String, int, SingleFeeder.DocumentTree, Boolean, tabObject> save)
        {
            this.save = save;
        }

        public void setLang(String shortLang)
        {
            this.shortLang = shortLang;
        }


        public void setDocumentName(String value)
        {
            documentName_ = value;
        }

        public bool getSaveStatus()
        {
            return this.saved;
        }

        public bool getIsSaving()
        {
            return this.isSaving;
        }

        public Action<String, bool, String, int, SingleFeeder.DocumentTree, Boolean, tabObject> getSaveRecall()
        {
            return this.save;
        }

        public String getDocumentName()
        {
            return this.documentName_;
        }

        public String getLang()
        {
            return this.shortLang;
        }

        /// <summary>
        /// Stores the file the tab was imported from (its container) with the tab's book, before
        /// the editor's save writes the book's translation units; false where the container
        /// could not be stored. A tab without one stores nothing.
        /// </summary>
        public bool StoreImportedFile(String languageShort, SingleFeeder.IDatabaseCommands dbCommands)
        {
            // Office and XLIFF containers are tested first and return their own CreateInDB result;
            // the method does not go on to the later checks.
            if (specialTypeObject_ is SingleFeeder.OfficeContainer office)
                return office.CreateInDB(BookId, languageShort);
            if (specialTypeObject_ is SingleFeeder.XLIFFContainer xliff)
                return xliff.CreateInDB(BookId, languageShort);
            // The IDML container gets the database commands and the MIF container gets the tab's
            // Tree, but neither result is used for the return value.
            if (specialTypeObject_ is SingleFeeder.IDMLContainer idml)
                idml.CreateInDB(BookId, languageShort, dbCommands);
            else if (specialTypeObject_ is SingleFeeder.MIFContainer mif)
                mif.CreateInDB(BookId, Tree, languageShort);
            // Reached for IDML, MIF, or no container at all, so those cases always report true.
            return true;
        }

        public String ProposeDocumentName()
        {
            String propsedDocName = this.getDocumentName();
            // The comparison is exact and case-sensitive, so a tab named "EmptyDocument" proposes
            // null, while "emptydocument" or "Report" is proposed unchanged; documentName_ must be
            // non-null here or Equals throws.
            if (propsedDocName.Equals("EmptyDocument"))
            {
                propsedDocName = null;
            }

            return propsedDocName;
        }
    }
}
