/*
 * Generates the C++ request and response classes of the plug-in from the .NET command types by
 * reflection and splices them into existing C++ files. Generate pairs each command type name with
 * Request and Response and lets a CPPGeneratedCode build each class in steps. Each valid class
 * goes to its own file, and its header text is collected by kind. The headers, the response
 * factory, the children list and the localized strings then replace marked regions of fixed files
 * through ReplaceRegion.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace SingleFeeder
{
    /// <summary>
    /// Generiert den C++-Code des FrameMaker-Plug-ins für alle Request- und Response-Klassen. Die
    /// Klassen kommen in die Regionen "classes" von cliRequest.h und cliResponse.h, die Fabrik in
    /// die Region "factory" von cliResponse.cpp, die Login-Wörter in die Region "children" von
    /// cliCommandIO.cpp, die Texte in die Region "strings" von SFLocalization.h; jede Klasse bekommt
    /// eine eigene Quelldatei. Eine Region steht zwischen "//#region name" und "//#endregion name".
    /// </summary>
    class CPPCodeGenerator
    {
        /// <summary>
        /// The @ prefix lets the keywords int and bool serve as member names, so ToString of each
        /// member yields the C++ type name as spelled.
        /// </summary>
        public enum CPPType
        {
            LPCWSTR,
            wstring,
            @int,
            @bool
        }

        private const string ClassesRegion = "classes";
        private const string FactoryRegion = "factory";
        private const string StringsRegion = "strings";

        private string headerDirectory;
        private string sourceDirectory;
        /// <summary>
        /// Filled through CanGenerateDefine and never cleared, so it spans the generator instance:
        /// a second Generate on the same instance finds the first run's types already defined.
        /// </summary>
        private HashSet<SingleFeederIOCommand.SingleFeederIOType> definedTypes = new HashSet<SingleFeederIOCommand.SingleFeederIOType>();

        public CPPCodeGenerator(string headerDirectory, string sourceDirectory)
        {
            this.headerDirectory = headerDirectory;
            this.sourceDirectory = sourceDirectory;
        }

        #region Textbausteine

        public static string RemovePrefixSingleFeeder(string typeName)
        {
            // Strips a leading SingleFeeder, e.g. SingleFeederXRequest becomes XRequest; other
            // names come back unchanged.
            return typeName.StartsWith("SingleFeeder") ? typeName.Substring("SingleFeeder".Length) : typeName;
        }

        public static void BeginDefine(StringBuilder builder)
        {
            builder.Append("#define ");
        }

        public static void EndDefine(StringBuilder builder, SingleFeederIOCommand.SingleFeederIOType commandType)
        {
            // Closes the line that BeginDefine opened once the caller has appended the macro name,
            // giving #define NAME L"Type" with the enum member name as the wide string literal.
            builder.AppendFormat(" L\"{0}\"\r\n", commandType);
        }

        /// <summary>
        /// Jeder Typ wird nur einmal definiert, auch wenn Request und Response ihn teilen.
        /// </summary>
        public bool CanGenerateDefine(SingleFeederIOCommand.SingleFeederIOType commandType)
        {
            // HashSet.Add returns false for a type already present, so only the first caller for a
            // type gets true.
            return definedTypes.Add(commandType);
        }

        #endregion

        #region Generate

        public bool Generate()
        {
            try
            {
                var requests = new List<CPPGeneratedCode>();
                var responses = new List<CPPGeneratedCode>();
                // Cleared by any invalid class; that class is skipped, but the other classes and
                // the region files are still written.
                bool valid = true;
                // die Klassen heißen nach ihrem Typ: SingleFeeder{Typ}Request und SingleFeeder{Typ}Response
                foreach (Type type in Enum.GetNames(typeof(SingleFeederIOCommand.SingleFeederIOType))
                    .SelectMany(name => new[] { "Request", "Response" }.Select(suffix => typeof(SingleFeederIOCommand).Assembly.GetType("SingleFeeder.SingleFeeder" + name + suffix)))
                    .Where(t => t != null))
                {
                    var code = new CPPGeneratedCode(type, typeof(SingleFeederResponse).IsAssignableFrom(type), this);
                    code.GenerateNames();
                    // Each step runs only if the steps before it left the code valid.
                    if (code.IsValid)
                        code.GenerateCommandType();
                    if (code.IsValid)
                        code.GeneratePropertyObjects();
                    if (!code.IsValid)
                    {
                        valid = false;
                        continue;
                    }
                    code.GenerateContent();
                    File.WriteAllText(Path.Combine(headerDirectory, code.CPPTypeName + ".cpp"), code.CPPContent, Encoding.UTF8);
                    (code.IsResponse ? responses : requests).Add(code);
                }

                var strings = new StringBuilder();
                // Resource entries are sorted by key so the strings region comes out in the same
                // order on every run.
                foreach (System.Collections.DictionaryEntry entry in FMClientCPP.ResourceManager.GetResourceSet(System.Globalization.CultureInfo.InvariantCulture, true, true)
                    .Cast<System.Collections.DictionaryEntry>().OrderBy(e => (string)e.Key))
                {
                    new CPPLocalizedString((string)entry.Key, FMClientCPP.ResourceManager).AppendCPP(strings);
                }

                // The single & makes every region replacement run even after one fails; the result
                // is then combined with valid through &&, which binds looser than &.
                return ReplaceRegion(Path.Combine(headerDirectory, "cliRequest.h"), ClassesRegion, string.Concat(requests.Select(c => c.HeaderContent)))
                    & ReplaceRegion(Path.Combine(headerDirectory, "cliResponse.h"), ClassesRegion, string.Concat(responses.Select(c => c.HeaderContent)))
                    & ReplaceRegion(Path.Combine(headerDirectory, "cliResponse.cpp"), FactoryRegion, CPPGeneratedCode.BuildResponseFactoryMethod(responses))
                    & ReplaceRegion(Path.Combine(headerDirectory, CPPGeneratedCode.cliCommandIO.Replace(".h", ".cpp")), CPPGeneratedCode.ChildrenRegion, CPPGeneratedCode.GetChildren() + "\r\n")
                    & ReplaceRegion(Path.Combine(sourceDirectory, "SFLocalization.h"), StringsRegion, strings.ToString())
                    && valid;
            }
            catch (Exception ex)
            {
                System.Console.WriteLine("CPPCodeGenerator.Generate: {0}", ex);
                return false;
            }
        }

        /// <summary>
        /// Ersetzt den Inhalt der Region; false, wenn die Datei oder die Region fehlt.
        /// </summary>
        private static bool ReplaceRegion(string path, string region, string content)
        {
            if (!File.Exists(path))
            {
                System.Console.WriteLine("CPPCodeGenerator: {0} not found", path);
                return false;
            }
            string text = File.ReadAllText(path);
            string begin = "//#region " + region;
            string end = "//#endregion " + region;
            int start = text.IndexOf(begin, StringComparison.Ordinal);
            // The end marker is searched only after the begin marker, and a missing begin marker
            // makes stop -1 as well, so either absence fails here.
            int stop = start < 0 ? -1 : text.IndexOf(end, start, StringComparison.Ordinal);
            if (stop < 0)
            {
                System.Console.WriteLine("CPPCodeGenerator: region {0} not found in {1}", region, path);
                return false;
            }
            start += begin.Length;
            // Keeps the begin marker and everything from the end marker on, dropping what lay
            // between, including the rest of the begin line: with content "X\r\n", "//#region
            // classes\r\nold\r\n//#endregion classes" becomes "//#region
            // classes\r\nX\r\n//#endregion classes".
            File.WriteAllText(path, text.Substring(0, start) + "\r\n" + content + text.Substring(stop), Encoding.UTF8);
            return true;
        }

        #endregion
    }
}
