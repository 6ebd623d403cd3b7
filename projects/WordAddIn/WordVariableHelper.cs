/*
 * Reads and writes the active Word document's custom properties for the add-in, and inserts
 * DOCPROPERTY fields that display them. Variable names pass through the SingleFeeder prefix helper
 * before they are looked up or created. ExecuteAddInStep01 finds an existing prefixed property and
 * returns its stored name and value. ExecuteAddInStep02 then creates the property or updates its
 * value, and inserts a field for it at the cursor. Other entry points create properties for a list
 * of variables or list every prefixed property. Most failures are written to the console and
 * reported as false or null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SingleFeeder;
using System.Windows.Forms;
using Word = Microsoft.Office.Interop.Word;
using Microsoft.Office.Core;

namespace SingleFeederWordAddIn
{
    internal class WordVariableHelper
    {
        private ThisAddIn addIn;

        public WordVariableHelper(ThisAddIn addIn)
        {
            this.addIn = addIn;
        }

        internal bool DoesActiveDocumentExist()
        {
            // True only when at least one document is open and Word also reports an active
            // document.
            if (addIn.Application.Documents.Count > 0 && addIn.Application.ActiveDocument != null)
                return true;
            return false;
        }

        /// <summary>
        /// Names match ignoring case and surrounding whitespace, so " Name " finds "name". The out
        /// parameter receives the property's stored spelling, which later lookups by exact name
        /// need. A missing custom collection counts as a match with an empty name. Built-in
        /// properties are searched only when the flag is set.
        /// </summary>
        private bool DoesDocumentContainProperty(string propName, out string propNameInWord, bool checkOfficeDefaultProperties)
        {
            propNameInWord = "";

            DocumentProperties usPs = addIn.Application.ActiveDocument.CustomDocumentProperties as DocumentProperties;
            if (usPs == null)
            {
                Console.WriteLine("Fehler in DoesDocumentContainProperty(). CustomDocumentProperties wurden nicht gefunden.");
                return true;
            }

            foreach (DocumentProperty prop in usPs)
            {
                if (prop.Name.ToLower().Trim().Equals(propName.ToLower().Trim()))
                {
                    propNameInWord = prop.Name;
                    return true;
                }
            }

            if (!checkOfficeDefaultProperties)
                return false;

            DocumentProperties biPs = addIn.Application.ActiveDocument.BuiltInDocumentProperties as DocumentProperties;
            if (biPs == null)
            {
                Console.WriteLine("Fehler in DoesDocumentContainProperty(). BuiltInDocumentProperties wurden nicht gefunden.");
                return true;
            }

            foreach (DocumentProperty prop in biPs)
            {
                if (prop.Name.ToLower().Trim().Equals(propName.ToLower().Trim()))
                {
                    propNameInWord = prop.Name;
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Returns null in three cases: the custom collection is missing, the indexer yields null,
        /// or converting the value to text throws.
        /// </summary>
        private string GetCustomPropertyValue(string propName)
        {
            DocumentProperties props = addIn.Application.ActiveDocument.CustomDocumentProperties as DocumentProperties;
            if (props == null)
            {
                Console.WriteLine("Fehler in GetCustomPropertyValue(). CustomDocumentProperties wurden nicht gefunden.");
                return null;
            }

            DocumentProperty property = props[propName];
            if (property == null)
            {
                Console.WriteLine(string.Format("Fehler in GetCustomPropertyValue(). Property mit dem Namen \"{0}\"wurde nicht gefunden.", propName));
                return null;
            }

            try
            {
                return property.Value.ToString();
            }
            catch
            {
                Console.WriteLine(string.Format("Fehler in GetCustomPropertyValue(). Fehler beim ermitteln des Values für das CustomProperty \"{0}\"", propName));
                return null;
            }
        }

        /// <summary>
        /// A null value is stored as an empty string. The method returns false for an empty name,
        /// when no document is open, or when the collection is missing. It also returns false when
        /// the lookup or the assignment throws, for example when no property of that name exists.
        /// </summary>
        internal bool SetCustomPropertyValue(string propName, string newValue)
        {
            if (string.IsNullOrEmpty(propName))
                return false;

            if (newValue == null)
                newValue = "";

            if (!(addIn.Application.Documents.Count > 0))
                return false;

            Word.Document doc = addIn.Application.ActiveDocument;
            if (doc == null)
                return false;

            DocumentProperties props = addIn.Application.ActiveDocument.CustomDocumentProperties as DocumentProperties;
            if (props == null)
            {
                Console.WriteLine("Fehler in SetCustomPropertyValue(). CustomDocumentProperties wurden nicht gefunden.");
                return false;
            }

            try
            {
                DocumentProperty property = props[propName];
                property.Value = newValue;
                return true;
            }
            catch
            {
                Console.WriteLine("Fehler in SetCustomPropertyValue() beim Zuweisen eines neuen Wertes ({0}) für das Property \"{1}\".", newValue, propName);
                return false;
            }
        }

        /// <summary>
        /// Adds a DOCPROPERTY field for propName at the current selection. It accepts only a caret
        /// or a normal text selection. The field is added with overtype switched off, and the
        /// user's overtype setting is restored afterwards.
        /// </summary>
        internal bool InsertDocPropAtCurrentCursor(string propName)
        {
            if (string.IsNullOrEmpty(propName))
                return false;

            if (!(addIn.Application.Documents.Count > 0))
                return false;

            Word.Document doc = addIn.Application.ActiveDocument;
            if (doc == null)
                return false;

            Word.Selection sel = addIn.Application.Selection;
            if (sel == null)
                return false;

            if (
                sel.Type != Word.WdSelectionType.wdSelectionIP &&
                sel.Type != Word.WdSelectionType.wdSelectionNormal
            )
                return false;

            bool ob = this.addIn.Application.Options.Overtype;

            if (ob)
            {
                this.addIn.Application.Options.Overtype = false;
            }

            object fieldType = Word.WdFieldType.wdFieldDocProperty;
            object invoker = propName;
            object preserveFormatting = true;
            // The property name becomes the field's text after the DOCPROPERTY type, so the field
            // shows that property's value.
            doc.Fields.Add(sel.Range, ref fieldType, ref invoker, ref preserveFormatting);


            this.addIn.Application.Options.Overtype = ob;
            return true;
        }

        /// <summary>
        /// Rejects a null name or value, and a name or value that is empty after trimming, so a
        /// property whose value is blank is never created here. The value is stored as a plain
        /// string property, not linked to document content.
        /// </summary>
        internal bool CreateNewCustomDocProperty(string name, string value)
        {
            if (name == null || value == null || name.Trim().Equals("") || value.Trim().Equals(""))
                return false;

            if (!(addIn.Application.Documents.Count > 0))
                return false;

            Word.Document doc = addIn.Application.ActiveDocument;
            if (doc == null)
                return false;

            try
            {
                DocumentProperties props = doc.CustomDocumentProperties as DocumentProperties;
                if (props == null)
                {
                    Console.WriteLine("Fehler in WordVariableHelper.CreateNewCustomDocProperty(). CustomDocumentProperties wurden nicht gefunden.");
                    return false;
                }

                props.Add(name/*name of property*/,
                        false/*should we link it to the content (like in a dialog text-field)*/,
                        MsoDocProperties.msoPropertyTypeString,
                        value/*value*/,
                        System.Reflection.Missing.Value/*ID of the link target*/
                        );
                return true;
            }
            catch
            {
                Console.WriteLine("Fehler in WordVariableHelper.CreateNewCustomDocProperty() beim Hinzufügen eines neuen CustomProperties (Name = \"{0}\", Wert = \"{1}\").", name, value);
                return false;
            }
        }


        // Step 1

        /// <summary>variableName: string</summary>
        public object ExecuteAddInStep01(object variableName)
        {
            // A WordDocumentProperty is returned even for non-string input or when nothing
            // matches; in those cases Name and Value are left as constructed, and step 2 branches
            // on whether Name is null.
            WordDocumentProperty resultData = new WordDocumentProperty();
            if (!(variableName is string))
                return resultData;

            string varName = variableName as string;
            string varNameModified = DOCXVariables.AddSingleFeederPrefix(varName);
            string varNameInWord;
            // Passing false limits the search to custom properties, so a built-in property of the
            // same name is not picked up.
            bool shouldGetVariableFromWord = DoesDocumentContainProperty(varNameModified, out varNameInWord, false);

            if (shouldGetVariableFromWord)//contains
            {
                string value = GetCustomPropertyValue(varNameInWord);
                resultData.Name = varNameInWord;
                resultData.Value = value;
            }

            return resultData;
        }

        // Save

        // Step 2
        /// <summary>actionEventArgs: WPFWordActionEventArgs</summary>
        public object ExecuteAddInStep02(object actionEventArgs)
        {
            // Returns a boxed bool: false as soon as any create, update or field insertion fails.
            WPFWordActionEventArgs args = actionEventArgs as WPFWordActionEventArgs;
            if (!(args is WPFWordActionEventArgs))
                return false;

            // No existing property was found, so a prefixed property holding the variable value is
            // created, then a field for it is inserted.
            if (args.WordDocProperty.Name == null) // set new value
            {
                string varName = DOCXVariables.AddSingleFeederPrefix(args.VariableName);

                if (!CreateNewCustomDocProperty(varName, args.VariableValue))
                {
                    return false;
                }

                if (!InsertDocPropAtCurrentCursor(varName))
                {
                    return false;
                }
            }
            else
            {
                // Value may be null here if reading it failed in step 1, in which case it counts
                // as differing.
                if (!object.Equals(args.WordDocProperty.Value, args.VariableValue))
                {
                    if (!SetCustomPropertyValue(args.WordDocProperty.Name, args.VariableValue))
                    {
                        return false;
                    }
                }

                // The field is inserted whether or not the value had to change, using the
                // property's stored spelling from step 1.
                if (!InsertDocPropAtCurrentCursor(args.WordDocProperty.Name))
                {
                    return false;
                }
            }

            return true;
        }


        // Text -> Word
        // Step 1

        /// <summary>missingVarList: List&lt;Variable&gt;</summary>
        public object CreateMissingCustomDocProperties(object missingVarList)
        {
            // The same string comes back for invalid input and after the loop. Null entries are
            // skipped, and a failed create, such as one with an empty selected value, does not
            // stop the remaining variables.
            var list = missingVarList as List<Variable>;
            if (!(list is List<Variable>))
                return "dummy";

            for (int i = 0; i < list.Count; i++)
            {
                Variable var = list[i];
                if (var != null)
                {
                    CreateNewCustomDocProperty(DOCXVariables.AddSingleFeederPrefix(var.Name), var.SelectedValue.Value); // will save in doc
                }
            }

            return "dummy";
        }

        // Word -> Text

        /// <summary>dummy: string</summary>
        public object GetSFVariableDocPropsOfDocument(object dummy)
        {
            return GetSFVariableDocPropsOfDocument();
        }

        private List<WordDocumentProperty> GetSFVariableDocPropsOfDocument()
        {
            var customList = GetCustomDocPropsOfDocument();
            if (customList == null)
                return null;
            // Keeps only properties whose names carry the SingleFeeder prefix; a null from the
            // collection lookup is passed through unchanged.
            return customList.Where(prop => DOCXVariables.StartsWithSingleFeederPrefix(prop.Name)).ToList();
        }

        private List<WordDocumentProperty> GetCustomDocPropsOfDocument()
        {
            List<WordDocumentProperty> properties = new List<WordDocumentProperty>();

            DocumentProperties usPs = addIn.Application.ActiveDocument.CustomDocumentProperties as DocumentProperties;
            if (usPs == null)
            {
                Console.WriteLine("Fehler in GetCustomDocPropsOfDocument(). CustomDocumentProperties wurden nicht gefunden.");
                return null;
            }

            // Properties with a null name or value are skipped with a console message. The rest
            // are converted to text with ToString, so a numeric value 3 becomes "3".
            foreach (DocumentProperty prop in usPs)
            {
                if (prop.Name == null)
                {
                    Console.WriteLine("Fehler in GetCustomDocPropsOfDocument(). Userproperty mit Name == null.");
                    continue;
                }
                if (prop.Value == null)
                {
                    Console.WriteLine(string.Format("@Fehler in GetCustomDocPropsOfDocument(). Userproperty '{0}' mit Value == null.", prop.Name));
                    continue;
                }

                properties.Add(new WordDocumentProperty { Name = prop.Name, Value = prop.Value.ToString() });
            }

            return properties;
        }
    } // class
} // namespace
