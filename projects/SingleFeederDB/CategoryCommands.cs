using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using SingleFeeder.Properties;

namespace SingleFeeder
{
    public class CategoryCommands
    {
        /// <summary>
        /// The connector to the database.
        /// </summary>
        private IDatabaseConnector connector;

        private const string categoryIdParamName = "@categoryId";
        private const string rootParamName = "@root";
        private const string excelParamName = "@excel";

        /// <summary>
        /// Shared out-argument for row results that callers of this class never read; its value is
        /// overwritten by each call.
        /// </summary>
        private int result42 = 42;

        /// <summary>
        /// Commands for accessing the tbl_category table.
        /// </summary>
        /// <param name="connector">The given connector for accessing the database.</param>
        public CategoryCommands(IDatabaseConnector connector)
        {
            this.connector = connector;
            this.nodes = new ReadDatabaseNodeCommands(connector);

        }

        /// <summary>
        /// The node commands for accessing several nodes.
        /// </summary>
        private ReadDatabaseNodeCommands nodes;

        /// <summary>
        /// Gets the id of category in database by name.
        /// </summary>
        /// <param name="categoryName">Understandable name.</param>
        /// <param name="parentId">Id of parent (usually, type index).</param>
        /// <returns>The category id, or -1 if it was not found.</returns>
        public int GetCategoryId(string categoryName, int parentId, int treeId)
        {
            int category_id;

            string sql = "SELECT id_category " +
                         "FROM tbl_category " +
                         "WHERE name = @name and " +
                               "parent_id = " + parentId + " and " +
                               "tree = " + treeId + ";";

            // The name is encoded before comparison because names are stored encoded; exactly one
            // returned row is treated as found, anything else gives -1.
            if (1 == connector.ExecuteSql(sql, MySqlWrapper.CreateParameter("@name", DatabaseHelper.EncodeString(categoryName)), 0, out category_id))
            {
                return category_id;
            }
            return -1;
        }

        public string GetCategoryNameById(int CategoryId)
        {
            string category_name;

            string sql = "SELECT name FROM tbl_category WHERE id_category =" + CategoryId + ";";

            // The return value is ignored, so a missing category yields whatever the connector
            // leaves in category_name.
            connector.ExecuteSql(sql, 0, out category_name);

            return category_name;
        }

        public int GetCategoryParentId(int CategoryId)
        {
            int parent_id;

            string sql = "SELECT parent_id FROM tbl_category WHERE id_category =" + CategoryId + ";";

            // Zero or several rows count as not found and give -1.
            if (1 == connector.ExecuteSql(sql, 0, out parent_id))
            {
                return parent_id;
            }
            else
                return -1;
        }

        public List<Dictionary<Enum, object>> GetCategoriesFromTree(int treeId)
        {
            // Reads every column of the tree's categories, sorted case-insensitively by name.
            return this.nodes.GetAllNodes<TblCategoryColumn>
                                (
                                    Enum.GetValues(typeof(TblCategoryColumn)),
                                    "tbl_category",
                                    string.Format("WHERE tree = {0} ORDER BY lower(name)", treeId)
                                );
        }

        public int GetCategoryCount()
        {
            // COUNT comes back boxed as a 64-bit value, so it is unboxed to long first; a direct
            // cast to int would throw InvalidCastException. Counts above int range overflow
            // silently in this unchecked cast.
            return (int)(long)this.connector.ExecuteScalar("SELECT COUNT(id_category) FROM tbl_category", null);
        }

        /// <summary>
        /// Checks if it is allowed to delete a category by the categoryId - only if there will be no duplicated
        /// entries produced for documents and categories.
        /// </summary>
        /// <param name="categoryId">The id of the category.</param>
        /// <param name="parentId">The id of the parent category.</param>
        /// <param name="treeId">The tree id.</param>
        /// <returns>True if it is allowed to delete, else false.</returns>
        public bool DeleteCategoryAllowed(int categoryId, int parentId, int treeId)
        {
            // Tree 3 holds pictures, which live in tbl_picture; every other tree reads
            // tbl_document.
            var documentView = treeId == 3 ? "tbl_picture" : "tbl_document";
            // The tree filter is applied only to documents; picture rows are matched by category
            // alone.
            var treeAndIdClause = treeId == 3 ? string.Empty : string.Format(" AND tree = {0}", treeId);
            int count;

            // The sum adds two counts: documents (or pictures) in this category whose names
            // already exist in the parent, and subcategories whose names already exist among the
            // parent's other children. Any non-zero total means moving them up would create
            // duplicate names. For example, 2 clashing documents plus 1 clashing subcategory gives
            // 3, and deletion is refused.
            var result = this.connector.ExecuteSql(string.Format(
                                                                    @"SELECT
                                                    (
                                                    SELECT count(*) FROM {0}
                                                    WHERE category_id = {1}
                                                    AND `name` IN
                                                    (SELECT `name` FROM {0} WHERE category_id = {2}{4})
                                                    )
                                                    +
                                                    (
                                                    SELECT count(*) FROM tbl_category
                                                    WHERE parent_id = {1}
                                                    AND `name` IN
                                                    (SELECT `name` FROM tbl_category WHERE parent_id = {2} AND tree = {3} AND id_category <> {1})
                                                    )
                                                    AS `count`;
                                                    ",
                                                                                                                documentView,
                                                                                                                categoryId,
                                                                                                                parentId,
                                                                                                                treeId,
                                                                                                                treeAndIdClause
                                                                                                                ),
                                                                                                                0,
                                                                                                                out count);

            // Deletion is allowed only when the query returned exactly one value and that value is
            // zero, so a failed query also refuses deletion.
            return result == 1 && count == 0;
        }

        /// <summary>
        /// Helper method that moves all documents, pictures and category subnodes to new parent node
        /// </summary>
        /// <param name="ParentId">Id of new parent.</param>
        /// <param name="CategoryId">Id of category to delete.</param>
        private bool DeleteCategoryHelper(int ParentId, int CategoryId)
        {
            // Order matters: contents are moved to the parent before the category row is deleted.
            // Short-circuiting stops at the first failed step, and earlier moves are not undone.
            return UpdateCategoryForDocuments(ParentId, CategoryId)
                    && UpdateCategoryForPictures(ParentId, CategoryId)
                    && UpdateParentForCategories(ParentId, CategoryId);
        }

        /// <summary>
        /// Deletes category by category id.
        /// </summary>
        /// <param name="CategoryId">Id of deleting category.</param>
        public bool DeleteCategory(int CategoryId)
        {
            // If the category is not found, the parent id is -1 and the contents are moved to
            // parent -1.
            int ParentId = this.GetCategoryParentId(CategoryId);

            // The row is deleted only after every child reference has been repointed, so no
            // document, picture or subcategory is left pointing at a missing category.
            return DeleteCategoryHelper(ParentId, CategoryId) &&
                    connector.ExecuteNonQuery("DELETE FROM tbl_category WHERE id_category =" + CategoryId + ";", ref result42);
        }

        /// <summary>
        /// Updates document's category to new category's id
        /// </summary>
        /// <param name="newCategoryId">New category id</param>
        /// <param name="oldCategoryId">Old category id</param>
        public bool UpdateCategoryForDocuments(int newCategoryId, int oldCategoryId)
        {
            return connector.ExecuteNonQuery("UPDATE tbl_document SET category_id = "
                                                + newCategoryId + " WHERE category_id =" + oldCategoryId + ";", ref result42);
        }

        /// <summary>
        /// Updates document category ID in tbl_documents table.
        /// </summary>
        /// <param name="newCategoryId">New category id.</param>
        /// <param name="documentId">Id of the document.</param>
        /// <returns>True if query was succeseful</returns>
        public bool UpdateDocumentCategory(int newCategoryId, int documentId)
        {
            return connector.ExecuteNonQuery("UPDATE tbl_document SET category_id = "
                                                + newCategoryId + " WHERE id_document =" + documentId + ";", ref result42);
        }

        /// <summary>
        /// Updates category ID in tbl_picture table.
        /// </summary>
        public bool UpdateCategoryForPictures(int new_category_id, int old_category_id)
        {

            return this.connector.ExecuteNonQuery(
                    string.Format("UPDATE tbl_picture SET category_id = {0} WHERE category_id = {1};",
                        new_category_id,
                        old_category_id),
                    ref result42);
        }

        /// <summary>
        /// A null categoryId is passed on as a nullable parameter, so the sets can be detached from
        /// any category.
        /// </summary>
        public bool UpdateCategoryForTranslationSets(int? categoryId, Dictionary<int, HashSet<int>> tranIdsAndDependencies)
        {
            // The keys of the dictionary are ignored; only the dependent translation set ids are
            // updated, each once, because duplicates are removed.
            var tranSetIds = tranIdsAndDependencies.SelectMany(pair => pair.Value).Distinct().ToArray();

            // An empty id list would produce "IN ()", which is invalid SQL, so the method returns
            // success without touching the database.
            if (tranSetIds.Length == 0)
            { 
                return true;
            }

            // Initial value is overwritten by the call; the row count is not used for the result.
            int rows = 42;
            return 
                this.connector.ExecuteNonQueryWithParam(
                                string.Format(
                                    "UPDATE tbl_translation_set SET category_id = {0} WHERE id_translation IN ({1})",
                                    CategoryCommands.categoryIdParamName,
                                    string.Join(",", tranSetIds)
                                ),
                    this.connector.GetNullableAsParameter(categoryId, CategoryCommands.categoryIdParamName),
                    ref rows
            );
        }

        /// <summary>
        /// Adds category to database.
        /// </summary>
        /// <param name="Name">Category name.</param>
        /// <param name="ParentId">Category ID.</param>
        /// <returns>New category's id</returns>
        public int AddCategory(string Name, int ParentId, int TreeId)
        {
            string sql = "INSERT INTO tbl_category (name,parent_id,tree) VALUES (@data," + ParentId + "," + TreeId + ");";
            long res = -1;

            // The value written to res is returned as the new category id; -1 signals failure. The
            // name is encoded the same way as in GetCategoryId, so lookups match the stored form.
            if (connector.ExecuteNonQueryWithParam(sql, MySqlWrapper.CreateParameter("@data", DatabaseHelper.EncodeString(Name)), ref res))
            {
                return (Int32)res;
            }
            return -1;
        }

        /// <summary>
        /// Adds default categories to database.
        /// </summary>
        public bool AddDefaultCategories()
        {
            // Seeds two fixed rows: root with id 1 and no parent in tree 0, and the Excel category
            // with id -10000 under root in tree 1. Because the ids are explicit, running this
            // twice fails on the duplicate keys.
            return connector.ExecuteNonQueryWithParams(
                    string.Format(@"INSERT INTO `tbl_category` (`id_category`, `name`, `parent_id`, `tree`) VALUES
                        (1, {0}, NULL, 0),
                        ({1}, {2}, 1, {3});", rootParamName, -10000, excelParamName, 1),
                    new DbParameter[] { 
                    MySqlWrapper.CreateParameter(rootParamName, DatabaseHelper.EncodeString(Properties.Resources.RootCategoryName)),
                    MySqlWrapper.CreateParameter(excelParamName, DatabaseHelper.EncodeString(Properties.Resources.ExcelCategoryName))}, 
                    ref result42);
        }

        /// <summary>
        /// Updates parent ID in categories.
        /// </summary>
        /// <param name="ParentId">New parent's id</param>
        /// <param name="OldParentId">Old parent id</param>
        public bool UpdateParentForCategories(int ParentId, int OldParentId)
        {
            // Moves all direct children of OldParentId to ParentId; grandchildren keep their
            // parent and move along with them.
            return connector.ExecuteNonQuery("UPDATE tbl_category SET parent_id =" + ParentId + " WHERE parent_id =" + OldParentId + ";", ref result42);
        }


        /// <summary>
        /// Update the parent id of a category.
        /// </summary>
        /// <param name="NewParentId">The new parent id</param>
        /// <param name="CategoryId">Id of the category whose parent_id should be updated.</param>
        /// <returns>True, if the update was successful. Else false.</returns>
        public bool UpdateCategoryParent(int NewParentId, int CategoryId)
        {
            int rows = 42;
            return
                connector.ExecuteNonQuery(
                    string.Format(
                        "UPDATE tbl_category SET parent_id = {0} WHERE id_category = {1}",
                        NewParentId,
                        CategoryId),
                        ref rows);
        }

        /// <summary>
        /// Changes category's Name to NewName
        /// </summary>
        /// <param name="Name">New name</param>
        public bool UpdateCategoryName(int categoryId, string Name)
        {
            // The new name is encoded and bound as a parameter; the id is concatenated as an
            // integer.
            string sql = "UPDATE tbl_category SET name = @name WHERE id_category=" + categoryId + ";";
            int rows = 42;
            return connector.ExecuteNonQueryWithParams(sql, new DbParameter[] { MySqlWrapper.CreateParameter("@name", DatabaseHelper.EncodeString(Name)) }, ref rows);
        }
    }
}
