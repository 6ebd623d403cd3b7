/*
 * Builds module file names of the form module_<id>_<lang><extension> and recognizes such paths as
 * modules of the current database. CreateModuleFilePath produces the name inside a shared
 * directory. IsValidModule parses a path with a regex that also requires the folder just above the
 * file to end in a GUID, then checks that GUID and the module id against callbacks supplied by the
 * caller.
 */
#region Using Directives

using System;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows;

#endregion

namespace SingleFeeder
{
    public class ModuleHelper
    {
        private const string modulePrefix = "module";
        private const string moduleSeperator = "_";

        private const string groupDatabaseId = "databaseId";
        private const string groupModuleId = "moduleId";

        public static string CreateModuleFilePath(string sharedDocumentDirectory, int moduleDocumentId, string langShort, DocumentType documentType)
        {
            var dir = sharedDocumentDirectory;

            string fileExtension = null;

            // The extension is chosen before the directory is checked, so an unsupported type
            // throws NotImplementedException whatever the directory. Example: id 42, langShort
            // "en" and DOCX give dir\module_42_en.docx.
            switch (documentType)
            {
                case DocumentType.MIF:
                    fileExtension = ".mif";
                    break;

                case DocumentType.DOCX:
                    fileExtension = ".docx";
                    break;

                default:
                    throw new NotImplementedException(String.Format("This type of Document is not supported yet: {0}", documentType));
            }
            

            SimpleHelper.ThrowOnInvalidDirectory(dir, false);

            return Path.Combine(
                dir, 
                modulePrefix + moduleSeperator + moduleDocumentId + moduleSeperator + langShort + fileExtension);
        }

        public delegate DocumentTree? GetDocumentTreeDelegate(int documentId);
        public delegate Guid GetDatabaseIdDelegate(bool queryAnyway = false);

        /// <summary>
        /// Captures the GUID folder, one or more backslashes, then
        /// module_&lt;digits&gt;_&lt;letters&gt;.&lt;ext&gt;. The extension group is named after
        /// whichever DocumentType value matched and is compared case-insensitively, and \z pins the
        /// match to the end of the path.
        /// </summary>
        static Regex regexModuleFileName = new Regex(
            String.Format(
                @"(?<{0}>{1})\\+{2}{3}(?<{4}>\d+){3}[a-zA-Z]+\.(?i)((?<{5}>{5})|(?<{6}>{6}))(?-i)\z",
                groupDatabaseId, 
                @"[A-F0-9a-f]{8}-[A-F0-9a-f]{4}-[A-F0-9a-f]{4}-[A-F0-9a-f]{4}-[A-F0-9a-f]{12}",
                modulePrefix, 
                moduleSeperator, 
                groupModuleId,
                DocumentType.DOCX,
                DocumentType.MIF
            ),
            RegexOptions.Compiled);

        public static bool IsValidModule(ModuleHelper.GetDocumentTreeDelegate getDocumentTree, ModuleHelper.GetDatabaseIdDelegate getDatabaseId, string path, DocumentType documentType, out int moduleId)
        {
            var matches = regexModuleFileName.Match(path);

            if (matches.Success)
            {
                var databaseId = Guid.Parse(matches.Groups[groupDatabaseId].Value);
                // Int32.Parse throws OverflowException for a digit run too large for int.
                moduleId = Int32.Parse(matches.Groups[groupModuleId].Value);
                if (databaseId == getDatabaseId(false) && getDocumentTree(moduleId) == DocumentTree.Module)
                {
                    if (SharedExtensions.Groups(matches, documentType).Success)
                    {
                        return true;
                    }
                }
            }
            // moduleId is reset to 0 whenever the path is rejected.
            moduleId = 0;
            return false;
        }
    }
}
