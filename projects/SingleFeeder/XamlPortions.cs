/*
 * Breaks a XAML string into XamlPortion pieces, first at each custom1:moduleRange tag and then at
 * each t:Paragraph tag, and merges neighbouring pieces that JoinAllowed accepts. When module XAML
 * is passed in, it replaces the content that follows a matching range-start tag. Without module
 * XAML, that content is kept as hidden module portions. Enumeration, Count and ToString read the
 * same list through filters on IsModuleXaml. ModuleXamls rebuilds each module's text from the
 * portions carrying its id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using sfEditor_.Assist;

namespace SingleFeeder
{
    public class XamlPortions : IEnumerable<XamlPortion>
    {
        public const string ParagraphStart = "<t:Paragraph";
        private List<XamlPortion> portions;
        private bool includeModules;
        private IEnumerable<int> moduleIds;
        private int infoIndex;
        private DocumentPositionContainer positionContainer;
        private static char[] seperatorGT = new char[] { '>' };
        private static string[] rangeSeperator = new string[] { "<custom1:moduleRange" };
        private static string[] paragraphSeperator1 = new string[] { "<t:Paragraph " };
        private static string[] paragraphSeperator2 = new string[] { "<t:Paragraph>" };


        /// <summary>
        /// Passing null or an empty dictionary turns module merging off, so range content is kept
        /// as hidden module portions.
        /// </summary>
        public XamlPortions(string xaml, Dictionary<int, string> moduleXamls)
            : this(xaml, moduleXamls, false) { }

        private XamlPortions(string xaml, Dictionary<int, string> moduleXamls, bool bypassModuleXaml)
        {
            // moduleRange works in a such way that part for module replacement is skipped already in prepare2, 
            // therefore we consider as module only portions in brakcets with isMosuleRange

            this.includeModules = moduleXamls != null && moduleXamls.Count > 0;
            if (includeModules)
            {
                moduleIds = moduleXamls.Keys.AsEnumerable();
            }
            else
            {
                moduleIds = new int[0];
            }
            this.portions = new List<XamlPortion>();


            // Example: "A<custom1:moduleRangeStart…>M<custom1:moduleRange…>B" gives "A",
            // "Start…>M" and "…>B". Every piece after the first had its tag name cut off by the
            // split, so it is rebuilt below.
            string[] rangeSplitArray = xaml.Split(rangeSeperator, StringSplitOptions.None);

            bool isModuleRangeStart = false;
            List<int> alreadyAddedModuleIds = new List<int>();

            for (int i = 0; i < rangeSplitArray.Length; i++)
            {
                // Only pieces whose remaining tag text begins with "Start" open a module range.
                // Any other range tag closes one, and the content after it gets moduleId -1.
                isModuleRangeStart = rangeSplitArray[i].StartsWith("Start");

                // delete moduleRange enclosings --------------------------
                int moduleId = -1;
                string contentString;
                if (i > 0)
                {
                    // string.Split and BuildingBlocks.Exctract return a range also if rangeSeperatorString is empty
                    // if moduleRangeStart or end is added in xaml input this case will occur
                    string[] rangeSplitArray2 = rangeSplitArray[i].Split(seperatorGT, 2);

                    // Rebuilds the tag up to its first '>', so the tag itself becomes its own
                    // portion. The rest of the piece is the content.
                    string rangeString = rangeSeperator[0] + rangeSplitArray2[0] + seperatorGT[0];
                    // The tag is flagged as a module range only when no module XAML is merged in.
                    portions.Add(new XamlPortion() { Xaml = rangeString, IsModuleXaml = false, IsModuleRange = !includeModules });

                    // find start and end
                    if (isModuleRangeStart)
                    {
                        moduleId = -1;
                        if (moduleRangeStart.RegEx.IsMatch(rangeString))
                        {
                            Match match = moduleRangeStart.RegEx.Match(rangeString);
                            if (match.Groups.Count > 2)
                            {
                                // If parsing fails, TryParse sets moduleId to 0. The ContainsKey
                                // check below then decides whether any module XAML is used.
                                int.TryParse(match.Groups[2].Value, out moduleId);
                            }
                        }
                    }
                    else
                    {
                        // because config merge has no modul range with id, we get calc ids for modules here
                        alreadyAddedModuleIds = portions.Where(p => p.ModuleId > 0).Select(p => p.ModuleId).Distinct().ToList();
                    }


                    // fill xaml portion
                    if (isModuleRangeStart && includeModules && moduleXamls.ContainsKey(moduleId))
                    {
                        // The list of added modules is refreshed only at non-start range tags. A
                        // module that already has portions by then gets empty content, so its XAML
                        // is inserted once.
                        if (!alreadyAddedModuleIds.Contains(moduleId))
                        {
                            contentString = moduleXamls[moduleId];
                        }
                        else
                        {
                            contentString = string.Empty;
                        }
                    }
                    else
                    {
                        // Without matching module XAML, the original text after the tag is kept.
                        contentString = rangeSplitArray2[1];
                    }
                }
                else
                {
                    // first split result does not contain <custom1:moduleRange
                    contentString = rangeSplitArray[i];
                }

                // Without module merging, range content is stored whole as a hidden module portion
                // and is not split into paragraphs.
                if (isModuleRangeStart && !includeModules)
                {
                    portions.Add(new XamlPortion()
                    {
                        Xaml = contentString,
                        IsModuleXaml = true
                    });
                    continue;
                }
                // --------------------------------------------------------


                // because of modules, we have to split by paragraph here
                string[] paragraphSplitArray;
                string paragraphSeperatorString;
                SplitByParagraph(contentString, out paragraphSplitArray, out paragraphSeperatorString);
                for (int j = 0; j < paragraphSplitArray.Length; j++)
                {
                    if (j > 0)
                    {
                        // The split removed the paragraph tag text, so it is put back in front of
                        // every piece except the first. This keeps each portion valid markup.
                        paragraphSplitArray[j] = string.Join(string.Empty, paragraphSeperatorString, paragraphSplitArray[j]);
                    }

                    portions.Add(new XamlPortion()
                    {
                        Xaml = paragraphSplitArray[j],
                        IsModuleXaml = moduleId > -1,
                        ModuleId = moduleId,
                    });
                }
            }

            // join splitted parts again (which consists of only xaml markups and no translatable text)
            // this is faster
            int index = 0;
            // Without modules, the compare list is a filtered copy that leaves out hidden module
            // portions. The regular portions on either side of them then become neighbours and can
            // be joined.
            List<XamlPortion> comparePortions = !includeModules && !bypassModuleXaml ? this.AsEnumerable().ToList() : portions;
            while (index < comparePortions.Count - 1)
            {
                // index only moves on when no join happens. This lets one portion absorb several
                // following portions in a row.
                if (comparePortions[index].JoinAllowed(comparePortions[index + 1], includeModules))
                {
                    comparePortions[index].Join(comparePortions[index + 1]);

                    XamlPortion removePortion = comparePortions[index + 1];
                    comparePortions.Remove(removePortion);
                    // Keeps the underlying list in step with the filtered copy.
                    if (!includeModules && !bypassModuleXaml)
                        this.portions.Remove(removePortion);
                }
                else
                {
                    index++;
                }
            }
        }

        public XamlPortions(string xaml, int bookId, DocumentTree tree)
            : this(xaml, null) // call without module xamls
        {
            // positionContainer is assigned only here, so WriteDocumentPositions needs an instance
            // built by this constructor.
            positionContainer = new DocumentPositionContainer(bookId, tree);
        }

        private bool bypassModuleXaml = false;
        public XamlPortions(string xaml, bool bypassModuleXaml = true)
            : this(xaml, null, true)
        {
        }

        public static void SplitByParagraph(string xaml, out string[] xamls, out string seperator)
        {
            // Null or empty input gives no pieces at all, not one empty piece.
            if (string.IsNullOrEmpty(xaml))
            {
                xamls = new string[0];
                seperator = paragraphSeperator1[0];
            }
            else
            {
                string[] split1 = xaml.Split(paragraphSeperator1, StringSplitOptions.None);
                string[] split2 = xaml.Split(paragraphSeperator2, StringSplitOptions.None);

                // The separator that yields more pieces wins. On a tie, including zero matches,
                // "<t:Paragraph>" is used. For "x<t:Paragraph a>y<t:Paragraph b>z", split1 has 3
                // pieces and split2 has 1, so "<t:Paragraph " is chosen.
                if (split1.Length > split2.Length)
                {
                    xamls = split1;
                    seperator = paragraphSeperator1[0];
                }
                else
                {
                    xamls = split2;
                    seperator = paragraphSeperator2[0];
                }
            }
        }

        /// <summary>
        /// Counts the filtered sequence again on every call. It does not return portions.Count.
        /// </summary>
        public int Count { get { return this.AsEnumerable().Count(); } }
        IEnumerator<XamlPortion> IEnumerable<XamlPortion>.GetEnumerator()
        {
            // Module portions are returned only when module XAML was merged in.
            return portions.Where(p => !p.IsModuleXaml || includeModules).GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return portions.Where(p => !p.IsModuleXaml || includeModules).GetEnumerator();
        }

        public override string ToString()
        {
            // Joins the portions' string forms. Module portions are skipped while the
            // bypassModuleXaml field is false.
            return string.Join(string.Empty, portions.Where(p => !p.IsModuleXaml || bypassModuleXaml));
        }

        public Dictionary<int, string> ModuleXamls
        {
            get
            {
                Dictionary<int, string> ret = new Dictionary<int, string>();
                // The ids come from the dictionary keys, so Add never meets a duplicate. With no
                // modules the result is empty.
                foreach (int moduleId in moduleIds)
                {
                    ret.Add(moduleId, string.Join(string.Empty, portions.Where(p => p.IsModuleXaml && p.ModuleId == moduleId)));
                }
                return ret;
            }
        }

        public void PopulatePositionInfoList()
        {
            throw new NotImplementedException("this method should not be used anymore");
        }

        public void WriteDocumentPositions(bool quickSave)
        {
            // A quick save only writes. A full save first removes the old positions and then
            // writes.
            DocumentPositionContainer.WritePositionOptions options = quickSave ? DocumentPositionContainer.WritePositionOptions.Write : DocumentPositionContainer.WritePositionOptions.RemoveOld | DocumentPositionContainer.WritePositionOptions.Write;
            positionContainer.WriteDocumentPositions(options);
        }
    }
}
