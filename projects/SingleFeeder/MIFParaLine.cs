/*
 * Wraps a ParaLine XML element. It reads the element's children into typed line items and anchors,
 * and it appends new TextRectID, AFrame, ATbl and String children through the base helpers. A
 * separate list keeps strings in the order they are stored, and an empty predecessor that holds
 * markers hands them on to the next string. Anchors are built by reflection from a static
 * constructor table, get their numeric value, and are marked LineEnd when any String element comes
 * before them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml;

namespace SingleFeeder
{
    public class MIFParaLine : MIFElementBase
    {
        /// <summary>
        /// Strings kept by StoreString in call order; this list is separate from the XML children
        /// that LineItems reads.
        /// </summary>
        private List<IMIFString> storedStrings = new List<IMIFString>();

        /// <summary>
        /// Wraps an existing element as read from a file.
        /// </summary>
        public MIFParaLine(XmlElement paraLine)
            : base(paraLine, MIFElementName.ParaLine)
        {
        }

        /// <summary>
        /// Creates a new ParaLine under parent and enables children so that items can be appended.
        /// </summary>
        public MIFParaLine(MIFContainerBase container, MIFParagraph parent)
            : base(container, MIFElementName.ParaLine, parent)
        {
            AllowChildren();
        }

        /// <summary>
        /// Same as above, but previousLine is also passed on to the base constructor.
        /// </summary>
        public MIFParaLine(MIFContainerBase container, MIFParagraph parent, MIFParaLine previousLine)
            : base(container, MIFElementName.ParaLine, parent, previousLine)
        {
            AllowChildren();
        }

        public MIFElementBase[] LineItems
        {
            get
            {
                // Builds fresh wrappers on each access, in document order; child elements with any
                // other name, such as TextRectID, are skipped.
                List<MIFElementBase> lineItems = new List<MIFElementBase>();

                foreach (XmlElement lineItem in xmlElement.ChildNodes.OfType<XmlElement>())
                {
                    if (lineItem.Name == MIFElementName.String.ToString())
                    {
                        lineItems.Add(new MIFString(lineItem));
                    }
                    else if (lineItem.Name == MIFElementName.Font.ToString())
                    {
                        lineItems.Add(new MIFFont(lineItem));
                    }
                    else if (lineItem.Name == MIFElementName.Char.ToString())
                    {
                        lineItems.Add(new MIFChar(lineItem));
                    }
                    else if (lineItem.Name == MIFElementName.Variable.ToString())
                    {
                        lineItems.Add(new MIFVariable(lineItem));
                    }
                    else if (lineItem.Name == MIFElementName.FNote.ToString())
                    {
                        lineItems.Add(new MIFFNote(lineItem));
                    }
                    else if (lineItem.Name == MIFElementName.XRef.ToString())
                    {
                        lineItems.Add(new MIFXRefPH(lineItem));
                    }
                    else if (lineItem.Name == MIFElementName.XRefEnd.ToString())
                    {
                        lineItems.Add(new MIFXRefEnd(lineItem));
                    }
                    else if (lineItem.Name == MIFElementName.Marker.ToString())
                    {
                        lineItems.Add(new MIFMarkerPH(lineItem));
                    }
                    else if (lineItem.Name == MIFElementName.TextInset.ToString())
                    {
                        lineItems.Add(new MIFTextInset(lineItem));
                    }
                    else if (lineItem.Name == MIFElementName.TextInsetEnd.ToString())
                    {
                        lineItems.Add(new MIFTextInsetEnd(lineItem));
                    }
                    else if (lineItem.Name == MIFElementName.AFrame.ToString())
                    {
                        lineItems.Add(new MIFAFrame(lineItem));
                    }
                    else if (lineItem.Name == MIFElementName.ATbl.ToString())
                    {
                        lineItems.Add(new MIFATbl(lineItem));
                    }
                }

                return lineItems.ToArray();
            }
        }

        public List<IMIFString> StoredStrings
        {
            get { return storedStrings; }
        }

        public void StoreString(MIFString mifString, MIFContainerBase container)
        {
            // Only the latest stored string is checked; LastOrDefault gives null on an empty list,
            // and the as-cast gives null for entries that are not MIFString, so no markers move in
            // either case.
            MIFString previousMIFString = storedStrings.LastOrDefault() as MIFString;
            if (previousMIFString != null &&
                previousMIFString.IsEmptyText &&
                previousMIFString.HasMarkers())
            {
                // Markers on an empty previous string would otherwise sit on a string with no
                // text; they are copied onto the new one.
                previousMIFString.CopyMarkersTo(mifString);
            }

            // The module-range flag is read from the container at the moment the string is stored.
            mifString.IsInModuleRange = container.IsModuleRange;

            storedStrings.Add(mifString);
        }

        /// <summary>
        /// Appends a child element holding the id as decimal text; each call adds another element.
        /// </summary>
        public void SetTextRectId(MIFContainerBase container, int textRectId)
        {
            this.AppendElement(container, MIFElementName.TextRectID, textRectId.ToString());
        }

        public void SetAFrame(MIFContainerBase container, int aFrame)
        {
            this.AppendElement(container, MIFElementName.AFrame, aFrame.ToString());
        }

        public void SetATbl(MIFContainerBase container, int aTbl)
        {
            this.AppendElement(container, MIFElementName.ATbl, aTbl.ToString());
        }

        /// <summary>
        /// Inserts a new String element ahead of refElement and returns a wrapper for it.
        /// </summary>
        public MIFString AppendStringBefore(MIFContainerBase container, MIFElementBase refElement)
        {
            return new MIFString(this.AppendElementBefore(container, MIFElementName.String.ToString(), refElement));
        }

        public MIFAFrame[] AFrames
        {
            get { return GetAnchors<MIFAFrame>(); }
        }

        public MIFATbl[] ATbls
        {
            get { return GetAnchors<MIFATbl>(); }
        }

        /// <summary>
        /// Fills the table that GetAnchors uses; only AFrame and ATbl have entries, each keyed to
        /// its wrapper's XmlElement constructor.
        /// </summary>
        static MIFParaLine()
        {
            Dictionary<MIFElementName, ConstructorInfo> dictionary = new Dictionary<MIFElementName, ConstructorInfo>();
            dictionary.Add(MIFElementName.AFrame, typeof(MIFAFrame).GetConstructor(new Type[] { typeof(XmlElement) }));
            dictionary.Add(MIFElementName.ATbl, typeof(MIFATbl).GetConstructor(new Type[] { typeof(XmlElement) }));
            anchorConstructors = dictionary;
        }

        private static Dictionary<MIFElementName, ConstructorInfo> anchorConstructors;

        public T[] GetAnchors<T>()
            where T : IMIFAnchor
        {
            List<T> listAnchors = new List<T>();
            Type typeofT = typeof(T);
            string selector;
            // Chooses the selector: one element name for a concrete type, or else a union of both,
            // so IMIFAnchor itself yields "AFrame|ATbl".
            if (typeofT == typeof(MIFAFrame))
                selector = MIFElementName.AFrame.ToString();
            else if (typeofT == typeof(MIFATbl))
                selector = MIFElementName.ATbl.ToString();
            else
                selector = MIFElementName.AFrame + "|" + MIFElementName.ATbl;

            foreach (XmlElement atblOrAframe in this.SelectNodes<XmlElement>(selector))
            {
                // The element name is mapped back to the enum so the matching constructor can be
                // picked from the table.
                MIFElementName mifName = (MIFElementName)Enum.Parse(typeof(MIFElementName), atblOrAframe.Name);
                int value;
                // Elements whose text is not an integer are skipped entirely.
                if (int.TryParse(atblOrAframe.InnerText, out value))
                {
                    ConstructorInfo constructor = anchorConstructors[mifName];
                    T anchor = (T)constructor.Invoke(new object[] { atblOrAframe });
                    anchor.SetValue(value);
                    XmlNode previousSibling = atblOrAframe;

                    // Walks backwards over siblings; any earlier String element means text
                    // precedes the anchor, so it is LineEnd, and otherwise SetPosition is never
                    // called.
                    while ((previousSibling = previousSibling.PreviousSibling) != null)
                    {
                        if (previousSibling is XmlElement && previousSibling.Name == MIFElementName.String.ToString())
                        {
                            anchor.SetPosition(MIFAnchorPosition.LineEnd);
                            break;
                        }
                    }

                    listAnchors.Add(anchor);
                }
            }
            return listAnchors.ToArray();
        }

        /// <summary>
        /// Hands this line's element to textInset.MoveTo as the destination.
        /// </summary>
        internal void MoveBackTextInset(MIFTextInset textInset)
        {
            textInset.MoveTo(this.xmlElement);
        }
    }
}
