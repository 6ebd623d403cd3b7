/*
 * Persists a database connection's server, port, name and numeric mold settings as child elements
 * of one XML element. Each enum member's name is used as the XML element name. Setters and
 * SetNumbers write through GetElement, which creates missing elements. Reads pass the read-only
 * flag so that looking up a value never adds an element. GetValue maps table columns to element
 * names, so SetNumbers and GetNumbers touch only the five columns it recognises.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;

namespace SingleFeeder
{
    public class NumbersBase
    {
        protected XmlDocument document;
        protected XmlElement root;

        /// <summary>
        /// Resolves against the root element that was handed to the constructor.
        /// </summary>
        protected XmlElement GetElement(Enum value, bool isreadonly = false)
        {
            return GetElement(root, value, isreadonly);
        }

        /// <summary>
        /// Returns the first element matched for value under parent. If there is none and
        /// isreadonly is false, it appends an empty child named after the enum member, so setters
        /// can always write. With isreadonly true the result may be null.
        /// </summary>
        protected XmlElement GetElement(XmlNode parent, Enum value, bool isreadonly = false)
        {
            var result = parent.SelectNodes<XmlElement>(value).FirstOrDefault();
            if (result == null && !isreadonly)
            {
                result = (XmlElement)parent.AppendChild(document.CreateElement(value.ToString()));
            }

            return result;
        }
    }

    public class NumbersDatabase : NumbersBase
    {
        internal NumbersDatabase(XmlElement root)
        {
            this.root = root;
            this.document = root.OwnerDocument;
        }

        /// <summary>
        /// Member names are the stored element names; for example, Value.mTL is kept as an mTL
        /// child of root.
        /// </summary>
        internal enum Value
        {
            db,
            srv,
            p,
            n,

            mTL,
            mND,
            mTP,
            mPP,
            mRR,

        }

        public string ServerName
        {
            get { return root.GetElementValue(Value.srv); }
            set { GetElement(Value.srv).InnerText = value; }
        }

        public string Port
        {
            get { return root.GetElementValue(Value.p); }
            set { GetElement(Value.p).InnerText = value; }
        }

        public string DatabaseName
        {
            get { return root.GetElementValue(Value.n); }
            set { GetElement(Value.n).InnerText = value; }
        }

        /// <summary>
        /// GetNumbers parses these two columns as 16-bit and 32-bit integers; every other mapped
        /// column is parsed as a double.
        /// </summary>
        TblDatabaseSettingsColumn int16Field = TblDatabaseSettingsColumn.模具标长_TL;
        TblDatabaseSettingsColumn int32Field = TblDatabaseSettingsColumn.模具进线抽头数_ND;

        /// <summary>
        /// For each mapped column, writes the dictionary's value into its element. The element is
        /// removed when the key is absent or its value is null. Unmapped columns are skipped, and a
        /// null dictionary leaves the document unchanged.
        /// </summary>
        public void SetNumbers(Dictionary<TblDatabaseSettingsColumn, object> numbers)
        {
            if (numbers != null)
            {
                foreach (TblDatabaseSettingsColumn col in Enum.GetValues(typeof(TblDatabaseSettingsColumn)))
                {
                    Value value;
                    if (GetValue(col, out value))
                    {
                        object item;
                        // bRemove also makes the lookup read-only, so a missing element is not
                        // created only to be removed again.
                        bool bRemove = !numbers.TryGetValue(col, out item) || object.ReferenceEquals(item, null);
                        var node = GetElement(value, bRemove);
                        if (!bRemove)
                        {
                            string v;
                            // The invariant culture writes 2.5 as "2.5" rather than "2,5" under a
                            // comma-decimal culture, matching the '.' separator GetNumbers parses
                            // with.
                            if (item is double)
                            {
                                v = ((double)item).ToString(CultureInfo.InvariantCulture);
                            }
                            else
                            {
                                v = item.ToString();
                            }
                            node.InnerText = v;
                        }
                        else if (node != null)
                        {
                            node.Remove();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns one entry per column. Columns that are unmapped or have no stored element keep
        /// DBNull.Value.
        /// </summary>
        public Dictionary<TblDatabaseSettingsColumn, object> GetNumbers()
        {
            Dictionary<TblDatabaseSettingsColumn, object> tblRows = new Dictionary<TblDatabaseSettingsColumn, object>();

            foreach (TblDatabaseSettingsColumn col in Enum.GetValues(typeof(TblDatabaseSettingsColumn)))
            {
                tblRows.Add(col, DBNull.Value);

                Value value;
                if (GetValue(col, out value))
                {
                    var node = GetElement(value, true);
                    if (node != null)
                    {
                        object result;
                        if (col == int16Field)
                        {
                            result = node.GetElementInt16Value('.');
                        }
                        else if (col == int32Field)
                        {
                            result = node.GetElementIntValue('.');
                        }
                        else
                        {
                            result = node.GetElementDoubleValue('.');
                        }

                        tblRows[col] = result;
                    }
                }
            }

            return tblRows;
        }

        /// <summary>
        /// Returns false for any column other than the five mold columns. In that case value is set
        /// to Value.n only to assign the out parameter, and both callers ignore it.
        /// </summary>
        static bool GetValue(TblDatabaseSettingsColumn col, out Value value)
        {
            switch (col)
            {
                case TblDatabaseSettingsColumn.模具标长_TL:
                    value = Value.mTL;
                    break;
                case TblDatabaseSettingsColumn.模具进线抽头数_ND:
                    value = Value.mND;
                    break;
                case TblDatabaseSettingsColumn.模具单束抽头数_TP:
                    value = Value.mTP;
                    break;
                case TblDatabaseSettingsColumn.模具跳束数_PP:
                    value = Value.mPP;
                    break;
                case TblDatabaseSettingsColumn.模款楞距_RR:
                    value = Value.mRR;
                    break;
                default:
                    value = Value.n;
                    return false;
            }

            return true;
        }
    }
}
