/*
 * Wraps an FNote element whose inner text holds a footnote id. One constructor wraps existing XML,
 * and the other creates the element under a line.
 */
using System.Xml;

namespace SingleFeeder
{
	public class MIFFNote : MIFElementBase
	{
		#region MIFFNote()

		public MIFFNote(
			XmlElement fNote) : 
			base(fNote, MIFElementName.FNote)
		{
		}

		public MIFFNote(
			MIFContainerBase container,
			MIFParaLine parent,
			int id) :
			base(container, MIFElementName.FNote, parent)
		{
			this.xmlElement.InnerText = id.ToString();
		}
		#endregion

		#region Id

		public int Id
		{
			get { return this.GetElementIntValue("."); }
		}
		#endregion
	}
}
