// Stands in for the missing DB model classes of the variables (tbl_variable, tbl_variable_value,
// tbl_variable_value_translation, tbl_document_variable_value_set, tbl_variable_value_set_entry).
using System.Collections.Generic;

namespace SingleFeeder
{
    public class Variable
    {
        /// <summary>
        /// Leaves Name and Description null, so ToString returns null until a name is set.
        /// </summary>
        public Variable() : this(null, null) { }

        public Variable(string name, string description)
        {
            Name = name;
            Description = description;
            // The lists start empty, never null, so callers can add to them without checking.
            Values = new List<VariableValue>();
            ParentDocumentIds = new List<int>();
            ParentStyleSetIds = new List<int>();
            ParentTranslationSetIds = new List<int>();
        }

        public string Name { get; set; }
        public string Description { get; set; }
        public List<VariableValue> Values { get; set; }
        /// <summary>
        /// The constructor does not set this, so it stays null until a value is chosen.
        /// </summary>
        public VariableValue SelectedValue { get; set; }
        /// <summary>
        /// The private setters keep these lists from being replaced; callers can only change their
        /// contents.
        /// </summary>
        public List<int> ParentDocumentIds { get; private set; }
        public List<int> ParentStyleSetIds { get; private set; }
        public List<int> ParentTranslationSetIds { get; private set; }
        public bool IsInUse { get; set; }
        public bool Exclude { get; set; }
        public bool IsDirty { get; set; }

        public override string ToString()
        {
            return Name;
        }
    }

    public class VariableValue
    {
        /// <summary>
        /// TranslationPartner is not set here and stays null until assigned.
        /// </summary>
        public VariableValue(Variable variable, int variableValueId, string value, string languageShort)
        {
            Variable = variable;
            VariableValueId = variableValueId;
            Value = value;
            LanguageShort = languageShort;
        }

        public Variable Variable { get; set; }
        public int VariableValueId { get; set; }
        public string Value { get; set; }
        public string LanguageShort { get; set; }
        /// <summary>The value of the same id in the other language of a translation pair.</summary>
        public VariableValue TranslationPartner { get; set; }
        public bool IsDirty { get; set; }
        public bool IsDummy { get; set; }
        /// <summary>No translation of the value was found in its language.</summary>
        public bool IsNotFound { get; set; }

        public override string ToString()
        {
            return Value;
        }
    }

    /// <summary>A named selection of variable values of one document (one of them the default).</summary>
    public class DocumentVariableValueSet
    {
        public DocumentVariableValueSet(int id, int documentId, bool isDefault, string name, string description)
        {
            Id = id;
            DocumentId = documentId;
            IsDefault = isDefault;
            Name = name;
            Description = description;
            Entries = new List<VariableValueSetEntry>();
        }

        public int Id { get; set; }
        public int DocumentId { get; set; }
        public bool IsDefault { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public List<VariableValueSetEntry> Entries { get; private set; }

        /// <summary>
        /// Only Id and DocumentId decide equality; Name, IsDefault and Entries are ignored. Sets
        /// with the same Id in different documents are not equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            var other = obj as DocumentVariableValueSet;
            return other != null && other.Id == Id && other.DocumentId == DocumentId;
        }

        /// <summary>
        /// Uses Id alone, which still agrees with Equals because equal sets always share an Id.
        /// </summary>
        public override int GetHashCode()
        {
            return Id;
        }
    }

    public class VariableValueSetEntry
    {
        /// <summary>
        /// The entry points at a value by variable name and value id, not by object reference.
        /// </summary>
        public VariableValueSetEntry(int id, DocumentVariableValueSet parent, string variableName, int variableValueId)
        {
            Id = id;
            Parent = parent;
            VariableName = variableName;
            VariableValueId = variableValueId;
        }

        public int Id { get; set; }
        public DocumentVariableValueSet Parent { get; set; }
        public string VariableName { get; set; }
        public int VariableValueId { get; set; }
    }
}
