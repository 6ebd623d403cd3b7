using System.Xml;

namespace SingleFeeder
{
	/// <summary>
	/// Contains methods for the Preferences part of the package.
	/// </summary>
	class IDMLPreferences : IDMLPart
	{

		public IDMLPreferences(IDMLContainer container, string filename) : base(container, filename)
		{
			
		}

		/// <summary>
		/// Sets the AppliedLanguage attribute of the TextDefault element to the Code of the ExportLanguage.
		/// </summary>
		public void ApplyDefaultLanguageCode()
		{
			// Every AppliedLanguage attribute found on TextDefault is overwritten, not only the
			// first; if none is present, the document is left unchanged.
			foreach (XmlAttribute a in document.SelectNodes<XmlAttribute>(IDMLElementName.Preferences.Xmlns(IDMLNamespace.idPkg), IDMLElementName.TextDefault, IDMLAttributeName.AppliedLanguage))
			{
				a.Value = container.ExportLanguageCode;
			}
		}
	}
}
