using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace SingleFeeder
{
    /// <summary>
    /// Keeps the facet data of the insets that MIFXmlConverter took out of the XML, by inset id:
    /// the facet type, the import object (Unique) it belongs to and the facet lines as written
    /// (each beginning with &amp;). ConvertAndWriteFile decodes a facet into a picture file.
    /// </summary>
    public partial class MIFInsetConverter
    {
        #region Members
        private class Inset
        {
            public string Type;
            public int ImportObjectUnique;
            public List<string> Lines;
            public string FilePath;
        }

        /// <summary>
        /// In the order they were read, so the ids come back in document order.
        /// </summary>
        private Dictionary<string, Inset> insets = new Dictionary<string, Inset>();
        private List<string> insetOrder = new List<string>();
        private Dictionary<int, List<string>> insetKeysByUnique = new Dictionary<int, List<string>>();
        private HashSet<string> converted = new HashSet<string>();

        public List<string> InsetIds
        {
            get { return new List<string>(insetOrder); }
        }
        #endregion Members

        #region Inset data
        internal string AddInset(string type, int importObjectUnique, List<string> lines)
        {
            string id = Guid.NewGuid().ToString("N");
            insets.Add(id, new Inset() { Type = type, ImportObjectUnique = importObjectUnique, Lines = lines });
            insetOrder.Add(id);
            AddKey(importObjectUnique, id);
            return id;
        }

        internal string GetInsetType(string id)
        {
            return insets.ContainsKey(id) ? insets[id].Type : null;
        }

        /// <summary>
        /// The facet lines of the inset; an inset that this converter did not read is looked up
        /// by the database part. Null when none is found.
        /// </summary>
        internal List<string> GetInsetLines(string id)
        {
            if (insets.ContainsKey(id))
            {
                return insets[id].Lines;
            }
            List<string> lines = null;
            LoadInsetLines(id, ref lines);
            return lines;
        }

        internal void RegisterKeys(int importObjectUnique, List<string> insetIds, bool markAsConverted)
        {
            foreach (string id in insetIds)
            {
                if (!insetKeysByUnique.ContainsKey(importObjectUnique) || !insetKeysByUnique[importObjectUnique].Contains(id))
                {
                    AddKey(importObjectUnique, id);
                }
                if (markAsConverted)
                {
                    converted.Add(id);
                }
            }
        }

        private void AddKey(int importObjectUnique, string id)
        {
            if (!insetKeysByUnique.ContainsKey(importObjectUnique))
            {
                insetKeysByUnique.Add(importObjectUnique, new List<string>());
            }
            insetKeysByUnique[importObjectUnique].Add(id);
        }

        /// <summary>
        /// Renames an inset id in all tables.
        /// </summary>
        public void ChangeId(string oldId, string newId)
        {
            if (insets.ContainsKey(oldId))
            {
                insets.Add(newId, insets[oldId]);
                insets.Remove(oldId);
                insetOrder[insetOrder.IndexOf(oldId)] = newId;
            }
            foreach (List<string> ids in insetKeysByUnique.Values)
            {
                int index = ids.IndexOf(oldId);
                if (index >= 0)
                {
                    ids[index] = newId;
                }
            }
            if (converted.Remove(oldId))
            {
                converted.Add(newId);
            }
        }
        #endregion Inset data

        #region Conversion
        /// <summary>
        /// Writes the picture of the inset id (belonging to the import object importObjectUnique)
        /// into a file and returns its path. False when the inset is unknown, belongs to another
        /// import object, has no data, or counts as converted without a file of this converter.
        /// </summary>
        public bool ConvertAndWriteFile(string id, int importObjectUnique, out string path)
        {
            path = null;
            if (!insetKeysByUnique.ContainsKey(importObjectUnique) || !insetKeysByUnique[importObjectUnique].Contains(id))
            {
                return false;
            }
            Inset inset = insets.ContainsKey(id) ? insets[id] : null;
            if (inset != null && inset.FilePath != null)
            {
                path = inset.FilePath;
                return true;
            }
            if (converted.Contains(id))
            {
                return false;
            }
            List<string> lines = GetInsetLines(id);
            if (lines == null)
            {
                return false;
            }
            byte[] data = DecodeFacet(lines);
            if (data.Length == 0)
            {
                return false;
            }
            FileInfo file = null;
            CreateTempFile(id, ref file);
            path = (file != null) ? file.FullName : Path.GetTempFileName();
            File.WriteAllBytes(path, data);
            if (inset != null)
            {
                inset.FilePath = path;
            }
            converted.Add(id);
            return true;
        }

        /// <summary>
        /// Decodes facet lines: &amp;%… lines are facet options and carry no data, &amp;\x switches
        /// between hex data (two digits a byte) and character data (\\ is a backslash).
        /// </summary>
        public static byte[] DecodeFacet(List<string> lines)
        {
            List<byte> data = new List<byte>();
            bool hex = false;
            foreach (string line in lines)
            {
                string content = line.StartsWith("&") ? line.Substring(1) : line;
                if (content.StartsWith("%"))
                {
                    continue;
                }
                if (content.Trim() == @"\x")
                {
                    hex = !hex;
                }
                else if (hex)
                {
                    string digits = new string(content.Where(Uri.IsHexDigit).ToArray());
                    for (int i = 0; i + 1 < digits.Length; i += 2)
                    {
                        data.Add(Byte.Parse(digits.Substring(i, 2), NumberStyles.HexNumber));
                    }
                }
                else
                {
                    data.AddRange(Encoding.GetEncoding(28591).GetBytes(content.Replace(@"\\", @"\")));
                }
            }
            return data.ToArray();
        }
        #endregion Conversion

        #region Hooks of the other parts
        partial void LoadInsetLines(string id, ref List<string> lines);
        partial void CreateTempFile(string id, ref FileInfo file);
        #endregion Hooks of the other parts
    }
}
