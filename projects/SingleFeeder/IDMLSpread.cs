using System.Xml;

namespace SingleFeeder
{
	/// <summary>
	/// Contains all elements within a Spread
	/// </summary>
	class IDMLSpread : IDMLPart
	{
		/// <summary>
		/// The Self attribute of the Spread.
		/// </summary>
		public string ID { get; private set; }

		/// <summary>
		/// Both steps read document from IDMLPart, and the base constructor runs before this body,
		/// so it is available here.
		/// </summary>
		public IDMLSpread(IDMLContainer container, string filename) : base(container, filename)
		{
			DetectID();
			GetTextFrames();
		}

		/// <summary>
		/// Sets the ID property to the value of the Self attribute of the Spread.
		/// </summary>
		private void DetectID() // called from Constructor
		{
			// Only this method sets ID, and the setter is private, so ID stays fixed after
			// construction.
			ID = document.GetAttributeValue(IDMLElementName.Spread.Xmlns(IDMLNamespace.idPkg), IDMLElementName.Spread, IDMLAttributeName.Self);
		}

		/// <summary>
		/// Enumerates the Rectangle, Group and TextFrame elements within the Spread.
		/// </summary>
		private void GetTextFrames() // called from IDMLSpread.Constructor
		{
			foreach (XmlElement e in document.SelectNodes<XmlElement>(IDMLElementName.Spread.Xmlns(IDMLNamespace.idPkg), IDMLElementName.Spread, XmlExtensions.GetMultiElementNameStatement(IDMLElementName.Rectangle, IDMLElementName.Group, IDMLElementName.TextFrame)))
			{
			}
		}
	}
}
