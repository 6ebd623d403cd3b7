/*
 * Wraps a Document element and keeps the container it was built with. That container is passed
 * along whenever a DPrintProcessColor child holding a color name is appended.
 */
using System.Xml;

namespace SingleFeeder
{
	internal class MIFDocument : MIFElementBase
	{
		#region MIFDocument()

		/// <summary>
		/// Set once in the constructor, because AddDocumentPrintProcessColor needs it to create
		/// elements.
		/// </summary>
		private MIFContainerBase container;

		public MIFDocument(
			XmlElement document,
			MIFContainerBase container) :
			base(document, MIFElementName.Document)
		{
			this.container = container;
		}

		#endregion

		#region AddDocumentPrintProcessColor

		private enum XmlName
		{
			DPrintProcessColor,
		}

		public void AddDocumentPrintProcessColor(string colorName)
		{
			this.AppendStringElement(this.container, XmlName.DPrintProcessColor, colorName);
		}

		#endregion
	}
}
