/*
 * Links text insets to modules during conversion and export. Convert turns an inset's source file
 * into a file name without host, checks it against the container's modules and stores the module
 * number on the inset, returning an MIFModuleWrapper with the outcome. UpdateTextInsetForExport
 * uses a placeholder span's child document id and inset unique to point the inset at the exported
 * child module file and move it back into a paragraph line. It sets a flag that
 * SetTextInsetEndIfNecessary reads, so callers update the insets of a line first and then call
 * SetTextInsetEndIfNecessary once for that line to add a single end marker.
 */
using System;

namespace SingleFeeder
{
    /// <summary>
    /// Converts Text Inset objects and corresponding hypertext-links.
    /// </summary>
    public class MIFTextInsetConverter
    {
        MIFContainerBase container;
        /// <summary>
        /// Only passed on to the file name converter here.
        /// </summary>
        bool createPackage;
        MIFInsetFileNameConverter fileNameConverter;
        /// <summary>
        /// true: the text inset link was replaced by an modulenumber
        /// </summary>
        bool textInsetExported;

        /// <summary>
        /// Converts Text Inset objects and corresponding hypertext-links.
        /// </summary>
        /// <param name="container">The container.</param>
        /// <param name="createPackage">if set to <c>true</c> [create package].</param>
        public MIFTextInsetConverter(MIFContainerBase container, bool createPackage)
        {
            this.container = container;
            this.createPackage = createPackage;
            fileNameConverter = new MIFInsetFileNameConverter(container, createPackage);
        }

        /// <summary>
        /// Converts the specified text inset.
        /// </summary>
        /// <param name="textInset">The text inset.</param>
        /// <returns></returns>
        public MIFModuleWrapper Convert(MIFTextInset textInset)
        {
            string sourceFile = textInset.SourceFile;
            string fileNameWithoutHost = sourceFile;
            int moduleNumber = -1;
            // When the container is a module range, detection is skipped entirely and the wrapper
            // reports no module, number -1 and the original source file.
            bool moduleExists = !container.IsModuleRange;

            if (moduleExists)
            {
                // Each step runs only if the previous one succeeded; moduleExists holds the result
                // of the last step that ran.
                moduleExists = fileNameConverter.ConvertIntoWindowsFileName(sourceFile, out fileNameWithoutHost);
                if (moduleExists)
                {
                    moduleExists = container.IsValidModule(fileNameWithoutHost, out moduleNumber);
                    if (moduleExists)
                    {
                        // Only a valid module writes its number into the inset's SFMIFModuleId
                        // attribute.
                        textInset.ModuleId = moduleNumber;
                    }
                    else
                    {
                        Console.WriteLine("MIFTextInsetWrapper.Convert: Not a valid module: '{0}'", fileNameWithoutHost);
                    }
                }
                else
                {
                    Console.WriteLine("MIFTextInsetWrapper.Convert: unsupported fileName DI: '{0}'", sourceFile);
                }
            }
            else
            {
                Console.WriteLine("MIFTextInsetWrapper.Convert: Text inset within module range found. Skipping module detection. FileName DI: '{0}'", sourceFile);
            }

            // The wrapper is returned in every case, and the flag and number tell the caller
            // whether a module was found.
            return new MIFModuleWrapper(fileNameWithoutHost, moduleExists, moduleNumber, textInset);
        }

        /// <summary>
        /// Update the text inset and the link to refer to an exported Child document.
        /// </summary>
        /// <param name="modulePlaceholderSpan"></param>
        /// <param name="paragraphunique"></param>
        /// <param name="line"></param>
        /// <param name="paragraph"></param>
        /// <param name="container"></param>
        public void UpdateTextInsetForExport(SFSpan modulePlaceholderSpan, int paragraphunique, MIFParaLine line, MIFParagraph paragraph, MIFContainerBase container)
        {
            var childId = modulePlaceholderSpan.ChildDocumentId;
            int textInsetUnique;
            // ChildRefId must be non-empty and parse as an integer, because it is used as the text
            // inset's unique.
            if (!string.IsNullOrEmpty(modulePlaceholderSpan.ChildRefId) &&
                int.TryParse(modulePlaceholderSpan.ChildRefId, out textInsetUnique))
            {
                // Only spans whose ChildTree is TextBlock refer to a text inset; any other tree is
                // logged and skipped.
                if (modulePlaceholderSpan.ChildTree == DocumentTree.TextBlock)
                {
                    MIFTextInset tiModuleObject = container.GetTextInset(textInsetUnique);
                    if (tiModuleObject != null)
                    {
                        //check module id on TextInset, should be the same!
                        int moduleIdFromTextInset;
                        // The inset's stored module id must equal the span's child id; for a child
                        // id of 42 an inset holding 42 is rewritten, while one holding 41 only
                        // produces a warning.
                        if ((moduleIdFromTextInset = tiModuleObject.ModuleId) == childId)
                        {
                            string link, host;
                            string fileNameWithoutHost = container.CreateChildModuleFilePath(childId);
                            // Only the link is written into the inset; the host output is not used
                            // here.
                            fileNameConverter.ConvertFileNamesForExport(fileNameWithoutHost, out link, out host);
                            tiModuleObject.SetLinkFileProperties(link, container);

                            line.MoveBackTextInset(tiModuleObject);
                            // Marks the line as needing a text inset end, which
                            // SetTextInsetEndIfNecessary adds.
                            textInsetExported = true;
                        }
                        else
                        {
                            Console.WriteLine("WARNING: Referencing module id {0} at paragraph: {1}: TextInset with unique {2} has a differing module id {3}", childId, paragraphunique, textInsetUnique, moduleIdFromTextInset);
                        }
                    }
                    else
                    {
                        Console.WriteLine("WARNING: Referencing module id {0} at paragraph: {1}: TextInset with unique {2} could not be found", childId, paragraphunique, textInsetUnique);
                    }
                }
                else
                {
                    Console.WriteLine("WARNING: Referencing module id {0} at paragraph: {1}: Invalid ChildTree {2} applied to placeholder span", childId, paragraphunique, modulePlaceholderSpan.ChildTree);
                }
            }
            else
            {
                Console.WriteLine("WARNING: Referencing module id {0} at paragraph: {1}: Invalid Text Inset Unique '{2}' applied to placeholder span", childId, paragraphunique, modulePlaceholderSpan.ChildRefId);
            }
        }

        /// <summary>
        /// Sets the text inset end if any text inset was exported.
        /// </summary>
        /// <param name="line">The line.</param>
        /// <param name="container">The container.</param>
        public void SetTextInsetEndIfNecessary(MIFParaLine line, MIFContainerBase container)
        {
            if (textInsetExported)
            {
                // The end is created for the given line once, however many insets were exported
                // before it.
                new MIFTextInsetEnd(container, line);
                // The flag is reset, so the next line gets an end only if one of its own insets is
                // exported.
                textInsetExported = false;
            }
        }
    }
}
