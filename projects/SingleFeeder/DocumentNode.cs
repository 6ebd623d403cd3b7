/*
 * Models one document as a node in a category tree, built either from a name and ids or from a
 * database row keyed by DocumentDetails values. Every database change (create, rename, move,
 * delete) goes through five static delegates, so SetDatabaseDelegates must run before
 * AddNewDocument, Rename, ChangeCategory or Delete; invoking an unset delegate throws
 * NullReferenceException. Each change first asks getDocumentId whether the name is already taken
 * in the target category, where a result of zero or less means free. Only after the database call
 * succeeds are the in-memory fields updated.
 */
namespace SingleFeeder
{
    using System;
    using System.Collections.Generic;

    public class DocumentNode: DatabaseNode
    {
        /// <summary>
        /// A return value of zero or less means no document with that name exists in the category;
        /// a positive value is the existing document's id.
        /// </summary>
        public delegate int GetDocumentIdDelegate(string documentName, int categoryId, DocumentTree tree);
        /// <summary>
        /// Returns the new document id, which is positive on success.
        /// </summary>
        public delegate int CreateDocumentDelegate(string documentName, int version, int category_id, DocumentTree tree, BookSaveState saveState);
        public delegate bool UpdateDocumentNameDelegate(int documentId, string NewDocumentName);
        public delegate bool UpdateDocumentCategoryDelegate(int NewCategoryId, int documentId);
        public delegate bool DeleteDocumentDelegate(int DocumentId);
        /// <summary>
        /// Orders documents by name so sibling lists sort alphabetically.
        /// </summary>
        private class DocumentNodeComparer: IComparer<DocumentNode>
        {
            public int Compare(DocumentNode x, DocumentNode y)
            {
                // A null node or a null name is compared as an empty string, so such entries sort
                // before every named document instead of throwing.
                string nameX = x?.Name;
                string nameY = y?.Name;
                nameX = nameX ?? string.Empty;
                nameY = nameY ?? string.Empty;
                // string.CompareTo compares using the current culture, not ordinal order.
                return nameX.CompareTo(nameY);
            }
        }
        /// <summary>
        /// A single shared instance, since the comparer holds no state.
        /// </summary>
        private static readonly DocumentNodeComparer comparer = new DocumentNodeComparer();

        /// <summary>
        /// These static delegates are shared by every DocumentNode and stay null until
        /// SetDatabaseDelegates assigns them.
        /// </summary>
        private static GetDocumentIdDelegate getDocumentId;
        
        private static CreateDocumentDelegate createDocument;

        private static UpdateDocumentNameDelegate updateDocumentName;

        private static UpdateDocumentCategoryDelegate updateDocumentCategory;

        private static DeleteDocumentDelegate deleteDocument;

        public static void SetDatabaseDelegates(GetDocumentIdDelegate getDocumentId, CreateDocumentDelegate createDocument, UpdateDocumentNameDelegate updateDocumentName, UpdateDocumentCategoryDelegate updateDocumentCategory, DeleteDocumentDelegate deleteDocument)
        {
            DocumentNode.getDocumentId = getDocumentId;
            DocumentNode.createDocument = createDocument;
            DocumentNode.updateDocumentName = updateDocumentName;
            DocumentNode.updateDocumentCategory = updateDocumentCategory;
            DocumentNode.deleteDocument = deleteDocument;
        }


        private string name;
        public string Name
        {
            get => name;
            private set => name = value;
        }
        private int id;
        public int Id
        {
            get => id;
            private set => id = value;
        }

        private int categoryId;
        public int CategoryId
        {
            get => categoryId;
            internal set => categoryId = value;
        }


        private int framemakerDocumentId;
        public int FramemakerDocumentId
        {
            get => framemakerDocumentId;
            internal set => framemakerDocumentId = value;
        }


        private int dOCXDocumentId;
        public int DOCXDocumentId
        {
            get => dOCXDocumentId;
            internal set => dOCXDocumentId = value;
        }


        private int pPTXDocumentId;
        public int PPTXDocumentId
        {
            get => pPTXDocumentId;
            internal set => pPTXDocumentId = value;
        }


        private int iDMLDocumentId;
        public int IDMLDocumentId
        {
            get => iDMLDocumentId;
            internal set => iDMLDocumentId = value;
        }


        private int xLIFFDocumentId;
        public int XLIFFDocumentId
        {
            get => xLIFFDocumentId;
            internal set => xLIFFDocumentId = value;
        }

        private CategoryNode parentCategory;

        public CategoryNode ParentCategory
        {
            get => parentCategory;
            set => parentCategory = value;
        }

        private int pictureCount;

        public int PictureCount
        {
            get => pictureCount;
            private set => pictureCount = value;
        }

        private DocumentTree tree;

        public DocumentTree Tree
        {
            get => tree;
            private set => tree = value;
        }

        private TreeViewItemMultiSelect realItem;

        public TreeViewItemMultiSelect RealItem
        {
            get => realItem;
            set => realItem = value;
        }

        public bool HasPictures => PictureCount > 0;

        /// <summary>
        /// Sets CategoryId but leaves Tree null; AddNewDocument uses this form.
        /// </summary>
        public DocumentNode(string name, int id, int categoryId)
        {
            Name = name;
            Id = id;
            CategoryId = categoryId;
        }

        /// <summary>
        /// Sets Tree but leaves CategoryId at 0.
        /// </summary>
        public DocumentNode(string name, int id, DocumentTree tree)
        {
            Name = name;
            Id = id;
            Tree = tree;
        }
        /// <summary>
        /// Builds a node from one database row. A key that is missing or holds null becomes -1 for
        /// ids and counts and an empty string for the name. The direct (int) casts need the boxed
        /// value to be exactly an int, or they throw InvalidCastException.
        /// </summary>
        public DocumentNode(Dictionary<Enum, object> item, DocumentTree tree)
        {
            Id = item.ContainsKey(DocumentDetails.id_document) && item[DocumentDetails.id_document] != null ? (int)item[DocumentDetails.id_document] : -1;
            Name = item.ContainsKey(DocumentDetails.name) && item[DocumentDetails.name] != null ? (string)item[DocumentDetails.name] : string.Empty;
            CategoryId = item.ContainsKey(DocumentDetails.category_id) && item[DocumentDetails.category_id] != null ? (int)item[DocumentDetails.category_id] : -1;
            FramemakerDocumentId = item.ContainsKey(DocumentDetails.id_framemaker_document) && item[DocumentDetails.id_framemaker_document] != null ? (int)item[DocumentDetails.id_framemaker_document] : -1;
            DOCXDocumentId = item.ContainsKey(DocumentDetails.id_docx_document) && item[DocumentDetails.id_docx_document] != null ? (int)item[DocumentDetails.id_docx_document] : -1;
            PPTXDocumentId = item.ContainsKey(DocumentDetails.id_pptx_document) && item[DocumentDetails.id_pptx_document] != null ? (int)item[DocumentDetails.id_pptx_document] : -1;
            IDMLDocumentId = item.ContainsKey(DocumentDetails.id_idml_document) && item[DocumentDetails.id_idml_document] != null ? (int)item[DocumentDetails.id_idml_document] : -1;
            XLIFFDocumentId = item.ContainsKey(DocumentDetails.id_xliff_document) && item[DocumentDetails.id_xliff_document] != null ? (int)item[DocumentDetails.id_xliff_document] : -1;
            // pic_count arrives boxed as a long, so it is unboxed to long first and then narrowed
            // to int; casting straight to int would throw. A missing count gives -1, so
            // HasPictures is false.
            PictureCount = item.ContainsKey(DocumentDetails.pic_count) && item[DocumentDetails.pic_count] != null ? (int)(long)item[DocumentDetails.pic_count] : -1;
            Tree = tree;
        }
        /// <summary>
        /// Converts every row in order, giving all nodes the same tree; an empty input gives an
        /// empty list.
        /// </summary>
        public static List<DocumentNode> NewList(List<Dictionary<Enum, object>> list, DocumentTree tree)
        {
            List<DocumentNode> newList = new List<DocumentNode>();
            foreach (Dictionary<Enum, object> item in list)
            {
                newList.Add(new DocumentNode(item, tree));
            }
            return newList;
        }

        /// <summary>
        /// Adds the parent's path in parentheses, so "Manual" under a category whose Path is "P"
        /// becomes "Manual (P)"; without a parent it is just the name.
        /// </summary>
        public string Path {
            get {
                if (ParentCategory != null)
                {
                    return $"{Name} ({ParentCategory.Path})";
                }
                return Name;
            }
        }

        /// <summary>
        /// Sorts the list in place by name using the shared comparer.
        /// </summary>
        internal static void Sort(List<DocumentNode> list)
        {
            list.Sort(comparer);
        }

        /// <summary>
        /// Creates a document under category parentId only if that name is not already taken there.
        /// The database row is created as version 1 in the MODIFIED state. On success newNode
        /// carries the new id and parentId. On any failure a warning is written to the console,
        /// newNode is null and the method returns false.
        /// </summary>
        internal static bool AddNewDocument(int parentId, string newName, DocumentTree tree, out DocumentNode newNode)
        {
            int treeId;
            // check "Name" not exists
            if ((treeId = getDocumentId(newName, parentId, tree)) <= 0)
            {
                // add to Database
                if (((treeId = createDocument(newName, 1, parentId, tree, BookSaveState.MODIFIED)) > 0))
                {
                    newNode = new DocumentNode(newName, treeId, parentId);
                    return true;
                }
                Console.WriteLine("Warning: Document \"{0}\" could not be created under category-id {1}", newName, parentId);
            }
            else
            {
                Console.WriteLine("Warning: Document \"{0}\" already exists under category-id {1} with the id {2}", newName, parentId, treeId);
            }
            newNode = null;
            return false;
        }

        /// <summary>
        /// The duplicate check runs against this node's current CategoryId. The in-memory name
        /// changes only after the database update succeeds.
        /// </summary>
        public bool Rename(string newName, DocumentTree tree)
        {
            int treeId;
            // check "Name" not exists
            if ((treeId = getDocumentId(newName, CategoryId, tree)) <= 0)
            {
                // change in Database
                if (updateDocumentName(Id, newName))
                {
                    Name = newName;
                    if (ParentCategory != null)
                    {
                        // Re-sorts the siblings because the comparer orders by name, which has
                        // just changed.
                        ParentCategory.SortChildItems();
                    }
                    return true;
                }
                Console.WriteLine("Warning: Document \"{0}\" could not be renamed under category-id {1}", newName, Id);
            }
            else
            {
                Console.WriteLine("Warning: Document \"{0}\" already exists under category-id {1} with the id {2}", newName, Id, treeId);
            }
            return false;
        }


        /// <summary>
        /// Removes only the database record; ParentCategory, RealItem and the node itself are left
        /// as they are.
        /// </summary>
        public bool Delete()
        {
            if (deleteDocument(Id))
            {
                return true;
            }
            Console.WriteLine("Deletion of Document {0} has failed", Id);
            return false;
        }


        /// <summary>
        /// Fails without a message if the name already exists in the target category or the
        /// database update fails.
        /// </summary>
        public bool ChangeCategory(int newCategoryId, DocumentTree tree)
        {
            // check name not exists at target category
            if (getDocumentId(Name, newCategoryId, tree) <= 0)
            {
                // change category in Database
                if (updateDocumentCategory(newCategoryId, Id))
                {
                    // Only CategoryId is updated here; ParentCategory still points to the old
                    // category object.
                    CategoryId = newCategoryId;
                    return true;
                }
            }
            return false;
        }
    }
}
