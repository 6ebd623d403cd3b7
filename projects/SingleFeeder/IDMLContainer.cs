/*
 * Wraps an IDML package, a zip archive held fully in memory, and the story, spread, style and
 * preference parts listed in its design map. The file constructor takes the import path: it reads
 * the archive from disk, and the result can be converted to XAML or stored in the database with
 * CreateInDB. The id constructor and Export take the export path: they load the stored package
 * from the database, rewrite each story from span data, apply a language code and leave the result
 * for SaveAs. The noPackage and updateBeforeExport flags decide when PrepareForExport must dispose
 * and reload the package, so that exports start from the stored content.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using Ionic.Zip;

namespace SingleFeeder
{
    public class IDMLContainer : IDisposable
    {
        /// <summary>
        /// In-memory archive that every part reads entries from and writes entries back into;
        /// nothing reaches disk or the database until it is saved.
        /// </summary>
        ZipFile package;
        IDMLDesignMap designMap;

        Dictionary<string, IDMLStory> stories;
        Dictionary<string, IDMLSpread> spreads;
        IDMLStyles styles;
        IDMLPreferences preferences;

        /// <summary>
        /// Together with IsExport, records the mode in effect when the parts were opened; OpenParts
        /// only loads styles and preferences when IsExport is set. Both are false after the import
        /// constructor finishes and after Dispose.
        /// </summary>
        public bool IsImport { get; private set; }
        public bool IsExport { get; private set; }
        public string Filename { get; private set; }
        public string OriginalLanguageShort { get; private set; }
        public string ExportLanguageShort { get; private set; }
        public string ExportLanguageCode { get; private set; }
        /// <summary>
        /// Stays 0 until CreateInDB or the id constructor sets it; the database loaders do nothing
        /// unless it is positive.
        /// </summary>
        public int IDMLDocumentId { get; private set; }
        public int ParentDocumentId { get; private set; }
        /// <summary>
        /// Cleared by PrepareForExport at the start of every export and set only through
        /// MarkExportError.
        /// </summary>
        public bool ExportError { get; private set; }

        /// <summary>
        /// True while no archive is open; Dispose and LoadPackageFromDatabase check it so neither
        /// acts twice.
        /// </summary>
        bool noPackage = true;
        bool updateBeforeExport = true; //if IW is open already, we don't have to update again before exporting

        public IDMLContainer(string filename)
        {
            IsImport = true;

            Filename = filename;
            //read all bytes of file into memory stream (needs to be opened ReadWrite so we can save it later)
            var ms = new MemoryStream();
            using (var file = File.OpenRead(filename))
                file.CopyTo(ms);
            OpenPackageFromStream(ms);

            // The chained assignment sets all three to false, so the first PrepareForExport keeps
            // this in-memory package instead of disposing it and reloading from the database.
            noPackage = updateBeforeExport = IsImport = false; //we don't need these anymore
        }

        public IDMLContainer(int idmlDocumentId, IDatabaseCommands dbCommands)
        {
            IsExport = true;
            IDMLDocumentId = idmlDocumentId;
            // Metadata must load first, because it fills Filename and the language fields before
            // the package parts are opened.
            LoadMetadataFromDatabase(dbCommands);
            LoadPackageFromDatabase(dbCommands);
        }

        void OpenParts()
        {
            //open designmap first to get the list of stories and spreads
            designMap = new IDMLDesignMap(this, designmapFilename);
            GetStories();
            GetSpreads();

            // The mode flags must already be set here, since they decide whether the styles and
            // preferences parts are read.
            if (IsExport)
            {
                GetStyles();
                GetPreferences();
            }
        }

        public void PrepareForExport(IDatabaseCommands dbCommands)
        {
            ExportError = false;
            // Dispose sets noPackage back to true, which lets LoadPackageFromDatabase below read
            // the stored content again; without it the edits from an earlier export would stay in
            // the archive.
            if(updateBeforeExport)
                Dispose();

            IsImport = false;
            IsExport = true;
            LoadPackageFromDatabase(dbCommands);
        }

        void LoadMetadataFromDatabase(IDatabaseCommands dbCommands)
        {
            // With an id of 0 or less, the metadata properties keep their current values.
            if (IDMLDocumentId > 0)
            {
                string filename, originalLangShort;
                int parentDocId;
                dbCommands.GetIDMLDocument(IDMLDocumentId, out filename, out originalLangShort, out parentDocId);
                Filename = filename;
                OriginalLanguageShort = originalLangShort;
                ParentDocumentId = parentDocId;
            }
        }

        void LoadPackageFromDatabase(IDatabaseCommands dbCommands)
        {
            // Loads only when no archive is open and a database row exists, so a package kept from
            // import is reused as it is.
            if (noPackage && IDMLDocumentId > 0)
            {
                var ms = new MemoryStream();
                dbCommands.GetIDMLDocumentContent(IDMLDocumentId, ms);
                OpenPackageFromStream(ms);
                updateBeforeExport = noPackage = false; //we don't need these anymore
            }
        }

        void OpenPackageFromStream(MemoryStream packageStream)
        {
            // The stream was just filled and sits at its end, and ZipFile.Read reads from the
            // current position, so it is rewound first.
            packageStream.Position = 0;
            package = ZipFile.Read(packageStream, new ReadOptions
            {
                StatusMessageWriter = System.Console.Out
            });
            OpenParts();
        }

        void GetStories()
        {
            stories = new Dictionary<string, IDMLStory>();
            var storyFileNames = designMap.GetStoryFileNames();
            foreach (string storyFileName in storyFileNames)
            {
                var story = new IDMLStory(this, storyFileName);
                // Stories are keyed by their ID, which Export matches against IDMLStoryId; a
                // duplicate ID makes Dictionary.Add throw.
                stories.Add(story.ID, story);
            }
        }

        void GetSpreads()
        {
            spreads = new Dictionary<string, IDMLSpread>();
            var spreadFileNames = designMap.GetSpreadFileNames();
            foreach (string spreadFileName in spreadFileNames)
            {
                var spread = new IDMLSpread(this, spreadFileName);
                spreads.Add(spread.ID, spread);
            }
        }

        void GetStyles()
        {
            var stylesFilename = designMap.GetStylesFileName();
            // If the design map names no styles file, the styles field is left as it was.
            if (!string.IsNullOrEmpty(stylesFilename))
                styles = new IDMLStyles(this, stylesFilename);
        }

        void GetPreferences()
        {
            var prefsFilename = designMap.GetPreferencesFileName();
            if (!string.IsNullOrEmpty(prefsFilename))
                preferences = new IDMLPreferences(this, prefsFilename);
        }

        internal ZipEntry GetEntryWithFileName(string fileName)
        {
            // Matches the entry name exactly and case-sensitively; returns null when no entry has
            // that name.
            return package.Entries.FirstOrDefault(entry => entry.FileName == fileName);
        }

        /// <summary>
        /// Entries alternate between a prefix name and its namespace URI: the idPkg prefix with the
        /// packaging URI, and the xml prefix with the XML namespace URI.
        /// </summary>
        static readonly string[] namespaces = new[] { IDMLNamespace.idPkg.ToString(), "http://ns.adobe.com/AdobeInDesign/idml/1.0/packaging", IDMLNamespace.xml.ToString(), "http://www.w3.org/XML/1998/namespace" };
        internal static XmlDocument LoadZipEntryAsXml(ZipEntry entry)
        {
            var xmlDoc = new XmlDocument();
            xmlDoc.PreserveWhitespace = true; //files in IDML should be using only one encoding, so we shouldn't modify any whitespace in process
            
            using (var stream = entry.OpenReader())
            using (var ms = new MemoryStream())
            {
                // The whole entry is buffered and rewound before XmlDocument parses it.
                stream.CopyTo(ms);
                ms.Position = 0;
                xmlDoc.Load(ms);
            }

            xmlDoc.RegisterNamespaces(namespaces);

            return xmlDoc;
        }

        public string GetInnerXaml()
        {
            var converter = new IDMLXamlConverter();

            // Every story appends to the one shared converter, in the dictionary's enumeration
            // order, before the combined XAML is read out.
            foreach (var story in stories.Values)
            {
                story.AppendXaml(converter);
            }

            return converter.GetInnerXaml();
        }

        void UpdateStoriesToPackage()
        {
            foreach (var story in stories.Values)
            {
                // Writes each story's in-memory XML back over its archive entry.
                story.ReplaceZipEntryWithCurrentContent();
            }
        }

        internal void RemoveZipEntry(ZipEntry zipEntry)
        {
            package.RemoveEntry(zipEntry);
        }

        internal ZipEntry CreateNewZipEntry(string fileName, Stream stream)
        {
            return package.AddEntry(fileName, stream);
        }

        public void CreateInDB(int parentDocumentId, string currentLangShort, IDatabaseCommands dbCommands)
        {
            try
            {
                // The new row id becomes IDMLDocumentId, which the two content updates below use.
                IDMLDocumentId = dbCommands.AddIDMLDocument(parentDocumentId, Filename, currentLangShort);
                ParentDocumentId = parentDocumentId;
                OriginalLanguageShort = currentLangShort;

                //put the original -- save ourselves the trouble of trying to reproduce it? (this keeps all the metadata in its own separate file)
                using (var ms = File.OpenRead(Filename))
                    dbCommands.UpdateIDMLDocumentOriginalContent(IDMLDocumentId, ms);

                //The main IDML file can contain more than one Story and Spread (e.g. blYouWontBelieve.idml), but only one IW Doc can connect to a IDML file, and one IDML To one IWDocument
                UpdateStoriesToPackage();

                //finally, write the package, which contains the (potentailly modified) main file into the Content so we can retrieve it later
                using (var ms = new MemoryStream())
                {
                    package.Save(ms);
                    // Save leaves the stream at its end, so it is rewound before the database
                    // reads it.
                    ms.Position = 0;
                    dbCommands.UpdateIDMLDocumentContent(IDMLDocumentId, ms);
                }
            }
            catch (Exception ex)
            {
                // The original exception is only written to the console; callers receive an
                // IDMLException with a resource message.
                System.Console.WriteLine("Error Saving IDML: \r\n{0}", ex);
                throw new IDMLException(XamlInterfaceResources.IDMLContainer_ExErrorSavingIDML);
            }
        }

        public void Export(Dictionary<SFParagraphTag, List<KeyValuePair<int, List<SFSpan>>>> allExportSpanData, string exportLanguageShort, IDatabaseCommands dbCommands)
        {
            System.Console.WriteLine("IDMLContainer.Export() language: '{0}'", exportLanguageShort);
            ExportLanguageShort = exportLanguageShort;
            // The language code is resolved before the package is reloaded; PrepareForExport does
            // not touch ExportLanguageCode.
            PerformExportLanguageCode(dbCommands);
            PrepareForExport(dbCommands);

            foreach (var kvp in stories)
            {
                string storyId = kvp.Key;
                var story = kvp.Value;
                // Only span data whose paragraph tag carries this story's ID reaches the story; a
                // story with no matching tags still gets its languages replaced and its entry
                // rewritten.
                var exportSpanData = allExportSpanData.Where(pair => pair.Key.IDMLStoryId == storyId).ToDictionary();

                story.ReplaceContent(exportSpanData);
                story.ReplaceAppliedLanguages();
                story.ReplaceZipEntryWithCurrentContent();
            }

            // When the LCID is not in the table, the stories are still rewritten, but the styles
            // and preferences entries keep their stored language.
            if (ExportLanguageCode != null)
            {
                if (styles != null)
                {
                    styles.ApplyLanguageCodeToAllStyles();
                    styles.ReplaceZipEntryWithCurrentContent();
                }

                if (preferences != null)
                {
                    preferences.ApplyDefaultLanguageCode();
                    preferences.ReplaceZipEntryWithCurrentContent();
                }
            }
            // Marks the archive as changed, so the next PrepareForExport disposes it and reloads
            // clean content from the database.
            updateBeforeExport = true;
        }

        //Must match list of languages in database.sql
        static Dictionary<int, string> exportLanguageCodes = new Dictionary<int, string>
        {
            {1033, "$ID/English: USA" },
            {2057, "$ID/English: UK" },
            {1031, "$ID/de_DE_2006" },
            {2055, "$ID/de_CH_2006" },
            {1036, "$ID/French" },
            {3084, "$ID/French: Canadian" },
            {3082, "$ID/IDX_Spanish" },
            {1027, "$ID/Catalan" },
            {1040, "$ID/Italian" },
            {2070, "$ID/Portuguese" },
            {1046, "$ID/Portuguese: Brazilian" },
            {1030, "$ID/Danish" },
            {1043, "$ID/nl_NL_2005" },
            {1044, "$ID/Norwegian: Bokmal" },
            {2068, "$ID/Norwegian: Nynorsk" },
            {1035, "$ID/Finnish" },
            {1053, "$ID/Swedish" },
        };

        /// <summary>
        /// Example: if the database returns 2057 for the export language, ExportLanguageCode
        /// becomes "$ID/English: UK"; for an LCID that is not in the table, it stays null.
        /// </summary>
        void PerformExportLanguageCode(IDatabaseCommands dbCommands)
        {
            ExportLanguageCode = null;

            int exportLCID = dbCommands.GetLanguageLCID(ExportLanguageShort);
            System.Console.WriteLine("LCID for export language in Database: {0}", exportLCID);
            string code;
            if(exportLanguageCodes.TryGetValue(exportLCID, out code))
            {
                System.Console.WriteLine("Resolved to language code '{0}'", code);
                ExportLanguageCode = code;
            }
        }

        /// <summary>
        /// Writes the current in-memory archive, including any export changes, to the given path.
        /// </summary>
        public void SaveAs(string filename)
        {
            package.Save(filename);
        }

        /// <summary>
        /// Entry name that OpenParts reads first; the design map lists the names of all the other
        /// parts.
        /// </summary>
        static string designmapFilename = "designmap.xml";

        /// <summary>
        /// Does nothing when no archive is open, so it can be called more than once. It closes the
        /// design map, stories and spreads but not styles or preferences, then sets the flags so
        /// the next export reloads from the database.
        /// </summary>
        public void Dispose()
        {
            if (!noPackage)
            {
                IsImport = IsExport = false;

                designMap.Close();

                foreach (var story in stories.Values)
                {
                    story.Close();
                }

                foreach (var spread in spreads.Values)
                {
                    spread.Close();
                }

                package.Dispose();
                updateBeforeExport = true;
                noPackage = true;
            }
        }

        internal void MarkExportError()
        {
            ExportError = true;
        }
    }
}
