using System;
using System.IO;

namespace SingleFeeder
{
    /// <summary>
    /// A file that clipboard HTML links to (&lt;link rel=... href="..."&gt;), stored with the DOCX document.
    /// </summary>
    public class DOCXLinkFileInfo
    {
        public DOCXLinkFileInfo(DOCXClipboardHTMLContainer container, string relationshipName, string href)
        {
            RelationshipName = relationshipName;
            Uri uri;
            Filepath = Uri.TryCreate(href, UriKind.Absolute, out uri) && uri.IsFile ? uri.LocalPath : href;
            IsValid = !string.IsNullOrEmpty(Filepath) && File.Exists(Filepath);
            if (IsValid)
            {
                // The stored name carries the container's id, so files of several clippings
                // (all called e.g. filelist.xml) do not meet in the temp folder they are restored to.
                Filename = string.Format("{0}_{1}", container.FileId, Path.GetFileName(Filepath));
                FileUri = new Uri(Path.Combine(TempFileManager.GetTempPath(), Filename)).AbsoluteUri;
            }
        }

        public bool IsValid { get; private set; }
        public string RelationshipName { get; private set; }
        /// <summary>Path of the linked file as the clipboard names it.</summary>
        public string Filepath { get; private set; }
        /// <summary>Name under which the file is stored and restored.</summary>
        public string Filename { get; private set; }
        /// <summary>URI of the file where it is restored when the HTML is loaded again.</summary>
        public string FileUri { get; private set; }
    }
}
