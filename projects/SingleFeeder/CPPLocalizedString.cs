/*
 * Loads one resource key in every FrameMakerLanguageConstant language and writes it as a static
 * C++ array of language/text pairs. The constructor fills Values once, and AppendCPP reads them in
 * that order.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Resources;
using System.Text;

namespace SingleFeeder
{
    /// <summary>
    /// Ein Text des FrameMaker-Plug-ins (ein Schlüssel aus FMClientCPP) in allen
    /// FrameMakerLanguageConstant-Sprachen.
    /// </summary>
    class CPPLocalizedString
    {
        public string Name { get; private set; }

        public List<CPPLocalizedStringValue> Values { get; private set; }

        public CPPLocalizedString(string name, ResourceManager resources)
        {
            Name = name;
            // One entry per enum value, in Enum.GetValues order, which is also the order of the
            // C++ array.
            Values = Enum.GetValues(typeof(FrameMakerLanguageConstant)).Cast<FrameMakerLanguageConstant>()
                .Select(language => new CPPLocalizedStringValue(this, language, resources.GetString(name, GetCulture(language))))
                .ToList();
        }

        private static CultureInfo GetCulture(FrameMakerLanguageConstant language)
        {
            // German reads the "de" resources; every other language reads "en".
            return CultureInfo.GetCultureInfo(language == FrameMakerLanguageConstant.German ? "de" : "en");
        }

        /// <summary>
        /// Schreibt den Text als C++-Array mit einem Eintrag je Sprache.
        /// </summary>
        public void AppendCPP(StringBuilder builder)
        {
            builder.AppendFormat("static const SFLocalizedString SF_{0}[] =\r\n{{\r\n", Name);
            foreach (CPPLocalizedStringValue value in Values)
            {
                builder.AppendFormat("    {{ SF_LANG_{0}, L\"{1}\" }},\r\n", value.Language.ToString().ToUpper(),
                    (value.Value ?? string.Empty).Replace("\\", "\\\\").Replace("\"", "\\\""));
            }
            builder.Append("};\r\n");
        }
    }
}
