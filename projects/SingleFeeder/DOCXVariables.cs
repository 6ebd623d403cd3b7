using System;
using System.Collections.Generic;
using System.Linq;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.CustomProperties;

namespace SingleFeeder
{
    public class DOCXVariables
    {
        /// <summary>
        /// The standard format id for user-defined custom properties, used on every property this
        /// class creates.
        /// </summary>
        private const string FMTID_UserDefinedProperties = "{D5CDD505-2E9C-101B-9397-08002B2CF9AE}";
        private const string singleFeederPrefix = "sf_";

        /// <summary>
        /// Hängt den Sinlefeeder-Präfix ='sf_' an den Anfang des Variablennamens an.
        /// </summary>
        /// <param name="varName">Variablenname in einem SF-Dokument.</param>
        /// <returns>Variablenname mit vorangestelltem Präfix.</returns>
        /// <example>varName='tpd_doc' --> 'sf_tpd_doc'.</example>
        public static string AddSingleFeederPrefix(string varName)
        {
            return singleFeederPrefix + varName;
        }

        /// <summary>
        /// Entfernt den Sinlefeeder-Präfix ='sf_' vom Anfang des Variablennamens.
        /// </summary>
        /// <param name="varNameWithPrefix">Variablenname in einem SF-Dokument.</param>
        /// <returns>Name der Variable ohne den vorangestelten Präfix für den Namensraum.</returns>
        /// <example>varDocId='sf_tpd_doc' --> 'tpd_doc'.</example>
        public static string RemoveSingleFeederPrefix(string varNameWithPrefix)
        {
            int lenPrefix = singleFeederPrefix.Length;
            // A name without the prefix comes back unchanged, so passing a plain name is harmless.
            // A null name throws.
            if (varNameWithPrefix.Length < lenPrefix || !varNameWithPrefix.StartsWith(singleFeederPrefix))
            {
                return varNameWithPrefix;
            }
            return varNameWithPrefix.Substring(lenPrefix);
        }

        /// <summary>
        /// Überprüft, ob ein DOCX-Variablenname das SinglFeeder Namepsace-Präfix besitzt.
        /// </summary>
        /// <param name="varName">Variablenname</param>
        /// <returns>True wenn der Variablenname mit dem Präfix beginnt.</returns>
        public static bool StartsWithSingleFeederPrefix(string varName)
        {
            return varName.StartsWith(singleFeederPrefix);
        }

        /// <summary>
        /// Aktualisiert die DOCX-Variablen im übergebenen <paramref name="document"/>
        /// mit den entsprechenden Werten aus der <paramref name="exportVariables"/>-Liste.
        /// </summary>
        /// <param name="document">OpenXML-Instanz aus welcher die Varablen extrahiert werden sollen</param>
        /// <param name="exportVariables">abdeckende Liste mit zugeordneten Variableninstanzen aus dem XAML-Dokument</param>
        /// <returns>false wenn Dokument, Liste oder Properties fehlen, sonst true</returns>
        public static bool UpdateDOCXProperties(WordprocessingDocument document, List<Variable> exportVariables)
        {
            Console.WriteLine(DateTime.Now.ToString() + " - DOXCVariables.UpdateDOCXProperties()...");
            // A null document or list counts as failure, but an empty list counts as success
            // without creating the custom properties part.
            if (document == null || exportVariables == null)
                return false;
            if (exportVariables.Count <= 0)
            {
                return true;
            }

            // Creates the custom properties part if it is missing, so export can write into
            // documents that had no custom properties.
            DocumentFormat.OpenXml.CustomProperties.Properties properties = GetDocumentCustomProperties(document, true);
            if (properties == null)
            {
                Console.WriteLine(DateTime.Now.ToString() + " - Fehler in DOCXVariables.UpdateDOCXProperties(...): Properties == null");
                return false;
            }

            // Document variables are being used
            for (int i = 0; i < exportVariables.Count; i++)
            {
                Variable exportVar = exportVariables[i];
                // A variable with no name or no selected value is only logged and skipped. It does
                // not make the overall result false.
                if (exportVar != null && exportVar.Name != null && exportVar.SelectedValue != null && exportVar.SelectedValue.Value != null)
                {
                    string varDocId = AddSingleFeederPrefix(exportVar.Name);
                    string newValue = exportVar.SelectedValue.Value;
                    bool success = UpdateSingleDOCXProperty(varDocId, newValue, properties);
                    // A failed update is only logged inside UpdateSingleDOCXProperty. The loop
                    // goes on and the method still returns true.
                    if (!success) continue;
                }
                else
                {
                    string varDocId = "unbekannt";
                    if (exportVar != null && exportVar.Name != null)
                    {
                        varDocId = exportVar.Name;
                    }
                    Console.WriteLine(DateTime.Now.ToString() + string.Format(" - Fehler in DOCXVariables.UpdateDOCXProperties(...) beim Update der Variable '{0}'", varDocId));
                }
            }
            return true;
        }

        /// <summary>
        /// Ließt die Custom-Properties aus dem zugrunde liegenden XMl-Dokument aus.
        /// </summary>
        /// <param name="document">OpenXML-Dokument aus welchem die existierenden Properties ausgelesen werden sollen.</param>
        /// <param name="createIfMissing">Ist die Option true werden die noch nicht existierenden Custom-Properties angelegt.</param>
        /// <returns>OpenXML-Properties-Objekt welches aus der Ie <paramref name="document"/> extrahiert wurde.</returns>
        private static DocumentFormat.OpenXml.CustomProperties.Properties GetDocumentCustomProperties(WordprocessingDocument document, bool createIfMissing = true)
        {
            // https://msdn.microsoft.com/en-us/library/office/hh298172.aspx
            CustomFilePropertiesPart custom = document.CustomFilePropertiesPart;
            // When createIfMissing is false, a missing part returns null. Import relies on this,
            // so reading a document never adds a part to it.
            if (custom == null && createIfMissing == true)
            {
                Console.WriteLine(DateTime.Now.ToString() + " - DOCXVariables.GetDocumentCustomProperties(...): Der CustomFilePropertiesPART des Dokuments wurde nicht gefunden.");
                try
                {
                    custom = document.AddCustomFilePropertiesPart();
                    // A newly added part has no Properties root, so one is set here before any
                    // child can be appended.
                    custom.Properties = new DocumentFormat.OpenXml.CustomProperties.Properties();
                    Console.WriteLine(DateTime.Now.ToString() + " - DOCXVariables.GetDocumentCustomProperties(...): Neuer CustomFilePropertiesPART wurde erfolgreich angelegt.");
                }
                catch (Exception ex)
                {
                    Console.WriteLine(DateTime.Now.ToString() + string.Format(" - DOCXVariables.GetDocumentCustomProperties(...): Beim Anlegen eines neuen CustomFilePropertiesPART ist ein Fehler aufgetreten:\\r\\n{0}", ex.Message));
                    return null;
                }
            }
            if (custom == null)
            {
                return null;
            }
            return custom.Properties;
        }

        /// <summary>
        /// Aktualisiert den <paramref name="newValue"/> im <paramref name="existingProperties"/> für das CustomDocumentProperty <paramref name="propName"/>.
        /// Existiert <paramref name="propName"/> nicht, wird ein neuer Knoten in <paramref name="existingProperties"/> angelegt.
        /// </summary>
        /// <param name="propName">Name der zu suchenden Eigenschaft.</param>
        /// <param name="newValue">Neuer Wert welcher definiert werden soll.</param>
        /// <param name="existingProperties">Properties-Knoten aus dem die Eigenschaft ausgelsen werden soll.</param>
        /// <returns>true wenn die CustomDocumentProperty den neuen Wert besitzt, sonst false</returns>
        private static bool UpdateSingleDOCXProperty(string propName, string newValue, DocumentFormat.OpenXml.CustomProperties.Properties existingProperties)
        {
            CustomDocumentProperty prop = GetCustomProperty(existingProperties, propName);
            if (prop == null)
            {
                Console.WriteLine(DateTime.Now.ToString() + string.Format(" - DOCXVariables.UpdateSingleDOCXProperty(...): '{0}' wurde nicht in existierenden CustomDocumentProperties gefunden.", propName));
                try
                {
                    // Create a new property definition
                    prop = new CustomDocumentProperty();
                    prop.FormatId = FMTID_UserDefinedProperties;
                    prop.Name = propName;
                    // Add this property to the custom document properties
                    prop.PropertyId = GetMaxPID(existingProperties) + 1;
                    existingProperties.AppendChild(prop);
                    Console.WriteLine(DateTime.Now.ToString() + string.Format(" - DOCXVariables.UpdateSingleDOCXProperty(...): Fehlendes CustomDocumentProperty '{0}' wurde erfolgreich angelegt.", propName));
                }
                catch (Exception ex)
                {
                    Console.WriteLine(DateTime.Now.ToString() + string.Format(" - DOCXVariables.UpdateSingleDOCXProperty(...): Beim Anlegen des fehlenden CustomDocumentPropertys '{0}' ist ein Fehler aufgetreten:\\r\\n{1}", propName, ex.Message));
                    return false;
                }
            }

            // Update property
            string curValue = prop.InnerText;
            // Skips rewriting the property when the value is unchanged, which leaves an existing
            // non-string variant as it is.
            if (curValue.Equals(newValue) && prop.HasChildren)
            {
                Console.WriteLine(string.Format("CustomDocumentProperty '{0}' - behaelt Wert '{1}'", propName, curValue));
                return true;
            }

            try
            {
                // The value is always stored as a string (VTLPWSTR), whatever type the property
                // had before.
                prop.VTLPWSTR = new DocumentFormat.OpenXml.VariantTypes.VTLPWSTR(newValue);
                Console.WriteLine(string.Format("CustomDocumentProperty '{0}' - Wertaenderung: '{1}' -> '{2}'", propName, curValue, newValue));
                return true;
            }
            catch (Exception ex)
            {
                Console.WriteLine(DateTime.Now.ToString() + string.Format(" - Fehler in DOCXVariables.UpdateSingleDOCXProperty(...) beim setzten des neuen Wertes (VTLPWSTR) '{0}' für das CustomDocumentProperty '{1}':\\r\\n{2}", newValue, propName, ex.Message));
                return false;
            }
        }

        /// <summary>
        /// Verwendet LINQ um eine bestimmte Properties anhand ihres <paramref name="propName"/> zu finden.
        /// </summary>
        /// <param name="existingProperties">Properties-Knoten aus dem die Eigenschaft ausgelsen werden soll.</param>
        /// <param name="propName">Name der zu suchenden Eigenschaft.</param>
        /// <returns>Liefert bei Erfolg die gesuchte Eigenschaft, sonst null.</returns>
        private static CustomDocumentProperty GetCustomProperty(DocumentFormat.OpenXml.CustomProperties.Properties existingProperties, string propName)
        {
            try
            {
                // Matching is by exact, case-sensitive name. If several properties share the name,
                // the first one wins.
                return existingProperties.OfType<CustomDocumentProperty>().FirstOrDefault(p =>
                    p.Name != null &&
                    p.Name.Value != null &&
                    p.Name.Value.Equals(propName));
            }
            catch (Exception ex)
            {
                Console.WriteLine(DateTime.Now.ToString() + string.Format(" - Fehler in DOCXVariables.UpdateSingleDOCXProperty(...): '{0}' wird nicht in Properties gefunden\\r\\n{1}", propName, ex.Message));
                return null;
            }
        }

        /// <summary>
        /// Verwendet LINQ um den höchsten PropertyIdentifier in den existierenden Eigenschaften zu bestimmen.
        /// </summary>
        /// <param name="existingProperties">Properties-Knoten der existierenden Eigenschaften.</param>
        /// <returns>Falls keine Eigenschaften existieren, oder kein Eintrag mit einem Wert für die PropertyIdentifier --> 1 ansonsten den maximalen PropertyIdentifier.</returns>
        private static int GetMaxPID(DocumentFormat.OpenXml.CustomProperties.Properties existingProperties)
        {
            var existingCustomDocumentProperties = existingProperties
                .OfType<CustomDocumentProperty>()
                .Where(cdp => cdp.PropertyId != null && cdp.PropertyId.HasValue);
            // Returns 1 when no ids are present, so the first id handed out is 2.
            if (existingCustomDocumentProperties.Count() <= 0)
            {
                return 1;
            }
            return existingCustomDocumentProperties.Max(cdp => cdp.PropertyId.Value);
        }

        /// <summary>
        /// Selektiert die Werte in der <paramref name="variables"/>-Liste basierend auf den Werten im <paramref name="document"/>.
        /// </summary>
        /// <param name="variables">Liste mit bereits existierenden Variablenehmen aus dem XAML.</param>
        /// <param name="document">Open-XML Instanz aus welcher die CustomProperties extrahiert werden.</param>
        public static void SelectVariableValues(List<Variable> variables, WordprocessingDocument document)
        {
            // Read-only path: passes false so a document without custom properties is left
            // untouched, and the method simply returns.
            DocumentFormat.OpenXml.CustomProperties.Properties properties = GetDocumentCustomProperties(document, false);
            if (properties == null)
            {
                return;
            }

            // Document variables are being used
            foreach (Variable variable in variables)
            {
                CustomDocumentProperty property = GetCustomProperty(properties, AddSingleFeederPrefix(variable.Name));
                if (property != null)
                {
                    // The stored value is matched against the variable's allowed values by exact
                    // string. If nothing matches, SelectedValue is set to null and any earlier
                    // selection is cleared.
                    variable.SelectedValue = variable.Values.FirstOrDefault(val => val.Value == property.InnerText);
                }
            }
        }
    }
}
