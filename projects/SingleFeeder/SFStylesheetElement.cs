/*
 * Copies a Telerik StyleDefinition's name, linkage, flag, type and priority values into string and
 * int fields, and wraps its paragraph, span and table property groups in SF wrapper objects. The
 * Style property turns the set fields back into a StyleDefAttribute-keyed dictionary, skipping any
 * that are unset. Description, Document, the conditional table style strings and the per-kind
 * style name strings are stored only through their setters; neither the constructor nor Style
 * touches them.
 */
using System.Collections.Generic;

using Telerik.Windows.Documents.Model.Styles;

namespace SingleFeeder
{
    public class SFStylesheetElement
    {
        /// <summary>
        /// Defaults to 0 and is read by neither Style nor the constructor.
        /// </summary>
        int id;

        /// <summary>
        /// -1 marks BasedOnId as unset; Style adds BasedOn only when the value is above zero, so
        /// both -1 and 0 are left out. The constructor never assigns it, so it stays -1 unless the
        /// setter is used.
        /// </summary>
        int basedOnId_ = -1;
        string basedOnName_;
        string conditionalTableStylesCollection_;
        string conditionalTableStylesList_;
        string description_;
        string displayName_;
        string document_;
        /// <summary>
        /// The three flag fields hold the text the constructor gets from ToString, not booleans.
        /// </summary>
        string isCustom_;
        string isDefault_;
        string isPrimary_;
        /// <summary>
        /// Uses the same -1 sentinel as basedOnId_; only values above zero reach Style as
        /// LinkedStyle.
        /// </summary>
        int linkedStyleId_ = -1;
        string linkedStyleName_;
        string name_;
        string nextStyleName_;
        SFParagraphProperties paragraphProperties_;
        string paragraphStyle_;
        string spanStyle_;
        SFSpanProperties spanProperties_;
        SFTableCellProperties tableCellProperties_;
        string tableCellStyle_;
        SFTableProperties tableProperties_;
        SFTableRowProperties tableRowProperties_;
        string tableRowStyle_;
        string tableStyle_;
        string type_;
        string uiPriority_;

        public int Id
        {
            get { return id; }
            set { id = value; }
        }

        public int BasedOnId
        {
            get { return basedOnId_; }
            set { basedOnId_ = value; }
        }

        public string BasedOnName
        {
            get { return basedOnName_; }
            set { basedOnName_ = value; }
        }

        public string ConditionalTableStylesCollection
        {
            get { return conditionalTableStylesCollection_; }
            set { conditionalTableStylesCollection_ = value; }
        }

        public string ConditionalTableStylesList
        {
            get { return conditionalTableStylesList_; }
            set { conditionalTableStylesList_ = value; }
        }

        public string Description
        {
            get { return description_; }
            set { description_ = value; }
        }

        public string DisplayName
        {
            get { return displayName_; }
            set { displayName_ = value; }
        }

        public string Document
        {
            get { return document_; }
            set { document_ = value; }
        }

        public string IsCustom
        {
            get { return isCustom_; }
            set { isCustom_ = value; }
        }

        public string IsDefault
        {
            get { return isDefault_; }
            set { isDefault_ = value; }
        }

        public string IsPrimary
        {
            get { return isPrimary_; }
            set { isPrimary_ = value; }
        }

        public int  LinkedStyleId
        {
            get { return linkedStyleId_; }
            set { linkedStyleId_ = value; }
        }

        public string LinkedStyleName
        {
            get { return linkedStyleName_; }
            set { linkedStyleName_ = value; }
        }

        public string Name
        {
            get { return name_; }
            set { name_ = value; }
        }

        public string NextStyleName
        {
            get { return nextStyleName_; }
            set { nextStyleName_ = value; }
        }

        public SFParagraphProperties ParagraphProperties
        {
            get { return paragraphProperties_; }
            set { paragraphProperties_ = value; }
        }

        public string ParagraphStyle
        {
            get { return paragraphStyle_; }
            set { paragraphStyle_ = value; }
        }

        public string SpanStyle
        {
            get { return spanStyle_; }
            set { spanStyle_ = value; }
        }

        public SFSpanProperties SpanProperties
        {
            get { return spanProperties_; }
            set { spanProperties_ = value; }
        }

        public SFTableCellProperties TableCellProperties
        {
            get { return tableCellProperties_; }
            set { tableCellProperties_ = value; }
        }
        public string TableCellStyle
        {
            get { return tableCellStyle_; }
            set { tableCellStyle_ = value; }
        }

        public SFTableProperties TableProperties
        {
            get { return tableProperties_; }
            set { tableProperties_ = value; }
        }

        public SFTableRowProperties TableRowProperties
        {
            get { return tableRowProperties_; }
            set { tableRowProperties_ = value; }
        }
        
        public string TableRowStyle
        {
            get { return tableRowStyle_; }
            set { tableRowStyle_ = value; }
        }

        public string TableStyle
        {
            get { return tableStyle_; }
            set { tableStyle_ = value; }
        }
        
        public string Type
        {
            get { return type_; }
            set { type_ = value; }
        }

        public string UIPriority
        {
            get { return uiPriority_; }
            set { uiPriority_ = value; }
        }

        /// <summary>
        /// Builds a fresh dictionary on every read, so editing the returned map does not change
        /// this element. Each key is added at most once per call, so Dictionary.Add never meets a
        /// duplicate. Example: an element built from a definition named "Heading1" with no base
        /// style yields Name and StyleId both "Heading1", plus the flag, type and priority entries
        /// whose text is non-empty, but no BasedOn or BasedOnName.
        /// </summary>
        public Dictionary<StyleDefAttribute, object> Style
        {
            get
            {
                Dictionary<StyleDefAttribute, object> attrs = new Dictionary<StyleDefAttribute, object>();
                if (basedOnId_ > 0) { attrs.Add(StyleDefAttribute.BasedOn, BasedOnId); }
                if (!string.IsNullOrEmpty(basedOnName_)) { attrs.Add(StyleDefAttribute.BasedOnName, BasedOnName); }
                if (!string.IsNullOrEmpty(displayName_)) { attrs.Add(StyleDefAttribute.DisplayName, DisplayName); }
                if (!string.IsNullOrEmpty(isCustom_)) { attrs.Add(StyleDefAttribute.IsCustom, IsCustom); }
                if (!string.IsNullOrEmpty(isDefault_)) { attrs.Add(StyleDefAttribute.IsDefault, IsDefault); }
                if (!string.IsNullOrEmpty(isPrimary_)) { attrs.Add(StyleDefAttribute.IsPrimary, IsPrimary); }
                if (linkedStyleId_ > 0) { attrs.Add(StyleDefAttribute.LinkedStyle, LinkedStyleId); }
                if (!string.IsNullOrEmpty(linkedStyleName_)) { attrs.Add(StyleDefAttribute.LinkedStyleName, LinkedStyleName); }
                // The style name doubles as the StyleId, so both keys carry the same string.
                if (!string.IsNullOrEmpty(name_)) { attrs.Add(StyleDefAttribute.Name, Name); attrs.Add(StyleDefAttribute.StyleId, Name); }
                if (!string.IsNullOrEmpty(nextStyleName_)) { attrs.Add(StyleDefAttribute.NextStyleName, NextStyleName); }
                if (!string.IsNullOrEmpty(type_)) { attrs.Add(StyleDefAttribute.Type, Type); }
                if (!string.IsNullOrEmpty(uiPriority_)) { attrs.Add(StyleDefAttribute.UIPriority, UIPriority); }

                return attrs;
            }
        }

        /// <summary>
        /// Name-like strings are copied only when non-empty, so an empty value in sd leaves the
        /// field null and Style later omits it. Flags, type and priority are always converted with
        /// ToString, so they are set whatever their value. BasedOnId and LinkedStyleId are not
        /// taken from sd and keep their -1 default.
        /// </summary>
        public SFStylesheetElement(StyleDefinition sd)
        {
            if (!string.IsNullOrEmpty(sd.BasedOnName)) { basedOnName_ = sd.BasedOnName; }
            if (!string.IsNullOrEmpty(sd.DisplayName)) { displayName_ = sd.DisplayName; }
            isCustom_ = sd.IsCustom.ToString();
            isDefault_ = sd.IsDefault.ToString();
            isPrimary_ = sd.IsPrimary.ToString();
            if (!string.IsNullOrEmpty(sd.LinkedStyleName)) { linkedStyleName_ = sd.LinkedStyleName; }
            if (!string.IsNullOrEmpty(sd.Name)) { name_ = sd.Name; }
            if (!string.IsNullOrEmpty(sd.NextStyleName)) { nextStyleName_ = sd.NextStyleName; }
            type_ = sd.Type.ToString();
            uiPriority_ = sd.UIPriority.ToString();

            // Each property group is wrapped only when present; a null group leaves the matching
            // field null, so callers must check ParagraphProperties, SpanProperties and the table
            // property objects before using them.
            if (sd.ParagraphProperties != null) { string s = sd.ParagraphProperties.ToString(); paragraphProperties_ = new SFParagraphProperties(sd.ParagraphProperties); }
            if (sd.SpanProperties != null) { string s = sd.SpanProperties.ToString(); spanProperties_ = new SFSpanProperties(sd.SpanProperties); }
            if (sd.TableCellProperties != null) { tableCellProperties_ = new SFTableCellProperties(sd.TableCellProperties); }
            if (sd.TableProperties != null) { tableProperties_ = new SFTableProperties(sd.TableProperties); }
            if (sd.TableRowProperties != null) { tableRowProperties_ = new SFTableRowProperties(sd.TableRowProperties); }
        }
    }
}
