namespace SingleFeeder
{
    using System;
    using System.IO;
    using System.Collections.Generic;
	using System.Text.RegularExpressions;
    using System.Linq;

    /// <summary>
    /// This class produces new file names with inserted language codes
    /// </summary>
    public class FileNameHelper
    {
        
        /// <summary>
        /// Matches the file number in parentheses at the end of a file name; used by UnifyFilePath
        /// </summary>
        static Regex regexFileNumber = new Regex(@"\((\d+)\)\z", RegexOptions.Compiled);


        /// <summary>
        /// Builds a file name that carries the source and target language codes
        /// </summary>
        /// <param name="InputFileName">The original file path.</param>
        /// <param name="supportedLanguages">Language codes that may already be present in the file name.</param>
        /// <param name="sourceLanguage">The source language code, or null.</param>
        /// <param name="targetLanguage">The target language code.</param>
        /// <returns>The file path with the language codes.</returns>
        public static string GetFileNameWithLanguages(string InputFileName, List<string> supportedLanguages, string sourceLanguage, string targetLanguage)
        {
            // All codes are made safe for file names first, so they match the same forms found in
            // existing file names and the forms written into new names.
            supportedLanguages = supportedLanguages.Select(lang => SimpleHelper.GetSafeFileName(lang)).ToList();
            sourceLanguage = SimpleHelper.GetSafeFileName(sourceLanguage);
            targetLanguage = SimpleHelper.GetSafeFileName(targetLanguage);
            
            string directoryName = Path.GetDirectoryName(InputFileName);
            string fileName = Path.GetFileName(InputFileName);
            string extension = Path.GetExtension(InputFileName);
            string result = string.Empty;

           
            // Builds a pattern that matches a name ending in "_code" plus the extension, with the
            // shortest possible base kept in group 1. For example, codes "en" and "de" with
            // ".docx" give "(.+?)(_en|_de).docx". An empty code list makes Aggregate throw.
            string expression = string.Format(@"(.+?)(_{0}){1}",
                Regex.Escape(supportedLanguages.Aggregate((current, next) => string.Format("{0}|_{1}", current, next))).Replace(@"\|", "|").Replace(@"\ ", " "),
                extension);

            Regex regex = new Regex(expression);
                       
            // When a known code already ends the name, it is replaced and not added again. For
            // example, "report_en.docx" with target "fr" gives "report_fr.docx".
            if (regex.IsMatch(fileName))
            {
                GroupCollection matchResult = regex.Match(fileName).Groups;

                if (!string.IsNullOrEmpty(sourceLanguage))
                {
                    // With a source language the form is "base_source-target.ext". For example,
                    // "report_en.docx" with "en" and "fr" gives "report_en-fr.docx".
                    result = Path.Combine(directoryName, string.Format(@"{0}_{1}-{2}{3}", matchResult[1], sourceLanguage, targetLanguage, extension));
                }
                else
                {
                    result = Path.Combine(directoryName, string.Format(@"{0}_{1}{2}", matchResult[1], targetLanguage, extension));
                }

            }
            else
            {
                if (!string.IsNullOrEmpty(sourceLanguage))
                {
                    // If no known code is found, the codes are added after the full base name. For
                    // example, "report.docx" with target "fr" gives "report_fr.docx".
                    result = Path.Combine(directoryName, string.Format(@"{0}_{1}-{2}{3}", Path.GetFileNameWithoutExtension(InputFileName), sourceLanguage, targetLanguage, extension));
                }
                else
                {
                    result = Path.Combine(directoryName, string.Format(@"{0}_{1}{2}", Path.GetFileNameWithoutExtension(InputFileName), targetLanguage, extension));
                }
                
            }
            return result;

        }

        /// <summary>
        /// Builds a file name that carries the target language code
        /// </summary>
        /// <param name="InputFileName">The original file path.</param>
        /// <param name="supportedLanguages">Language codes that may already be present in the file name.</param>
        /// <param name="targetLanguage">The target language code.</param>
        /// <returns>The file path with the language code.</returns>
        public static string GetFileNameWithLanguages(string InputFileName, List<string> supportedLanguages, string targetLanguage)
        {
            // A null source makes the general overload write only the target code.
            return FileNameHelper.GetFileNameWithLanguages(InputFileName, supportedLanguages, null, targetLanguage); 
        }

        /// <summary>
        /// Unifies the path of the file with the parameter. If file, pointed by the input path exists, changes the file path. 
        /// Is used in case, when new copies of the original file are created within the same directory, to avoid the file name intersection
        /// </summary>
        /// <param name="inputFilePath">string with the file path to be changed in the case, when file with the same name exists</param>
        /// <returns>unified file path</returns>
        public static string UnifyFilePath(string inputFilePath)
        {
            int fileNumber = 1;
            string directoryPath = null;
            string fileName = null;
            string fileExtension = null;

            // Tries names until it finds one that does not exist; if the first path is free it is
            // returned as it is. The existence check and the later file creation are separate
            // steps.
            while (File.Exists(inputFilePath))
            {
                // The name is split only on the first pass; after that fileNumber is above 1, so
                // the base name stays the same.
                if (fileNumber == 1)
                {
                    directoryPath = Path.GetDirectoryName(inputFilePath);
                    fileName = Path.GetFileNameWithoutExtension(inputFilePath);
                    fileExtension = Path.GetExtension(inputFilePath);

                    Match match = regexFileNumber.Match(fileName);

                    // A trailing "(n)" is treated as a counter to continue. For example, if
                    // "doc(3).txt" exists, the next name tried is "doc(4).txt", not
                    // "doc(3)(2).txt".
                    if (match.Success)
                    {
                        // A number too large for int makes int.Parse throw.
                        fileNumber = int.Parse(match.Groups[1].Value);
                        fileName = fileName.Remove(match.Index);
                    }
                }
                // With no "(n)" in the name, numbering starts at 2. For example, "doc.txt" becomes
                // "doc(2).txt", then "doc(3).txt".
                inputFilePath = string.Format(@"{0}({1}){2}", fileName, ++fileNumber, fileExtension);
                inputFilePath = Path.Combine(directoryPath, inputFilePath);
            }

            return inputFilePath;
        }
    }
}
