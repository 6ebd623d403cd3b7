/*
 * Converts a Telerik list serialization record into the string-per-attribute form kept in the
 * database. The constructor stores ID, NewListOnInsert and StyleID as text; Style packs them into
 * a dictionary keyed by attribute.
 */
using System;
using System.Collections.Generic;
using Telerik.Windows.Documents.Model;


namespace SingleFeeder
{
    /// <summary>
    /// The list settings of a stylesheet (Telerik's ListSerializationData) as the database stores
    /// them: one value per ListSerializationDataAttribute, read back by StyleBuilder.
    /// </summary>
    class SFListSerializationData
    {
        private string ID_;
        private string NewListOnInsert_;
        private string StyleID_;

        public int DatabaseId { get; set; }

        /// <summary>
        /// Each read builds a new dictionary, so changing the returned one leaves this object
        /// unchanged.
        /// </summary>
        public Dictionary<ListSerializationDataAttribute, Object> Style
        {
            get
            {
                Dictionary<ListSerializationDataAttribute, Object> SFStyle = new Dictionary<ListSerializationDataAttribute, Object>();
                SFStyle.Add(ListSerializationDataAttribute.ID, this.ID_);
                SFStyle.Add(ListSerializationDataAttribute.NewListOnInsert, this.NewListOnInsert_);
                SFStyle.Add(ListSerializationDataAttribute.StyleID, this.StyleID_);
                return SFStyle;
            }
        }

        /// <summary>
        /// A null data throws NullReferenceException.
        /// </summary>
        public SFListSerializationData(ListSerializationData data)
        {
            this.ID_ = data.ID.ToString();
            this.NewListOnInsert_ = data.NewListOnInsert.ToString();
            this.StyleID_ = data.StyleID.ToString();
        }
    }
}
