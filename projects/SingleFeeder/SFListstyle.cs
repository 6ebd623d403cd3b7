/*
 * Copies a Telerik ListStyle's id, default flag, level styles and link names into string fields
 * and a list. The Style property exposes these values again as an attribute dictionary. Style adds
 * only non-empty values, so a link that is absent simply has no key. Levels holds one
 * SFListLevelStyle per source level, in source order.
 */
using System;
using System.Collections.Generic;
using Telerik.Windows.Documents.Model;


namespace SingleFeeder
{
    class SFListstyle
    {
        private string ID_;
        private string IsDefault_;
        private List<SFListLevelStyle> Levels_;
        private string NumStyleLink_;
        private string StyleLink_;

        public int DatabaseId { get; set; }
        public string ID { get { return this.ID_; } set { this.ID_ = value; } }
        public string IsDefault { get { return this.IsDefault_; } set { this.IsDefault_ = value; } }
        public List<SFListLevelStyle> Levels { get { return this.Levels_; } set { this.Levels_ = value; } }
        public string NumStyleLink { get { return this.NumStyleLink_; } set { this.NumStyleLink_ = value; } }
        public string StyleLink { get { return this.StyleLink_; } set { this.StyleLink_ = value; } }

        /// <summary>
        /// Every read builds a new dictionary. Levels and DatabaseId are never included in it.
        /// </summary>
        public Dictionary<ListStyleAttribute, Object> Style
        {
            get
            {
                Dictionary<ListStyleAttribute, Object> SFStyle = new Dictionary<ListStyleAttribute, Object>();

                if (!string.IsNullOrEmpty(this.ID_))
                {
                    SFStyle.Add(ListStyleAttribute.ID, this.ID);
                }
                if (!string.IsNullOrEmpty(this.IsDefault_))
                {
                    SFStyle.Add(ListStyleAttribute.IsDefault, this.IsDefault);
                }
                if (!string.IsNullOrEmpty(this.NumStyleLink_))
                {
                    SFStyle.Add(ListStyleAttribute.NumStyleLink, this.NumStyleLink);
                }
                if (!string.IsNullOrEmpty(this.StyleLink))
                {
                    SFStyle.Add(ListStyleAttribute.StyleLink, this.StyleLink);
                }

               return SFStyle;
            }
        }

        ////////////////////////
        /// Constructors

        public SFListstyle(ListStyle ls)
        {
            this.Levels_ = new List<SFListLevelStyle>();

            // ID and IsDefault are stored as their ToString text, so they appear in Style whenever
            // that text is non-empty.
            this.ID_ = ls.ID.ToString();

            this.IsDefault_ = ls.IsDefault.ToString();
            // Levels_ is created above, so it is an empty list, not null, when the source has no
            // levels.
            if (ls.Levels.Count > 0)
            {
                        foreach(ListLevelStyle ll in ls.Levels)
                        {
                            Levels_.Add(new SFListLevelStyle(ll));
                        }
            }
            // The link fields stay null when the source value is null or empty, which keeps them
            // out of Style.
            if (!string.IsNullOrEmpty(ls.NumStyleLink))
            {
                NumStyleLink_ = ls.NumStyleLink;
            }
            if (!string.IsNullOrEmpty(ls.StyleLink))
            {
                StyleLink_ = ls.StyleLink;
            }
        }
    }
}
