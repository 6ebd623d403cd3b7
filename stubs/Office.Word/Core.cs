// Stand-in for Microsoft.Office.Core: document properties and the ribbon interface.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.Office.Core
{
    public enum MsoDocProperties { msoPropertyTypeString }

    public interface IRibbonExtensibility
    {
    }

    public class DocumentProperty
    {
        internal DocumentProperty(string name, object value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; }
        public object Value { get; set; }
    }

    public class DocumentProperties : IEnumerable
    {
        private readonly List<DocumentProperty> properties = new List<DocumentProperty>();

        internal DocumentProperties(params string[] names)
        {
            properties.AddRange(names.Select(n => new DocumentProperty(n, string.Empty)));
        }

        /// <summary>
        /// By exact name; an unknown name throws, as in Office.
        /// </summary>
        public DocumentProperty this[object Index]
        {
            get
            {
                // Only a name works here, since a number fails the string cast. Office also takes
                // a 1-based index number.
                return properties.FirstOrDefault(p => p.Name == (string)Index)
                    ?? throw new ArgumentException("No document property " + Index, nameof(Index));
            }
        }

        /// <summary>
        /// A name that exists already (in any case) throws.
        /// </summary>
        public DocumentProperty Add(string Name, bool LinkToContent, object Type = null, object Value = null, object LinkSource = null)
        {
            if (properties.Any(p => string.Equals(p.Name, Name, StringComparison.OrdinalIgnoreCase)))
                throw new ArgumentException("Document property exists: " + Name, nameof(Name));
            // LinkToContent, Type and LinkSource are ignored, so the property keeps only its name
            // and value. Office records the type and the link.
            var property = new DocumentProperty(Name, Value);
            properties.Add(property);
            return property;
        }

        public IEnumerator GetEnumerator()
        {
            return properties.GetEnumerator();
        }
    }
}
