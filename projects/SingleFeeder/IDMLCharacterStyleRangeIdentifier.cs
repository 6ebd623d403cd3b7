/*
 * Keeps an IDML XML element's SF identifier attributes and an in-memory
 * SimpleCharacterStyleRangeIdentifier in step. On export, the constructor reads ID, part, break
 * id, image id and text frame id from the element; otherwise they stay at their defaults. The
 * Apply methods set a value on both the cached identifier and the element attribute. RemoveIds
 * strips the attributes and clears the cache. Equality and hashing work through the cached
 * identifier's string form.
 */
using System;

namespace SingleFeeder
{
    internal class IDMLCharacterStyleRangeIdentifier : IDMLElement
    {
        /// <summary>
        /// Cached copy of the attribute values; the properties below read from it, not from the
        /// element.
        /// </summary>
        private SimpleCharacterStyleRangeIdentifier identifier;

        public int ID { get { return identifier.ID; } }

        public int Part { get { return identifier.Part; } }

        public int BreakId { get { return identifier.BreakId; } }

        public string ImageId { get { return identifier.ImageId; } }

        public string TextFrameId { get { return identifier.TextFrameId; } }

        public bool IsEmpty { get { return identifier.IsEmpty; } }

        public IDMLCharacterStyleRangeIdentifier(System.Xml.XmlElement element, IDMLContainer container) : base(element, container)
        {
            identifier = new SimpleCharacterStyleRangeIdentifier();
            if (container.IsExport)
            {
                identifier.ID = DetectSFId();
                // Math.Max turns any negative detection result into 0, so Part and BreakId are
                // never negative (a detected -1 becomes 0).
                identifier.Part = Math.Max(0, DetectId(IDMLAttributeName.SFPart));
                identifier.BreakId = Math.Max(0, DetectId(IDMLAttributeName.SFBreakId));
                identifier.ImageId = element.GetAttributeValue(IDMLAttributeName.SFImageId.Xmlns(IDMLNamespace.xml));
                identifier.TextFrameId = element.GetAttributeValue(IDMLAttributeName.SFTextFrameId.Xmlns(IDMLNamespace.xml));
            }
        }

        public void ApplyId(int id)
        {
            identifier.ID = ApplySFId(id);
        }

        public void ApplyPart(int part)
        {
            identifier.Part = ApplyId(IDMLAttributeName.SFPart, part);
        }
        
        public void ApplyBreakId(int breakId)
        {
            identifier.BreakId = ApplyId(IDMLAttributeName.SFBreakId, breakId);
        }

        public void ApplyImageId(string imageId)
        {
            identifier.ImageId = imageId;
            element.SetAttributeXml(IDMLAttributeName.SFImageId, imageId);
        }

        public void ApplyTextFrameId(string textFrameId)
        {
            identifier.TextFrameId = textFrameId;
            element.SetAttributeXml(IDMLAttributeName.SFTextFrameId, textFrameId);
        }

        public void RemoveImageId()
        {
            element.RemoveAttributeXml(IDMLAttributeName.SFImageId);
        }

        public void RemoveTextFrameId()
        {
            element.RemoveAttributeXml(IDMLAttributeName.SFTextFrameId);
        }

        public void RemoveBreakId()
        {
            element.RemoveAttributeXml(IDMLAttributeName.SFBreakId);
        }

        public void RemoveIds()
        {
            element.RemoveAttributeXml(IDMLAttributeName.SFId);
            element.RemoveAttributeXml(IDMLAttributeName.SFPart);
            RemoveImageId();
            RemoveTextFrameId();
            RemoveBreakId();
            identifier.Clear();
        }

        internal void AddMissingID(IDMLCharacterStyleRangeIdentifier otherIdentifier)
        {
            // Takes the other range's ID only when this one has none (zero or negative). Any image
            // id is dropped, whatever the ID check found.
            if (ID <= 0) ApplyId(otherIdentifier.ID);
            if (!string.IsNullOrEmpty(ImageId)) RemoveImageId();
        }

        internal void NextPart(IDMLCharacterStyleRangeIdentifier lastPartIdentifier)
        {
            // Numbers consecutive pieces of one range: with matching ID and BreakId and a last
            // Part of 2, this Part becomes 3. Only the cache changes; no attribute is written.
            if (lastPartIdentifier != null && ID == lastPartIdentifier.ID && BreakId == lastPartIdentifier.BreakId) identifier.Part = lastPartIdentifier.Part + 1;
        }

        internal void SwitchToImage(string imageId)
        {
            // Clearing first leaves the image id as the only identifier on the element.
            RemoveIds();
            ApplyImageId(imageId);
        }

        internal void SwitchToTextFrame(string textFrameId)
        {
            RemoveIds();
            ApplyTextFrameId(textFrameId);
        }

        internal SimpleCharacterStyleRangeIdentifier GetSimpleIdentifier()
        {
            // Builds a new object from the current values, so changes to the result do not touch
            // this instance's cache.
            return new SimpleCharacterStyleRangeIdentifier()
            {
                BreakId = BreakId,
                ID = ID,
                ImageId = ImageId,
                Part = Part,
                TextFrameId = TextFrameId
            };
        }

        public override string ToString()
        {
            return identifier.ToString();
        }

        public bool IsFuzzyMatch(SimpleCharacterStyleRangeIdentifier otherIdentifier)
        {
            return identifier.IsFuzzyMatch(otherIdentifier);
        }

        public override bool Equals(object obj)
        {
            IDMLCharacterStyleRangeIdentifier otherItentifier = obj as IDMLCharacterStyleRangeIdentifier;
            SimpleCharacterStyleRangeIdentifier simpleIdentifier;
            // Accepts either another wrapper, compared by ToString, or a bare
            // SimpleCharacterStyleRangeIdentifier, compared by its own Equals.
            return (otherItentifier != null && ToString() == otherItentifier.ToString()) ||
                ((simpleIdentifier = obj as SimpleCharacterStyleRangeIdentifier) != null && identifier.Equals(simpleIdentifier));
        }

        public override int GetHashCode()
        {
            // Hashes the same string that Equals compares, so two wrappers that are equal also
            // hash equally.
            return identifier.ToString().GetHashCode();
        }

        internal void Apply(SimpleCharacterStyleRangeIdentifier currentIdentifier)
        {
            // Starts from a cleared element. Then only positive numbers and non-null strings are
            // written, so a Part of 0 leaves no SFPart attribute.
            RemoveIds();
            if (currentIdentifier.BreakId > 0) ApplyBreakId(currentIdentifier.BreakId);
            if (currentIdentifier.BreakId > 0) ApplyBreakId(currentIdentifier.BreakId);
            if (currentIdentifier.ID > 0) ApplyId(currentIdentifier.ID);
            if (currentIdentifier.Part > 0) ApplyPart(currentIdentifier.Part);
            if (currentIdentifier.ImageId != null) ApplyImageId(currentIdentifier.ImageId);
            if (currentIdentifier.TextFrameId != null) ApplyTextFrameId(currentIdentifier.TextFrameId);
        }
    }
}
