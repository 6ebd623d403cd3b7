/*
 * Holds the values that identify a piece of a character style range and derives its text, equality
 * and hash from a reflected list of public properties. ToString joins "Name:value" for each
 * property whose value is neither null nor its type's default, so two identifiers are equal when
 * those strings match. IsFuzzyMatch compares only ID, BreakId, ImageId and TextFrameId, ignoring
 * Part and BaselineAlignment. Clear resets the instance to the state IsEmpty reports.
 */
using System;
using System.Reflection;

namespace SingleFeeder
{
    internal class SimpleCharacterStyleRangeIdentifier
    {
        private static PropertyInfo[] _stringProperties;

        private static PropertyInfo[] StringProperties
        {
            get
            {
                // Fetched by reflection on first use and then reused. The list includes IsEmpty,
                // which therefore shows in the text only when true.
                if (_stringProperties == null)
                {
                    _stringProperties = typeof(SimpleCharacterStyleRangeIdentifier).GetProperties();
                }
                return _stringProperties;
            }
        }

        public int ID
        {
            get; set;
        }

        public int Part
        {
            get; set;
        }

        public int BreakId
        {
            get; set;
        }

        public string ImageId
        {
            get; set;
        }

        public string TextFrameId
        {
            get; set;
        }

        public IDMLBaselineAlignment BaselineAlignment
        {
            get; set;
        }

        public bool IsEmpty
        {
            get
            {
                // Part and BaselineAlignment do not affect emptiness. An identifier with ID -1 and
                // Part 2 still counts as empty.
                return ID == -1 && BreakId == 0 && ImageId == null && TextFrameId == null;
            }
        }

        internal void Clear()
        {
            ImageId = TextFrameId = null;
            // ID -1 rather than 0 marks "no range", so a cleared instance satisfies IsEmpty.
            BreakId = Part = 0;
            ID = -1;
        }

        internal bool IsFuzzyMatch(SimpleCharacterStyleRangeIdentifier otherIdentifier)
        {
            return otherIdentifier.ID == ID &&
                   otherIdentifier.BreakId == BreakId &&
                   otherIdentifier.ImageId == ImageId &&
                   otherIdentifier.TextFrameId == TextFrameId;
        }

        public override string ToString()
        {
            var sb = new System.Text.StringBuilder();
            foreach (PropertyInfo prop in StringProperties)
            {
                object val = prop.GetValue(this, null);
                // Default values are left out and entries have no separator. With ID 3 and Part 1,
                // the text holds "ID:3" and "Part:1" run together, while an ID of 0 is omitted
                // entirely.
                if (val != null && !val.Equals(prop.PropertyType.GetDefaultValue()))
                {
                    sb.AppendFormat("{0}:{1}", prop.Name, val);
                }
            }
            return sb.ToString();
        }

        public override bool Equals(object obj)
        {
            var objAsIdentifier = obj as IDMLCharacterStyleRangeIdentifier;
            // Comparison against an IDMLCharacterStyleRangeIdentifier also goes through its
            // ToString text.
            return ((objAsIdentifier != null && ToString() == objAsIdentifier.ToString()) ||
                ((obj as SimpleCharacterStyleRangeIdentifier) is var objASIdentifier && objASIdentifier != null && ToString() == objASIdentifier.ToString()));
        }

        public override int GetHashCode()
        {
            // Hashing the same text that Equals compares keeps equal identifiers with equal hash
            // codes.
            return ToString().GetHashCode();
        }
    }
}
