namespace SingleFeeder
{
    using System.Collections.Generic;
    using Telerik.Windows.Documents.Model.Styles;
    using System.Globalization;

    /// <summary>
    /// Stores properties for the paragraph.
    /// </summary>
    public class SFParagraphProperties
    {
        private string AutomaticSpacingAfter_;
        private string AutomaticSpacingBefore_;
        private string Background_;
        private string FirstLineIndent_;
        private string FlowDirection_;
        private string HasRevision_;
        private string IsLineBreakingRuleEnabled_;
        private string KeepLines_;
        private string LeftIndent_;
        private string LineSpacing_;
        private string LineSpacingType_;
        private string ListId_;
        private string ListLevel_;
        private string OriginalProperties_;
        private string OriginalStyleName_;
        private string OutlineLevel_;
        private string RevisionInfo_;
        private string RightIndent_;
        private string SpacingAfter_;
        private string SpacingBefore_;
        private string Style_;
        private string StyleName_;
        private string TextAlignment_;
        private string ThemeBackground_;
        private string ThemeFillShade_;
        private string ThemeFillTint_;

        


        /// <summary>
        /// Gets a value indicating whether to use automatic values to space this paragraph from the previous and following paragraphs. This value overrides space set by Spacing Before and Spacing After.
        /// </summary>
        /// <value>
        /// <c>true</c> if [automatic spacing after]; otherwise, <c>false</c>.
        /// </value>
        public string AutomaticSpacingAfter
        {
            get { return AutomaticSpacingAfter_; }
            set { AutomaticSpacingAfter_ = value; }
        }

        /// <summary>
        /// Gets a value indicating whether to use automatic values to space this paragraph from the previous and following paragraphs. This value overrides space set by Spacing Before and Spacing After.
        /// </summary>
        /// <value>
        /// <c>true</c> if [automatic spacing before]; otherwise, <c>false</c>.
        /// </value>
        public string AutomaticSpacingBefore
        {
            get { return AutomaticSpacingBefore_; }
            set { AutomaticSpacingBefore_ = value; }
        }

        /// <summary>
        /// Gets or sets the background.
        /// </summary>
        /// <value>
        /// The background.
        /// </value>
        public string Background
        {
            get { return Background_; }
            set { Background_ = value; }
        }

        /// <summary>
        /// Gets the first line indent.
        /// </summary>
        /// <value>
        /// The first line indent.
        /// </value>
        public string FirstLineIndent
        {
            get { return FirstLineIndent_; }
            set { FirstLineIndent_ = value; }
        }

        /// <summary>
        /// Gets the flow direction.
        /// </summary>
        public string FlowDirection
        {
            get { return FlowDirection_; }
            set { FlowDirection_ = value; }
        }

        /// <summary>
        /// Gets a value indicating whether this document element has revisions.
        /// </summary>
        public string HasRevision
        {
            get { return HasRevision_; }
            set { HasRevision_ = value; }
        }

        /// <summary>
        /// Gets a value indicating whether line breaking rules are enabled.
        /// </summary>
        public string IsLineBreakingRuleEnabled
        {
            get { return IsLineBreakingRuleEnabled_; }
            set { IsLineBreakingRuleEnabled_ = value; }
        }

        /// <summary>
        /// Gets the left indent.
        /// </summary>
        public string LeftIndent
        {
            get { return LeftIndent_; }
            set { LeftIndent_ = value; }
        }

        /// <summary>
        /// Gets the line spacing.
        /// </summary>
        public string LineSpacing
        {
            get { return LineSpacing_; }
            set { LineSpacing_ = value; }
        }

        /// <summary>
        /// Gets the line spacing type.
        /// </summary>
        public string LineSpacingType
        {
            get { return LineSpacingType_; }
            set { LineSpacingType_ = value; }
        }

        /// <summary>
        /// Gets list id represented by this instance.
        /// </summary>
        public string ListId
        {
            get { return ListId_; }
            set { ListId_ = value; }
        }

        /// <summary>
        /// Gets list level represented by this instance.
        /// </summary>
        public string ListLevel
        {
            get { return ListLevel_; }
            set { ListLevel_ = value; }
        }

        /// <summary>
        /// Gets original properties.
        /// </summary>
        public string OriginalProperties
        {
            get { return OriginalProperties_; }
            set { OriginalProperties_ = value; }
        }

        /// <summary>
        /// Gets original property style name.
        /// </summary>
        public string OriginalStyleName
        {
            get { return OriginalStyleName_; }
            set { OriginalStyleName_ = value; }
        }

        /// <summary>
        /// Gets the outline level used in this paragraph.
        /// </summary>
        public string OutlineLevel
        {
            get { return OutlineLevel_; }
            set { OutlineLevel_ = value; }
        }

        /// <summary>
        /// Gets the revision info.
        /// </summary>
        /// <value>
        /// The revision info.
        /// </value>
        public string RevisionInfo
        {
            get { return RevisionInfo_; }
            set { RevisionInfo_ = value; }
        }

        /// <summary>
        /// Gets the right indent.
        /// </summary>
        public string RightIndent
        {
            get { return RightIndent_; }
            set { RightIndent_ = value; }
        }

        /// <summary>
        /// Gets the spacing after.
        /// </summary>
        public string SpacingAfter
        {
            get { return SpacingAfter_; }
            set { SpacingAfter_ = value; }
        }

        /// <summary>
        /// Gets the spacing before.
        /// </summary>
        public string SpacingBefore
        {
            get { return SpacingBefore_; }
            set { SpacingBefore_ = value; }
        }

        /// <summary>
        /// Gets the style as text.
        /// </summary>
        public string StyleGet
        {
            get { return Style_; }
            set { Style_ = value; }
        }

        /// <summary>
        /// Gets the name of the style used by this instance.
        /// </summary>
        public string StyleName
        {
            get { return StyleName_; }
            set { StyleName_ = value; }
        }

        /// <summary>
        /// Gets the text alignment.
        /// </summary>
        public string TextAlignment
        {
            get { return TextAlignment_; }
            set { TextAlignment_ = value; }
        }

        /// <summary>
        /// Gets the theme background.
        /// </summary>
        public string ThemeBackground
        {
            get { return ThemeBackground_; }
            set { ThemeBackground_ = value; }
        }

        /// <summary>
        /// Gets the fill shade used with Theme Background.
        /// </summary>
        public string ThemeFillShade
        {
            get { return ThemeFillShade_; }
            set { ThemeFillShade_ = value; }
        }

        /// <summary>
        /// Gets the fill tint used with Theme Background.
        /// </summary>
        public string ThemeFillTint
        {
            get { return ThemeFillTint_; }
            set { ThemeFillTint_ = value; }
        }

        /// <summary>
        /// Gets the style.
        /// </summary>
        /// <value>
        /// The style.
        /// </value>
        public Dictionary<ParagraphStyleAttribute, object> Style
        {
            get
            {
                // Built anew on every read, so changes made to the returned dictionary are never
                // stored back in this instance.
                Dictionary<ParagraphStyleAttribute, object> tempDict = new Dictionary<ParagraphStyleAttribute, object>();


                // Null or empty fields are left out, so the dictionary holds only the attributes
                // the source paragraph set; each attribute is added at most once, so Add never
                // meets a duplicate key.
                if (!(string.IsNullOrEmpty(this.AutomaticSpacingAfter_)))
                    tempDict.Add(ParagraphStyleAttribute.AutomaticSpacingAfter, this.AutomaticSpacingAfter);
                if (!(string.IsNullOrEmpty(this.AutomaticSpacingBefore_)))
                    tempDict.Add(ParagraphStyleAttribute.AutomaticSpacingBefore, this.AutomaticSpacingBefore);
                if (!(string.IsNullOrEmpty(this.Background_)))
                    tempDict.Add(ParagraphStyleAttribute.Background, this.Background);
                if (!(string.IsNullOrEmpty(this.FirstLineIndent_)))
                    tempDict.Add(ParagraphStyleAttribute.FirstLineIndent, this.FirstLineIndent);
                if (!(string.IsNullOrEmpty(this.FlowDirection_)))
                    tempDict.Add(ParagraphStyleAttribute.FlowDirection, this.FlowDirection);
                if (!(string.IsNullOrEmpty(this.HasRevision_)))
                    tempDict.Add(ParagraphStyleAttribute.HasRevisions, this.HasRevision);
                if (!(string.IsNullOrEmpty(this.IsLineBreakingRuleEnabled_)))
                    tempDict.Add(ParagraphStyleAttribute.IsLineBreakingRuleEnabled, this.IsLineBreakingRuleEnabled);
                if (!(string.IsNullOrEmpty(this.LeftIndent_)))
                    tempDict.Add(ParagraphStyleAttribute.LeftIndent, this.LeftIndent);
                if (!(string.IsNullOrEmpty(this.LineSpacing_)))
                    tempDict.Add(ParagraphStyleAttribute.LineSpacing, this.LineSpacing);
                if (!(string.IsNullOrEmpty(this.LineSpacingType_)))
                    tempDict.Add(ParagraphStyleAttribute.LineSpacingType, this.LineSpacingType);
                if (!(string.IsNullOrEmpty(this.ListId_)))
                    tempDict.Add(ParagraphStyleAttribute.ListId, this.ListId);
                if (!(string.IsNullOrEmpty(this.ListLevel_)))
                    tempDict.Add(ParagraphStyleAttribute.ListLevel, this.ListLevel);
                if (!(string.IsNullOrEmpty(this.OriginalProperties_)))
                    tempDict.Add(ParagraphStyleAttribute.OriginalProperties, this.OriginalProperties);
                if (!(string.IsNullOrEmpty(this.OriginalStyleName_)))
                    tempDict.Add(ParagraphStyleAttribute.OriginalStyleName, this.OriginalStyleName);
                if (!(string.IsNullOrEmpty(this.OutlineLevel_)))
                    tempDict.Add(ParagraphStyleAttribute.OutlineLevel, this.OutlineLevel);
                if (!(string.IsNullOrEmpty(this.RevisionInfo_)))
                    tempDict.Add(ParagraphStyleAttribute.RevisionInfo, this.RevisionInfo);
                if (!(string.IsNullOrEmpty(this.RightIndent_)))
                    tempDict.Add(ParagraphStyleAttribute.RightIndent, this.RightIndent);
                if (!(string.IsNullOrEmpty(this.SpacingAfter_)))
                    tempDict.Add(ParagraphStyleAttribute.SpacingAfter, this.SpacingAfter);
                if (!(string.IsNullOrEmpty(this.SpacingBefore_)))
                    tempDict.Add(ParagraphStyleAttribute.SpacingBefore, this.SpacingBefore);
                // The text value from StyleGet is stored under the Style attribute, not a style
                // object; callers that apply this dictionary receive a string for every attribute.
                if (!(string.IsNullOrEmpty(this.Style_)))
                    tempDict.Add(ParagraphStyleAttribute.Style, this.StyleGet);
                if (!(string.IsNullOrEmpty(this.StyleName_)))
                    tempDict.Add(ParagraphStyleAttribute.StyleName, this.StyleName);
                if (!(string.IsNullOrEmpty(this.TextAlignment_)))
                    tempDict.Add(ParagraphStyleAttribute.TextAlignment, this.TextAlignment);
                if (!(string.IsNullOrEmpty(this.ThemeBackground_)))
                    tempDict.Add(ParagraphStyleAttribute.ThemeBackground, this.ThemeBackground);
                if (!(string.IsNullOrEmpty(this.ThemeFillShade_)))
                    tempDict.Add(ParagraphStyleAttribute.ThemeFillShade, this.ThemeFillShade);
                if (!(string.IsNullOrEmpty(this.ThemeFillTint_)))
                    tempDict.Add(ParagraphStyleAttribute.ThemeFillTint, this.ThemeFillTint);



                return tempDict;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SFParagraphProperties"/> class.
        /// </summary>
        /// <param name="pp">The paragraph properties to copy.</param>
        public SFParagraphProperties(ParagraphProperties pp)
        {
            // Each value is kept only as text; a null source property leaves its field null, and
            // that attribute is then absent from the Style dictionary.
            if (pp.AutomaticSpacingAfter != null)
                this.AutomaticSpacingAfter_ = pp.AutomaticSpacingAfter.ToString();
            if (pp.AutomaticSpacingBefore != null)
                this.AutomaticSpacingBefore_ = pp.AutomaticSpacingBefore.ToString();
            if (pp.Background != null)
                this.Background_ = pp.Background.ToString();
            // Indents and spacings are written with the invariant culture, so the text reads the
            // same under any UI culture, for example "12.5" and never "12,5"; other values use the
            // default ToString.
            if (pp.FirstLineIndent != null)
                this.FirstLineIndent_ = pp.FirstLineIndent.ToString(CultureInfo.InvariantCulture);
            if (pp.FlowDirection != null)
                this.FlowDirection_ = pp.FlowDirection.ToString();
            if (pp.HasRevisions != null)
                this.HasRevision_ = pp.HasRevisions.ToString();
            if (pp.IsLineBreakingRuleEnabled != null)
                this.IsLineBreakingRuleEnabled_ = pp.IsLineBreakingRuleEnabled.ToString();
            if (pp.LeftIndent != null)
                this.LeftIndent_ = pp.LeftIndent.ToString(CultureInfo.InvariantCulture);
            if (pp.LineSpacing != null)
                this.LineSpacing_ = pp.LineSpacing.ToString(CultureInfo.InvariantCulture);
            if (pp.LineSpacingType != null)
                this.LineSpacingType_ = pp.LineSpacingType.ToString();
            if (pp.ListId != null)
                this.ListId_ = pp.ListId.ToString();
            if (pp.ListLevel != null)
                this.ListLevel_ = pp.ListLevel.ToString();
            if (pp.OriginalProperties != null)
                this.OriginalProperties_ = pp.OriginalProperties.ToString();
            if (pp.OriginalStyleName != null)
                this.OriginalStyleName_ = pp.OriginalStyleName.ToString();
            if (pp.OutlineLevel != null)
                this.OutlineLevel_ = pp.OutlineLevel.ToString();
            if (pp.RevisionInfo != null)
                this.RevisionInfo_ = pp.RevisionInfo.ToString();
            if (pp.RightIndent != null)
                this.RightIndent_ = pp.RightIndent.ToString(CultureInfo.InvariantCulture);
            if (pp.SpacingAfter != null)
                this.SpacingAfter_ = pp.SpacingAfter.ToString(CultureInfo.InvariantCulture);
            if (pp.SpacingBefore != null)
                this.SpacingBefore_ = pp.SpacingBefore.ToString(CultureInfo.InvariantCulture);
            // Only the text form of the style is kept, not a reference to the style object.
            if (pp.Style != null)
                this.Style_ = pp.Style.ToString();
            // StyleName is a string already and is copied unchanged; an empty name is treated like
            // null and left out.
            if (!string.IsNullOrEmpty(pp.StyleName))
                this.StyleName_ = pp.StyleName;
            if (pp.TextAlignment != null)
                this.TextAlignment_ = pp.TextAlignment.ToString();
            if (pp.ThemeBackground != null)
                this.ThemeBackground_ = pp.ThemeBackground.ToString();
            if (pp.ThemeFillShade != null)
                this.ThemeFillShade_ = pp.ThemeFillShade.ToString();
            if (pp.ThemeFillTint != null)
                this.ThemeFillTint_ = pp.ThemeFillTint.ToString();

        }
    }
}
