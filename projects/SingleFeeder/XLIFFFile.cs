using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;

namespace SingleFeeder
{
	/// <summary>
	/// One &lt;file&gt; element of an XLIFF document with the translation units of its body.
	/// </summary>
	internal class XLIFFFile
	{
		XmlElement fileElement;
		List<XLIFFTransUnit> transUnits;

		public XLIFFContainer Container { get; private set; }

		/// <summary>
		/// The position of the file in the document, counted from 1.
		/// </summary>
		public int Id { get; private set; }

		public XLIFFFile(XLIFFContainer container, XmlElement fileElement, int id)
		{
			Container = container;
			this.fileElement = fileElement;
			Id = id;

			// Units inside groups belong to the file as well.
			transUnits = fileElement.SelectNodes<XmlElement>("body//trans-unit")
				.Select(transUnitElement => new XLIFFTransUnit(this, transUnitElement)).ToList();
		}

		internal void AppendXaml(StringBuilder xamlBuilder)
		{
			foreach (var transUnit in transUnits)
			{
				transUnit.AppendXaml(xamlBuilder, new SFParagraphTag { XLIFFFileId = Id });
			}
		}

		internal void Export(Dictionary<SFParagraphTag, List<KeyValuePair<int, List<SFSpan>>>> fileExportSpanData)
		{
			fileElement.SetAttribute("target-language", Container.ExportLanguageCode);

			foreach (var transUnit in transUnits)
			{
				transUnit.Export(fileExportSpanData.Where(pair => pair.Key.XLIFFUnitId == transUnit.Id).ToDictionary());
			}
		}
	}
}
