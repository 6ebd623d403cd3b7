
namespace SingleFeeder
{
    /// <summary>
    /// Represents a localized string for multiple language
    /// </summary>
    class CPPLocalizedStringValue
    {

        /// <summary>
        /// CPPLocalizedString that contains current StringValue
        /// </summary>
        private CPPLocalizedString _parent = null;

        /// <summary>
        /// Parent CPPLocalizedString of this string
        /// </summary>
        public CPPLocalizedString Parent
        {
            get { return this._parent; }
            private set { this._parent = value; }
        }

        /// <summary>
        /// Language defined for this StringValue
        /// </summary>
        private FrameMakerLanguageConstant _language;

        /// <summary>
        /// language defined for this StringValue
        /// </summary>
        public FrameMakerLanguageConstant Language
        {
            get { return this._language; }
            private set { this._language = value; }
        }

        /// <summary>
        /// translation for this language
        /// </summary>
        private string _value = null;

        /// <summary>
        /// translation for this language
        /// </summary>
        public string Value
        {
            get { return this._value; }
            private set { this._value = value; }
        }


        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="parent"></param>
        /// <param name="language"></param>
        /// <param name="value"></param>
        public CPPLocalizedStringValue(CPPLocalizedString parent, FrameMakerLanguageConstant language, string value)
        {
            // Setters are private, so the parent, language and translation are fixed once
            // constructed; null values are stored without checks.
            this.Parent = parent;
            this.Language = language;
            this.Value = value;
        }


        public override string ToString()
        {
            // Gives the language's ToString text, then " - ", then the translation; a null Value
            // is written as empty, leaving a trailing " - ".
            return string.Join(" - ", new object[] { this.Language, this.Value });
        }
    }

}
