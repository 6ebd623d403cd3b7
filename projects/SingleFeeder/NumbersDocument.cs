/*
 * Reads and edits an XML document whose root element is found or created by the inherited
 * GetElement helper. The parsing constructor loads text and sets IsValid only if the root element
 * is present. The parameterless constructor starts an empty document with a new root. Properties
 * read child text through root and write by fetching or creating child elements, and ToString
 * serializes the result.
 */
using System;
using System.Xml;

namespace SingleFeeder {

    public class NumbersDocument : NumbersBase {
        #region Private

        NumbersDatabase _database;
        enum Value {
          //Must match node-tags
          lic,            //Can be null.
          cust, sup,
          nTr, dev,		// NoTrial, Developer
          dbs,            //Can be null.
        }
        #endregion

        #region Public Properties

        public bool IsValid { get; private set; }

        public NumbersDocument(string content) {
            document = new XmlDocument();
            try {
                document.LoadXml(content);
                // If LoadXml throws, this line never runs and IsValid stays false.
                root = GetElement(document, Value.lic, true);
                IsValid = root != null;
            } catch (Exception) {
                Console.WriteLine("NumbersDocument: Content Exception.");
            }
            if (IsValid == false)
                Console.WriteLine("NumbersDocument: Invalid content.");
        }

        public NumbersDocument() {
            document = new XmlDocument();
            root = GetElement(document, Value.lic, false);
        }

        public string CustomerName {
            get { return root.GetElementValue(Value.cust); }
            set { GetElement(Value.cust, false).InnerText = value; }
        }

        public string SupportAgreementId {
            get { return root.GetElementValue(Value.sup); }
            set {
                // Null or empty values are ignored, leaving any existing sup element unchanged.
                if (string.IsNullOrEmpty(value) == false)
                    GetElement(Value.sup, false).InnerText = value;
            }
        }

        public string Developer {
			private get { return root.GetElementValue(Value.dev); }
			set { SetElementTextWithRemove(Value.dev, value); }
        }

        public string NoTrial {
            private get { return root.GetElementValue(Value.nTr); }
			set { SetElementTextWithRemove(Value.nTr, value); }
        }

        /// <summary>
        /// Null or whitespace text removes the element instead of storing it. For example,
        /// Developer = " " drops the dev node. In that case the lookup passes true, and its result
        /// is null-checked before Remove.
        /// </summary>
        void SetElementTextWithRemove(Value value, string text) {
            bool isText = string.IsNullOrWhiteSpace(text) == false;
            XmlElement element = GetElement(value, isText == false);
            if (isText) element.InnerText = text;
            else if (element != null) element.Remove();
        }

        // Using double negative to achieve smaller license file.
        // default: developer = false; notrial = false 
        public bool Dev {
            get { return NumbersConverter.IsDev(Developer); }
        }

        public bool Tri {
			// Inverts the stored no-trial value, so the file stores the negative form.
			get { return NumbersConverter.IsNTri(NoTrial) == false; }
        }

        public NumbersDatabase Database {
            get {
                // The wrapper is built once and reused, and the first access also makes the dbs
                // and db elements if needed.
                if (_database == null) {
                    XmlElement dbs = GetElement(Value.dbs, false);
                    XmlElement db = GetElement(dbs, NumbersDatabase.Value.db, false);
                    _database = new NumbersDatabase(db);
                }
                return _database;
            }
        }

        #endregion

        public override string ToString() {
            return document.OuterXml;
        }
    }


}
