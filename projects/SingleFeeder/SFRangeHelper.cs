/*
 * Links heading paragraphs of a Telerik RadDocument to the table-of-contents paragraphs that point
 * at them, using the Tag strings that SFParagraphTag parses and rebuilds.
 * MarkHeadingParagraphsForToc gives each heading inside a module range its module number, and
 * gives a fresh Guid to any heading outside modules whose tag is empty or whose id is already in
 * use. MarkTocParagraphs tags the paragraph of each internal hyperlink that targets a heading's
 * first bookmark. CreateTocRanges groups the TOC paragraphs by the heading and module they target,
 * then wraps each matching heading's text in a bookmark named after the TOC field id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Telerik.Windows.Documents;
using Telerik.Windows.Documents.Model;

namespace SingleFeeder
{
    class SFRangeHelper
    {
        #region Proprietà
        /// <summary>
        /// Every method reads and edits this document, and CreateTocRanges also replaces its
        /// current Selection.
        /// </summary>
        RadDocument document;

        #endregion

        #region Costruttori
        public SFRangeHelper(RadDocument document)
        {
            this.document = document;
        }

        #endregion

        #region Ctreazione ranges
        public void CreateTocRanges()
        {
            Dictionary<string, Paragraph> headings = new Dictionary<string, Paragraph>();

            IEnumerable<Paragraph> paragraphsWithTag = document.EnumerateChildrenOfType<Paragraph>().Where(para => !string.IsNullOrEmpty(para.Tag));
           
            //Cerco prima le intestazioni che hanno toc
            foreach (Paragraph p in paragraphsWithTag)
            {
                SFParagraphTag spt = new SFParagraphTag(p.Tag);
                if (spt.TocFieldId != null)
                {
                    //Creo cosi con id e position distinti
                    var key = new SFParagraphTag(spt.TargetHeadingId) { ModulePosition = spt.TargetModulePosition }.ToString();
                    // When several TOC paragraphs target the same heading and module, the first
                    // one found is kept.
                    if (!headings.ContainsKey(key))
                    {
                        headings.Add(key, p);
                    }
                }
            }

            // The array is a snapshot taken before the loop inserts annotation ranges into the
            // document.
            Paragraph[] pars = paragraphsWithTag.ToArray();
            foreach (Paragraph p in pars)
            {
                SFParagraphTag spt = new SFParagraphTag(p.Tag);
                if (spt.HeadingId != Guid.Empty)
                {
                    var exStarts = p.EnumerateChildrenOfType<BookmarkRangeStart>();
                    var exEnds = p.EnumerateChildrenOfType<BookmarkRangeEnd>();
                    // A heading is handled only if it lacks either a bookmark start or a bookmark
                    // end.
                    if (exStarts.Count() == 0 || exEnds.Count() == 0)
                    {
                        var key = spt.ToString();
                        if (headings.ContainsKey(key))
                        {
                            Paragraph toc = headings[key];
                            SFParagraphTag sptToc = new SFParagraphTag(toc.Tag);

                            BookmarkRangeStart exStart = exStarts.FirstOrDefault(bookmark => bookmark.Name == sptToc.TocFieldId);

                            Span start = p.EnumerateChildrenOfType<Span>().FirstOrDefault();
                            Span end = p.EnumerateChildrenOfType<Span>().LastOrDefault();

                            // If a bookmark start with the TOC field id already has its end, the
                            // range exists and the heading is skipped.
                            if (exStart != null && exStart.End != null) 
                                //ranges interni sibling.
                                continue;

                            // A paragraph with no spans has nothing to wrap, so no bookmark is
                            // inserted.
                            if (start != null && end != null)
                            {
                                RadDocumentEditor editor = new RadDocumentEditor(document);

                                //Aggiungo ex in view
                                BookmarkRangeEnd exEnd = new BookmarkRangeEnd();
                                // The start is created from the end so that the two form one
                                // annotation pair for InsertAnnotationRange.
                                exStart = (BookmarkRangeStart)exEnd.CreatePairedStart();
                                exStart.Name = sptToc.TocFieldId;

                                DocumentPosition pItemStart = new DocumentPosition(document);
                                DocumentPosition pItemEnd = new DocumentPosition(document);
                                // The selection runs from the start of the first span to the end
                                // of the last span, covering the heading text; the user's previous
                                // selection is cleared and not restored.
                                pItemStart.MoveToInline(start);
                                pItemEnd.MoveToEndOfDocumentElement(end);
                                document.Selection.Clear();
                                document.Selection.AddSelectionStart(pItemStart);
                                document.Selection.AddSelectionEnd(pItemEnd);
                                editor.InsertAnnotationRange(exStart, exEnd);

                                //Elimino il primo ex senza fine se presente
                                BookmarkRangeStart rgStart = p.EnumerateChildrenOfType<BookmarkRangeStart>().FirstOrDefault(b => b.End == null);
                                var k = p.EnumerateChildrenOfType<Span>().ToArray();
                                if (rgStart != null)
                                {
                                    p.Children.Remove(rgStart);
                                }
                            }
                        }
                    }
                }
            }
        }

        public void MarkTocParagraphs()
        {
            //Cerco tutti i collegamenti interni
            FieldRangeStart[] internalHyperLinks = document.EnumerateChildrenOfType<FieldRangeStart>().Where(fieldRng => fieldRng.Field is HyperlinkField && !string.IsNullOrEmpty(((HyperlinkField)fieldRng.Field).LocationInFile)).ToArray();

            Paragraph[] paragraphsAndChildrenWithTag = document.EnumerateChildrenOfType<Paragraph>().Where(para => IsHeadingParagraph(para) && !string.IsNullOrEmpty(para.Tag)).ToArray();
            foreach (Paragraph p in paragraphsAndChildrenWithTag)
            {
                SFParagraphTag spt = new SFParagraphTag(p.Tag);

                // Only the first bookmark start of the heading is matched against the hyperlinks.
                BookmarkRangeStart rng = p.EnumerateChildrenOfType<BookmarkRangeStart>().FirstOrDefault();
                
                if (rng != null && !string.IsNullOrEmpty(rng.Name))
                {
                  
                    // If several hyperlinks point at the same bookmark, only the first one gets
                    // its paragraph tagged.
                    FieldRangeStart fieldRange = internalHyperLinks.FirstOrDefault(field => ((HyperlinkField)field.Field).LocationInFile == rng.Name);
                    // A hyperlink whose field start is not a direct child of a paragraph is
                    // skipped.
                    Paragraph tocPara = fieldRange != null ? fieldRange.Parent as Paragraph : null;
                    if (tocPara != null)
                    {
                        tocPara.Tag = new SFParagraphTag(spt.HeadingId,  spt.ModulePosition,rng.Name ).ToString();
                    }
                }
            }
        }

            public void MarkHeadingParagraphsForToc()
        {
            
            HashSet<Guid> ids = new HashSet<Guid>();
            HashSet<Guid> deleted = new HashSet<Guid>();
            
            
            int moduleCount = 0;
            bool inModule = false;
            bool outModule = false;

            
            HashSet<Paragraph> paragraphsInModule = new HashSet<Paragraph>();

            //Marco paragrafi dello stesso modulo.
            foreach (Paragraph paragraph in document.EnumerateChildrenOfType<Paragraph>())
            {
                // A paragraph whose module start and end counts differ toggles the state. For
                // example, A has one start, B is a heading and C has one end: A opens module 1, B
                // gets ModulePosition 1, and C closes the module only after C itself has been
                // handled. A paragraph with one start and one end leaves the state unchanged.
                if (ModuleStartCount(paragraph) != ModuleEndCount(paragraph))
                {
                    
                    if (inModule)
                        outModule = true;   //Fine modulo
                    else
                    {
                        inModule = true;
                        moduleCount += 1;  //Inizio di un modulo.
                    }
                }

                SFParagraphTag spt = new SFParagraphTag(paragraph.Tag);
                if (spt.HeadingId != Guid.Empty)
                {
                    if (!IsHeadingParagraph(paragraph))  //Controllo anche se il le intestazioni abbiano outlineLevel messo a non testo. 
                    {
                        paragraph.Tag = null;
                        if (outModule)
                        {
                            outModule = false;
                            inModule = false;
                        }
                        continue;
                    }

                    if ( inModule)
                    {
                        spt.ModulePosition = moduleCount;
                        paragraph.Tag = spt.ToString();
                        paragraphsInModule.Add(paragraph);
                        // Ids used inside modules are recorded so that a heading outside modules
                        // with the same id gets a new one.
                        deleted.Add(spt.HeadingId);
                    }
                }

                if (outModule)
                {
                    outModule = false;
                    inModule = false;
                }

            }

            //Poi mi occupo di definirli per quelli non contenuti in un modulo.
            foreach (Paragraph paragraph in document.EnumerateChildrenOfType<Paragraph>().Where(para => IsHeadingParagraph(para) && !paragraphsInModule.Contains(para)))
            {
                Guid id = new SFParagraphTag(paragraph.Tag).HeadingId;
                // A new Guid replaces the tag when the tag is empty, when the id was already taken
                // by an earlier heading outside modules, or when the id was used inside a module.
                // The new tag drops any module position.
                if (string.IsNullOrEmpty(paragraph.Tag) || ids.Contains(id) || deleted.Contains(id))
                {
                    Guid newGuid = Guid.NewGuid();
                    paragraph.Tag = new SFParagraphTag(newGuid).ToString();
                    ids.Add(newGuid);
                }
                else ids.Add(id);
            }

        }

        /// <summary>
        /// Indica se il paragrafo è un'intestazione
        /// </summary>
        /// <param name="paragraph"></param>
        /// <returns></returns>
        private static bool IsHeadingParagraph(Paragraph paragraph)
        {
            // A paragraph counts as a heading only if its style has an outline level above zero; a
            // missing style or missing paragraph properties means it is not a heading.
            return paragraph.Style != null && paragraph.Style.ParagraphProperties != null &&
                paragraph.Style.ParagraphProperties.OutlineLevel > 0;
        }

        private static int ModuleStartCount(Paragraph paragraph)
        {
            return paragraph.EnumerateChildrenOfType<moduleRangeStart>().Count();
        }

        private static int ModuleEndCount(Paragraph paragraph)
        {
            return paragraph.EnumerateChildrenOfType<moduleRangeEnd>().Count();
        }
        #endregion

    }
}
