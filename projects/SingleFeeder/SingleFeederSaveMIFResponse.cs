/*
 * XML-serializable response to the SaveMIF command, carrying a document id, a FrameMaker document
 * id and a DocumentTree, under the root element Envelope.
 */
using System.Xml.Serialization;

namespace SingleFeeder
{
	[XmlRootAttribute("Envelope")]
	public class SingleFeederSaveMIFResponse : SingleFeederResponse
	{
		public int DocumentId { get; set; }
		public int FrameMakerDocumentId { get; set; }
		public DocumentTree Tree { get; set; }

		public SingleFeederSaveMIFResponse(int documentId, int frameMakerDocumentId, DocumentTree tree)
			: base(SingleFeederIOCommand.SingleFeederIOType.SaveMIF)
		{
			DocumentId = documentId;
			Tree = tree;
			FrameMakerDocumentId = frameMakerDocumentId;
		}

		/// <summary>
		/// XmlSerializer needs this constructor, then sets the public properties after creating the
		/// object.
		/// </summary>
		public SingleFeederSaveMIFResponse()
		{
			// Xml Serialization
		}
	}
}
