/*
 * Converts between MIF device-independent file names, in which codes such as <v\>, <h\>, <c\> and
 * <u\> mark volume, host, component and up, and Windows paths. ConvertIntoWindowsFileName splits
 * the name at these codes, decodes the MIF escapes in each piece, and joins the pieces. Names that
 * begin with neither a volume nor a host code are placed under the container's original directory.
 * ConvertFileNamesForExport walks from a file up through its parent directories and builds both
 * the coded name and a slash-separated name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.IO;

namespace SingleFeeder
{
    public class MIFInsetFileNameConverter
    {
        #region Members
        /// <summary>
        /// Only the lowercased first letter of each name is used, giving the codes &lt;r\&gt;,
        /// &lt;v\&gt;, &lt;h\&gt;, &lt;c\&gt; and &lt;u\&gt;.
        /// </summary>
        private enum FileNameDICode
        {
            Root,
            Volume,
            Host,
            Component,
            Up
        }
        /// <summary>
        /// Output form of each code, with a single backslash, e.g. "&lt;c\&gt;".
        /// </summary>
        static Dictionary<FileNameDICode, string> outputFileNameDICodes =
            Enum.GetValues(typeof(FileNameDICode)).OfType<FileNameDICode>().ToDictionary(
                code => code,
                code =>
                {
                    bool forRegex = false;
                    return FormatFileNameDICode(code.ToString(), forRegex);
                });

        /// <summary>
        /// One named group per code, such as (?&lt;Volume&gt;&lt;v\\&gt;), joined by alternation,
        /// so the group that succeeded identifies the code.
        /// </summary>
        static Regex regexFileNameDICodes =
            new Regex(String.Format(@"({0})",
                String.Join(@")|(",
                    Enum.GetNames(typeof(FileNameDICode)).Select(
                        code => { return String.Format(@"?<{0}>{1}", code, FormatFileNameDICode(code)); }
                    )
                )
            ), RegexOptions.Compiled);

        /// <summary>
        /// "Component" gives "&lt;c\\&gt;" for a regex and "&lt;c\&gt;" for output.
        /// </summary>
        static string FormatFileNameDICode(string code, bool forRegex = true)
        {
            string delimiter = forRegex ? @"\\" : @"\";
            return '<' + code.First().ToString().ToLower() + delimiter + '>';
        }

        /// <summary>
        /// Accepts exactly one letter followed by a colon, such as "C:".
        /// </summary>
        static Regex regexDriveLetter = new Regex(@"\A[a-zA-Z]{1}:\z", RegexOptions.Compiled);

        MIFContainerBase container;
        string mifPath;
        bool createPackage;
        #endregion Members

        public MIFInsetFileNameConverter(MIFContainerBase container, bool createPackage = false)
        {
            this.container = container;
            this.createPackage = createPackage;
            // Captured once, so later changes to the container's directory are not seen.
            this.mifPath = this.container.OriginalDirectoryName;
        }

        /// <summary>
        /// "&lt;v\&gt;C:&lt;c\&gt;docs&lt;c\&gt;fig.tif" yields "C:\", "docs" and "fig.tif",
        /// combined as "C:\docs\fig.tif". The root code, a volume or host code that is not first,
        /// and a piece after the volume that is not a drive all return false.
        /// </summary>
        public bool ConvertIntoWindowsFileName(string deviceIndependentFilename, out string windowsFileName)
        {
            windowsFileName = null;

            List<string> parts = new List<string>();
            int lastIndex = 0;
            bool haveFilenameDICode = false;
            bool haveVolume = false;
            foreach (Match match in regexFileNameDICodes.Matches(deviceIndependentFilename))
            {
                if (SharedExtensions.Groups(match, FileNameDICode.Volume).Success)
                {
                    if (haveFilenameDICode || 0 != match.Index)
                    {
                        return false;
                    }
                    haveFilenameDICode = true;
                    haveVolume = true;
                }
                else if (SharedExtensions.Groups(match, FileNameDICode.Host).Success)
                {
                    if (haveFilenameDICode || 0 != match.Index)
                    {
                        return false;
                    }
                    haveFilenameDICode = true;

                    // A leading "\\" part makes Path.Combine produce a UNC path.
                    parts.Add(@"\\");
                }
                else if (SharedExtensions.Groups(match, FileNameDICode.Up).Success)
                {
                    parts.Add(@"..");
                }
                else if (!SharedExtensions.Groups(match, FileNameDICode.Component).Success)
                {
                    return false;
                }

                int separatorLength = match.Index - lastIndex;
                if (separatorLength > 0)
                {
                    string component = MIFContainerBase.MIFDecode(deviceIndependentFilename.Substring(lastIndex, separatorLength));
                    if (haveVolume)
                    {
                        if (!regexDriveLetter.IsMatch(component))
                        {
                            return false;
                        }
                        haveVolume = false;
                        parts.Add(component + @"\");
                    }
                    else
                    {
                        parts.Add(component);
                    }
                }

                lastIndex = match.Index + match.Length;
            }

            if (lastIndex > 0 && lastIndex < deviceIndependentFilename.Length)
            {
                parts.Add(MIFContainerBase.MIFDecode(deviceIndependentFilename.Substring(lastIndex)));
            }

            if (!haveFilenameDICode && !String.IsNullOrEmpty(mifPath))
            {
                parts.Insert(0, mifPath);
            }

            windowsFileName = Path.Combine(parts.ToArray());
            return true;
        }
        public void ConvertFileNamesForExport(string windowsFileName, out string deviceIndependentFileName, out string oldFileName)
        {
            List<string> deviceIndependent = new List<string>();
            List<string> referenceDocument = new List<string>();

            FileInfo fileInfo = new FileInfo(windowsFileName);
            string fileName = container.MIFEncode(fileInfo.Name);
            deviceIndependent.Insert(0, fileName);
            referenceDocument.Insert(0, fileName);

            DirectoryInfo parentDirectory = fileInfo.Directory;
            while (null != parentDirectory)
            {
                deviceIndependent.Insert(0, outputFileNameDICodes[FileNameDICode.Component]);
                // In package mode the walk stops at the export directory; for an export directory
                // "C:\out", "C:\out\fig.tif" gives "<c\>fig.tif" and "fig.tif". FullName must
                // equal the directory string exactly.
                if (createPackage && parentDirectory.FullName == container.ExportDirectoryName)
                {
                    break;
                }
                referenceDocument.Insert(0, "/");
                if (parentDirectory.Name != parentDirectory.Root.Name)
                {
                    string dirName = container.MIFEncode(parentDirectory.Name);
                    deviceIndependent.Insert(0, dirName);
                    referenceDocument.Insert(0, dirName);
                }
                else
                {
                    // "C:\docs\fig.tif" ends as "<v\>C:<c\>docs<c\>fig.tif" and "C:/docs/fig.tif";
                    // the drive name is not MIF-encoded.
                    string dirName = parentDirectory.Name.TrimEnd(new char[] { '\\' });
                    deviceIndependent.Insert(0, dirName);
                    referenceDocument.Insert(0, dirName);
                    deviceIndependent.Insert(0, outputFileNameDICodes[FileNameDICode.Volume]);
                    break;
                }

                parentDirectory = parentDirectory.Parent;
            }

            deviceIndependentFileName = String.Concat(deviceIndependent.ToArray());
            oldFileName = String.Concat(referenceDocument.ToArray());
        }
    }
}
