/*
 * Holds the HTML part of clipboard content in two directions. The constructor that takes raw
 * clipboard HTML keeps only the document head up to the start-fragment marker, records each link
 * tag as a DOCXLinkFileInfo in LinkFiles, and points its href at that file's URI. The constructor
 * that takes a document id pulls the stored HTML, link filenames and file bytes through the three
 * delegates. It derives NormalSpanStyle from the HTML and writes each link file into the temp
 * folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

namespace SingleFeeder
{
    public class DOCXClipboardHTMLContainer
    {
        #region delegates
        public delegate string GetDOCXClipboardHTMLDelegate(int docxDocumentId);
        public delegate List<string> GetLinkFilenamesOfDOCXDocumentDelegate(int docxDocumentId);
        public delegate byte[] GetDOCXLinkFileDataDelegate(int docxDocumentId, string filename);
        #endregion


        #region fields
        private const string startHTML = "<html";
        private const string startFragment = "<!--StartFragment-->";
        private const string endFragment = "<!--EndFragment-->";
        /// <summary>
        /// The whole pattern is one capture group, so Split also returns each matched marker as its
        /// own element. The html alternative needs a space after "&lt;html", so a bare
        /// "&lt;html&gt;" tag is not matched.
        /// </summary>
        private static Regex regexFragmentStartEnd = new Regex(string.Format(@"({0} [^<>]+>|{1}|{2})", startHTML, startFragment, endFragment), RegexOptions.Compiled);
        /// <summary>
        /// Matches only an unquoted rel value followed by a double-quoted href, in that order.
        /// </summary>
        private static Regex regexLinkFiles = new Regex(@"<link\s+rel=(?<rel>[\w-]+)\s+href=""(?<href>[^\""]+)""", RegexOptions.Compiled);
        private static Regex RegexMsoNormal = new Regex(@"p\.MsoNormal[,]?[^\{]*\{[^\{]*\}", RegexOptions.Compiled);
        private static Regex RegexNormalStyleEntry = new Regex(@"(?<name>[\w-]+)\s*:[^;]+;", RegexOptions.Compiled);

        private string normalSpanStyle;
        #endregion


        #region properties
        public string HTML { get; private set; }
        public List<DOCXLinkFileInfo> LinkFiles { get; private set; }
        public Guid FileId { get; private set; }
        public bool IsValid { get; private set; }
        #endregion


        #region read clipboard HTML
        public string NormalSpanStyle
        {
            get { return normalSpanStyle; }
        }

        public DOCXClipboardHTMLContainer(string html)
        {
            FileId = Guid.NewGuid();

            // keep the text from the <html ...> tag up to the marker <!--StartFragment-->
            StringBuilder sb = new StringBuilder();
            bool enabled = false;
            string s;
            // Example: "Version:1.0 <html
            // lang=x><head>h</head><!--StartFragment-->t<!--EndFragment-->" splits into
            // "Version:1.0 ", "<html lang=x>", "<head>h</head>", the start marker, "t", the end
            // marker and "". The result is "<html lang=x><head>h</head><!--StartFragment-->" plus
            // a line break, without the fragment text. If no html tag matched, only the marker is
            // kept.
            string[] parts = regexFragmentStartEnd.Split(html);
            for (int i = 0; i < parts.Length; i++)
            {
                s = parts[i];
                if (s.StartsWith(startHTML))
                {
                    enabled = true;
                }
                if (s == startFragment)
                {
                    enabled = false;
                    sb.AppendLine(s);
                }
                else if (enabled)
                {
                    sb.Append(s);
                }
            }
            HTML = sb.ToString();
            BuildLinkFileList();
            // In this path NormalSpanStyle is never set and stays null.
            IsValid = true;
        }

        private void BuildLinkFileList()
        {
            LinkFiles = new List<DOCXLinkFileInfo>();
            HTML = regexLinkFiles.Replace(HTML, match =>
            {
                System.Text.RegularExpressions.Group gHref = match.Groups["href"];
                DOCXLinkFileInfo lfi = new DOCXLinkFileInfo(this, match.Groups["rel"].ToString(), gHref.ToString());
                LinkFiles.Add(lfi);
                string s = match.ToString();
                if (lfi.IsValid)
                {
                    // replace href file path with uri (save) of link file
                    s = s.Substring(0, gHref.Index - match.Index) + lfi.FileUri + s.Substring(gHref.Index - match.Index + gHref.Length);
                }
                return s;
            });
        }
        #endregion


        #region write clipboard HTML
        /// <summary>
        /// If the id is zero or negative, or the fetched HTML is null or empty, IsValid stays false
        /// and LinkFiles stays null.
        /// </summary>
        public DOCXClipboardHTMLContainer(int docxDocumentId, GetDOCXClipboardHTMLDelegate getDOCXClipboardHTML, GetLinkFilenamesOfDOCXDocumentDelegate getLinkFilenamesOfDOCXDocument, GetDOCXLinkFileDataDelegate getDOCXLinkFileData)
        {
            if (docxDocumentId > 0)
            {
                HTML = getDOCXClipboardHTML(docxDocumentId);
                if (!string.IsNullOrEmpty(HTML))
                {
                    ExtractNormalSpanStyle();
                    byte[] data;
                    string tempPath = TempFileManager.GetTempPath();
                    foreach (string filename in getLinkFilenamesOfDOCXDocument(docxDocumentId))
                    {
                        string targetPath = Path.Combine(tempPath, filename);
                        // Filenames that resolve outside the temp folder, such as ones containing
                        // "..", are skipped and not written.
                        if (!IsInsideFolder(tempPath, targetPath))
                        {
                            continue;
                        }
                        // FileMode.Create overwrites a file of the same name left by an earlier
                        // call.
                        using (FileStream fs = new FileStream(targetPath, FileMode.Create))
                        {
                            data = getDOCXLinkFileData(docxDocumentId, filename);
                            fs.Write(data, 0, data.Length);
                        }
                    }
                    IsValid = true;
                }
            }
        }

        private static bool IsInsideFolder(string folder, string path)
        {
            string baseFull = Path.GetFullPath(string.IsNullOrEmpty(folder) ? "." : folder);
            // The trailing separator keeps a sibling such as "temp2" from counting as inside
            // "temp". The check ignores case, and an empty folder means the current directory.
            if (!baseFull.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                baseFull += Path.DirectorySeparatorChar;
            }
            return Path.GetFullPath(path).StartsWith(baseFull, StringComparison.OrdinalIgnoreCase);
        }

        private void ExtractNormalSpanStyle()
        {
            // HTML might contain a style for object type 'p' and class 'MsoNormal'
            StringBuilder sb = new StringBuilder();
            // Only the first MsoNormal rule is used. From "p.MsoNormal {margin:0cm;
            // font-size:11pt; font-family:Calibri;}" the result is "font-size:11pt;
            // font-family:Calibri; " because margin is dropped.
            Match msoNormalMatch = RegexMsoNormal.Match(HTML);
            if (msoNormalMatch.Success)
            {
                foreach (Match me in RegexNormalStyleEntry.Matches(msoNormalMatch.Value))
                {
                    string name = me.Groups["name"].Value;
                    if (name.Contains("font") || name.Contains("language") || name == "line-height")  // relevant styles
                    {
                        sb.Append(me);
                        sb.Append(' ');
                    }
                }
            }
            normalSpanStyle = sb.ToString();
        }
        #endregion
    }
}
