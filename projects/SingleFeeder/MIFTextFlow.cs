/*
 * Wraps a TextFlow element, which may be absent, and exposes the paragraphs in it that have a
 * Unique child. Two flows are equal when their paragraph unique ids, joined with ';' in document
 * order, match, and that joined string is cached on first use. An absent element makes the flow
 * empty, so it has no paragraphs and an empty key.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace SingleFeeder
{
	public class MIFTextFlow : MIFElementBase, IMIFTextFlow
	{
		#region Fields

		private bool isEmpty;

		#endregion Fields

		#region Constructors

		public MIFTextFlow(XmlElement xmlElement)
			: base(xmlElement, MIFElementName.TextFlow)
		{
			// Only a null element marks the flow empty; a flow created by the other constructor is
			// never empty.
			IsEmpty = xmlElement == null;
		}

		public MIFTextFlow(MIFContainerBase container, MIFElementBase parent)
			: base(container, MIFElementName.TextFlow, parent)
		{
			AllowChildren();
		}

		#endregion Constructors

		#region Properties

		public MIFParagraph[] Paragraphs
		{
			get
			{
				if (IsEmpty)
				{
					return new MIFParagraph[] { };
				}
				return GetParagraphs(true).ToArray();
			}
		}

		private IEnumerable<MIFParagraph> GetParagraphs(bool isPrivate)
		{
			// Paragraphs without a Unique child are skipped.
			return SelectNodes<XmlElement>("Para[Unique]").Select(para => new MIFParagraph(para));
		}

		private string _paragraphUniquesJoined = null; //is initialized in property
		private string ParagraphUniquesJoined
		{
			get
			{
				if (IsEmpty)
				{
					return string.Empty;
				}
				// Built once, e.g. "12;15;20", and kept even if the paragraphs change later, such
				// as after Clear.
				return _paragraphUniquesJoined ??
					(_paragraphUniquesJoined = string.Join(";", SelectNodes<XmlElement>("Para/Unique").Select(unique => unique.InnerText).ToArray()));
			}
		}

		public bool IsEmpty
		{
			get { return isEmpty; }
			private set { isEmpty = value; }
		}
		#endregion Properties

		#region Methods

		public override bool Equals(object obj)
		{
			MIFTextFlow other = obj as MIFTextFlow;
			if (other == null)
			{
				return false;
			}
			return ParagraphUniquesJoined == other.ParagraphUniquesJoined;
		}

		public override int GetHashCode()
		{
			if (IsEmpty)
			{
				// An empty flow and a flow with no paragraphs both hash the empty string, which
				// agrees with Equals.
				return string.Empty.GetHashCode();
			}
			return ParagraphUniquesJoined.GetHashCode();
		}

		internal void Clear()
		{
			if (!IsEmpty)
			{
				// Children are copied to a list first so that removing them does not disturb the
				// live child list.
				List<XmlElement> childrenToRemove = xmlElement.ChildNodes.OfType<XmlElement>().ToList<XmlElement>();
				childrenToRemove.ForEach(element => xmlElement.RemoveChild(element));
			}
		}
		#endregion Methods

		#region IMIFTextFlow Members

		public bool GetIsEmpty()
		{
			return IsEmpty;
		}

		public IMIFParagraph[] GetParagraphs()
		{
			return GetParagraphs(true).Select(para => para as IMIFParagraph).ToArray<IMIFParagraph>();
		}
		#endregion //IMIFTextFlow Members
	}
}
