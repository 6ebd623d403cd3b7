/*
 * Wraps a Tbl element and exposes every Para at any depth below it that has a Unique child, each
 * as a new MIFParagraph.
 */
using System.Linq;
using System.Xml;

namespace SingleFeeder
{
	public class MIFTbl : MIFElementBase
	{
		#region MIFTbl()

		public MIFTbl(
			XmlElement xmlElement) : 
			base(xmlElement, MIFElementName.Tbl)
		{
		}

		#endregion

		public MIFParagraph[] Paragraphs
		{
			get
			{
				return
					(this.SelectNodes<XmlElement>(
							"descendant::Para[Unique]")
							.Select(para => new MIFParagraph(para))).
						ToArray();
			}
		}
	}
}
