namespace SingleFeeder {
	using System.Xml.Serialization;
	
	
	/// <summary>
	/// Search result for a single document
	/// </summary>
	public class DocumentSearchResult {
		
		public int DocumentId { get; set; }
		public DocumentTree Tree { get; set; }
		public string Name { get; set; }
		
		public int FrameMakerDocumentId { get; set; }
		public int DOCXDocumentId { get; set; }
		public bool HasExternalDocument { get; set; }

		/// <summary>
		/// Collection of span identifiers corresponding to this document.
		/// </summary>
		public int[] ContainedSpanIds { get; set; }

		#region Runtime Values
		public bool Highlight { get; set; }
		public bool Ignore { get; set; }
		#endregion
		
		#region Display
		public string NameAndTree {
			get {
				// Tree must be set or this throws; the result reads "[book label] Name".
				return string.Format("[{0}] {1}", Tree.GetBookLabel(), Name);
			}
		}
		#endregion
	}
}
