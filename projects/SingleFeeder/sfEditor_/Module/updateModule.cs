/*
 * Rewrites each module block inside a document's XAML with that module's current content from the
 * database. refreshDocuments finds each block by regex and loads the module's stored XAML through
 * getUpdatedModul. It then wraps the whole loaded document in a fresh module annotation range
 * using a temporary RadRichTextBox and exports it. The generated annotation IDs are then changed
 * back to the block's original ID, and the new block replaces the old text. A block stays
 * unchanged when the module has no stored XAML or when the re-export no longer matches the
 * pattern.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using SingleFeeder;
using Telerik.Windows.Documents.FormatProviders.Xaml;
using Telerik.Windows.Documents.Model;
using Telerik.Windows.Controls;
using System.Text.RegularExpressions;
namespace sfEditor_.Module
{
    public class updateModule
    {
        public static String update(string xaml, string langShort)
        {
            return refreshDocuments(xaml, langShort);
        }
      
        private static RadDocument getUpdatedModul(int moduleID, string langShort)
        {
            IDatabaseCommands dbCmnd = null;
            dbCmnd = SF_Resolver.Resolve<IDatabaseCommands>();
            string xamlTextTemp = dbCmnd.GetDocumentXml(moduleID);


            if (xamlTextTemp.Length > 0)
            {
                xamlTextTemp = xamlTextTemp.Replace("SelectedBibliographicStyleName=\"APA.XSL\"", "");

                if (xamlTextTemp.Contains("TranslationSetID"))
                {
                    xamlTextTemp = xamlTextTemp.Replace("\r\n", "");
                    // The validator gets a string, which is immutable, so only the line-break
                    // removal above changes the text that is imported.
                    XamlValidator xv = new XamlValidator(xamlTextTemp);
                }
                

        XamlFormatProvider formatProvider = new XamlFormatProvider();

                return formatProvider.Import(xamlTextTemp);
            }

            // A module with no stored XAML yields null, and the caller then skips that module.
            return null;
        }

        public static string refreshDocuments(string xaml, string langShort)
        {
            string substrBefor = "";
            string substrWithNewContent = "";
            RadDocument radDoc = null;
            //Modul ID=100000
            Regex reg = new Regex("<custom1:moduleRangeStart AnnotationID=\"(.+?)\" Name=\"Modul ID=(.+?)\" />(.+?)<custom1:moduleRangeEnd .+? />", RegexOptions.Singleline);
            // Group 1 is the range's AnnotationID, group 2 the module id after "Modul ID=", and
            // group 3 the enclosed content. Singleline lets the content span lines. The lazy
            // quantifiers stop at the first end tag, e.g. AnnotationID="7" Name="Modul ID=100000"
            // gives rangeId 7 and moduleId 100000.
            MatchCollection matchCollection = reg.Matches(xaml);
            
            foreach (Match match in matchCollection)
            {
                // Int32.Parse throws when a capture is not a plain integer, so both IDs must be
                // numeric in the incoming XAML.
                int moduleId = Int32.Parse(match.Groups[2].Value);
                int rangeId = Int32.Parse(match.Groups[1].Value);
                radDoc = getUpdatedModul(moduleId, langShort);
                if (radDoc == null)
                {
                    continue;
                }
                // The whole original block is kept as the exact text to search for during the
                // later replace.
                substrBefor = match.Value;// save to replace


                // The editor is used only so InsertAnnotationRange can wrap the current selection,
                // which is the entire loaded module, in new markers.
                RadRichTextBox rtb = new RadRichTextBox();
                rtb.Document = radDoc;
                rtb.Document.Selection.SelectAll();

                moduleRangeEnd modEnd = new moduleRangeEnd();
                // The cast relies on this end marker producing a moduleRangeStart as its pair.
                moduleRangeStart modStart = (moduleRangeStart)modEnd.CreatePairedStart();

                // The name must keep the "Modul ID=<number>" form, or the module pattern would not
                // match the exported block again.
                modStart.Name = "Modul ID=" + moduleId;


                rtb.InsertAnnotationRange(modStart, modEnd);
                rtb.Document.Selection.Clear();
                
                // xaml is saved
                string xamlWithModul = new XamlFormatProvider().Export(rtb.Document);
                
                // If the exported XAML does not match the pattern, substrWithNewContent stays empty
                // and nothing is replaced for this module.
                substrWithNewContent = "";
                if (reg.Match(xamlWithModul).Success)
                {
                    //replace AnnotationID="{unique-bookmark-id}" with correct Annotation ID
                    Regex regAnnotionID = new Regex("<custom1:moduleRange.+? AnnotationID=\"(.+?)\"");
                    
                    // Every start and end marker tag is rewritten to the original rangeId, so the
                    // new block keeps the range's identity in the surrounding document.
                    foreach(Match reMatch in regAnnotionID.Matches(xamlWithModul))
                    {
                        String reMatchValue = reMatch.Value;
                        if (reMatchValue.Contains("custom1:moduleRangeEnd"))
                        {
                            xamlWithModul = xamlWithModul.Replace(reMatchValue, "<custom1:moduleRangeEnd AnnotationID=\"" + rangeId + "\"");
                        }
                        else
                        {
                            xamlWithModul = xamlWithModul.Replace(reMatchValue, "<custom1:moduleRangeStart AnnotationID=\"" + rangeId + "\"");
                        }
                    }

                    
                    
                        
                    // Takes the first block in the rewritten export that matches the module
                    // pattern.
                    substrWithNewContent = reg.Match(xamlWithModul).Value;
                   
                }

                // Both strings must be non-empty, so a failed re-export leaves the original block
                // in place.
                if (substrWithNewContent.Length > 0 && substrBefor.Length > 0)
                {
                    substrBefor = substrBefor.Trim(new char[] { ' ' });
                    substrWithNewContent = substrWithNewContent.Trim(new char[] { ' ' });
                    // Only spaces are trimmed. Replace swaps every occurrence of the old block, so
                    // identical copies of the same module block are all updated.
                    xaml = xaml.Replace(substrBefor, substrWithNewContent);
                }
            }

            return xaml;
        }

    }
}
