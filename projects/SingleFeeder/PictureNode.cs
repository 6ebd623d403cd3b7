/*
 * Represents one picture in a category tree, built either from a database row dictionary or from
 * explicit values. Each node holds its ids, name, language, checksum and data type, plus links to
 * a parent category node and a tree item. Database writes go through four static delegates that
 * every instance shares, so SetDatabaseDelegates must run before Rename, Delete or ChangeCategory
 * is called. Rename and ChangeCategory first check whether a picture set with that name already
 * exists in the target category, and they change the in-memory fields only after the write
 * delegate reports success.
 */
using System;
using System.Collections.Generic;

namespace SingleFeeder
{
    public class PictureNode : DatabaseNode
    {
        /// <summary>
        /// Delete invokes this with the node's Id, which is the picture id and not the picture set
        /// id.
        /// </summary>
        public delegate bool DeletePictureAndPictureSetDelegate(int startPictureId);

        public delegate bool UpdatePictureNameDelegate(int pictureSetId, string newName);

        public delegate bool UpdatePictureSetCategoryDelegate(int newCategoryId, int pictureSetId);

        /// <summary>
        /// Orders nodes by Name only, using the culture-sensitive string.CompareTo.
        /// </summary>
        private class PictureNodeComparer : IComparer<PictureNode>
        {
            public int Compare(PictureNode x, PictureNode y)
            {
                // A null node or a null name compares as the empty string, so it sorts ahead of
                // any non-empty name: null against "A" compares "" with "A" and gives a negative
                // result.
                string xName = (x != null) ? x.Name : null;
                string yName = (y != null) ? y.Name : null;

                xName = xName ?? string.Empty;
                yName = yName ?? string.Empty;

                return xName.CompareTo(yName);
            }
        }

        #region Members

        /// <summary>
        /// The comparer keeps no state, so a single shared instance serves every call to Sort.
        /// </summary>
        private static readonly PictureNodeComparer comparer = new PictureNodeComparer();

        /// <summary>
        /// These stay null until SetDatabaseDelegates is called, and invoking an unset one throws a
        /// NullReferenceException.
        /// </summary>
        private static SFImageBase.GetPictureSetIdByNameCatDelegate getPictureSetIdByNameCat;
        private static UpdatePictureNameDelegate updatePictureName;
        private static UpdatePictureSetCategoryDelegate updatePictureSetCategory;
        private static DeletePictureAndPictureSetDelegate deletePictureAndPictureSet;

        private string mName;
        private int mId;
        private int mCategoryId;
        private CategoryNode parentCategory;
        private int mPictureSetId;
        private string mLangShort;
        private string mCrc32;
        private string mDataType;

        private TreeViewItemMultiSelect realItem;

        #endregion

        /// <summary>
        /// Installs the database callbacks for all PictureNode instances at once, and a later call
        /// replaces all four.
        /// </summary>
        public static void SetDatabaseDelegates(
            SFImageBase.GetPictureSetIdByNameCatDelegate getPictureSetIdByNameCat,
            UpdatePictureNameDelegate updatePictureName,
            UpdatePictureSetCategoryDelegate updatePictureSetCategory,
            DeletePictureAndPictureSetDelegate deletePictureAndPictureSet)
        {
            PictureNode.getPictureSetIdByNameCat = getPictureSetIdByNameCat;
            PictureNode.updatePictureName = updatePictureName;
            PictureNode.updatePictureSetCategory = updatePictureSetCategory;
            PictureNode.deletePictureAndPictureSet = deletePictureAndPictureSet;
        }

        #region IdList

        public string Name
        {
            get
            {
                return mName;
            }
            set
            {
                mName = value;
            }
        }
        public int Id
        {
            get
            {
                return mId;
            }
            set
            {
                mId = value;
            }
        }

        public int CategoryId
        {
            get
            {
                return mCategoryId;
            }
            set
            {
                mCategoryId = value;
            }
        }

        public CategoryNode ParentCategory
        {
            get
            {
                return parentCategory;
            }
            set
            {
                parentCategory = value;
            }
        }

        public int PictureSetId
        {
            get
            {
                return mPictureSetId;
            }
            set
            {
                mPictureSetId = value;
            }
        }

        public string LangShort
        {
            get
            {
                return mLangShort;
            }
            set
            {
                mLangShort = value;
            }
        }
        public string Crc32
        {
            get
            {
                return mCrc32;
            }
            set
            {
                mCrc32 = value;
            }
        }
        public string DataType
        {
            get
            {
                return mDataType;
            }
            set
            {
                mDataType = value;
            }
        }

        public TreeViewItemMultiSelect RealItem
        {
            get
            {
                return realItem;
            }
            set
            {
                realItem = value;
            }
        }

        #endregion

        #region constructors and static accessors

        /// <summary>
        /// Creates a picture node from a database row.
        /// Reads id, name, category id, picture set id, language, CRC32 and datatype of the picture.
        /// </summary>
        public PictureNode(Dictionary<Enum, object> pic)
        {
            // A missing key or a null value falls back to -1 for ids and to the empty string for
            // text. A present value must be boxed as exactly int or string, because the unboxing
            // casts throw InvalidCastException for any other type, such as long.
            Id = pic.ContainsKey(TblPictureColumn.id_picture) && pic[TblPictureColumn.id_picture] != null ? 
                (int)pic[TblPictureColumn.id_picture] : -1;
            Name = pic.ContainsKey(TblPictureColumn.name) && pic[TblPictureColumn.name] != null ?
                (string)pic[TblPictureColumn.name] : string.Empty;
            CategoryId = pic.ContainsKey(TblPictureColumn.category_id) && pic[TblPictureColumn.category_id] != null ? 
                (int)pic[TblPictureColumn.category_id] : -1;
            PictureSetId = pic.ContainsKey(TblPictureColumn.id_picture_set) && pic[TblPictureColumn.id_picture_set] != null ? 
                (int)pic[TblPictureColumn.id_picture_set] : -1;
            LangShort = pic.ContainsKey(TblPictureColumn.languages_short_id) && pic[TblPictureColumn.languages_short_id] != null ? 
                (string)pic[TblPictureColumn.languages_short_id] : string.Empty;
            Crc32 = pic.ContainsKey(TblPictureColumn.crc32) && pic[TblPictureColumn.crc32] != null ?
                (string)pic[TblPictureColumn.crc32] : string.Empty;
            DataType = pic.ContainsKey(TblPictureColumn.datatyp) && pic[TblPictureColumn.datatyp] != null ?
                (string)pic[TblPictureColumn.datatyp] : string.Empty;
        }

        /// <summary>
        /// Unlike the row constructor, this applies no defaults, so null strings are stored as
        /// given. ParentCategory and RealItem are left unset.
        /// </summary>
        internal PictureNode(int categoryId, string newName, int pictureId, int pictureSetId, string languageShortId, string crc32, string datatype)
        {
            CategoryId = categoryId;
            Name = newName;
            Id = pictureId;
            PictureSetId = pictureSetId;
            LangShort = languageShortId;
            Crc32 = crc32;
            DataType = datatype;
        }

        /// <summary>
        /// Builds one node per row, keeping the order of the input list. A null list throws when
        /// the foreach starts.
        /// </summary>
        public static List<PictureNode> NewList(List<Dictionary<Enum, object>> pics)
        {
            List<PictureNode> list = new List<PictureNode>();
            foreach (var pic in pics)
                list.Add(new PictureNode(pic));
            return list;
        }

        #endregion

        public string Path
        {
            get
            {
                // Appends the parent's path in parentheses. For example, Name "Sunset" under a
                // category whose Path is "Nature" gives "Sunset (Nature)".
                return (ParentCategory != null) ? String.Format("{0} ({1})", Name, ParentCategory.Path) : Name;
            }
        }

        /// <summary>
        /// Sorts the list in place by Name.
        /// </summary>
        internal static void Sort(List<PictureNode> list)
        {
            list.Sort(comparer);
        }

        public bool Rename(string newName)
        {
            int docSetId;
            // A positive result means a picture set with this name already exists in the node's
            // category, so the rename is refused and the method returns false.
            if ((docSetId = getPictureSetIdByNameCat(newName, this.CategoryId)) > 0)
            {
                Console.WriteLine("Warning: Document \"{0}\" already exists under category-id {1} with the id {2}",
                    newName, this.CategoryId, docSetId);
            }
            else
            {
                // The name is written for the whole picture set, keyed by PictureSetId and not by
                // the picture's own Id.
                if (updatePictureName(this.PictureSetId, newName))
                {
                    Name = newName;

                    // The parent re-sorts its children because the new name can change this node's
                    // position among its siblings.
                    if (ParentCategory != null) 
                        ParentCategory.SortChildItems();

                    return true;
                }
                else
                {
                    Console.WriteLine("Warning: Document \"{0}\" could not be renamed under category-id {1}",
                        newName, this.CategoryId);
                }
            }
            return false;
        }

        internal bool Delete()
        {
            // The return value of the delegate is passed straight through, and a failure is also
            // logged to the console.
            var deleted = deletePictureAndPictureSet(this.Id);
            if (!deleted)
            {
                Console.WriteLine("Deletion of picture and picture set (picture_id {0}) has failed", this.Id);
            }
            return deleted;
        }

        internal bool ChangeCategory(int newCategoryId)
        {
            // Because && short-circuits, the category update runs only when the target category
            // has no picture set with this node's name. On success only CategoryId changes, and
            // ParentCategory stays as it was.
            if (getPictureSetIdByNameCat(this.Name, newCategoryId) <= 0 && updatePictureSetCategory(newCategoryId, this.PictureSetId))
            {
                CategoryId = newCategoryId;
                return true;
            }
            else
                return false;
        }
    }
}
