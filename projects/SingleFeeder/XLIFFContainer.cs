using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;

namespace SingleFeeder
{
	/// <summary>
	/// Holds one XLIFF document in memory with its files and translation units. The document is
	/// read and written without namespace processing, so the units are found and their targets
	/// made under their plain names, and the declarations of the file are written back as read.
	/// </summary>
	public class XLIFFContainer
	{
		XmlDocument document;
		List<XLIFFFile> files;

		IDatabaseCommands dbCommands = SF_Resolver.Resolve<IDatabaseCommands>();

		public bool IsImport { get; private set; }
		public bool IsExport { get { return !IsImport; } }
		/// <summary>
		/// True when the document in memory is not the stored one ready for export: after an
		/// import, an export or Close. LoadXml reloads it.
		/// </summary>
		public bool IsDirty { get; private set; }
		public string Filename { get; private set; }
		public string OriginalLanguageShort { get; private set; }
		/// <summary>
		/// The locale written as target-language; the short language code when the LCID has no
		/// locale.
		/// </summary>
		public string ExportLanguageCode { get; private set; }
		public int XLIFFDocumentId { get; private set; }

		/// <summary>
		/// Import: reads the file; its source texts become SFText elements.
		/// </summary>
		public XLIFFContainer(string filename)
		{
			IsImport = true;
			Filename = filename;
			using (var stream = File.OpenRead(filename))
				LoadXml(stream);
			IsDirty = true;
		}

		/// <summary>
		/// Export: the stored document of the XLIFF record, with the targets made from the sources.
		/// </summary>
		public XLIFFContainer(int xliffDocumentId, int documentId)
		{
			XLIFFDocumentId = xliffDocumentId;
			string filename, originalLanguageShort;
			int parentDocumentId;
			dbCommands.GetXLIFFDocument(xliffDocumentId, out filename, out originalLanguageShort, out parentDocumentId);
			Filename = filename;
			OriginalLanguageShort = originalLanguageShort;

			LoadXml();
		}

		/// <summary>
		/// Reloads the stored document for export.
		/// </summary>
		public void LoadXml()
		{
			IsImport = false;
			using (var stream = new MemoryStream())
			{
				dbCommands.GetXLIFFDocumentContent(XLIFFDocumentId, stream);
				stream.Position = 0;
				LoadXml(stream);
			}
			IsDirty = false;
		}

		void LoadXml(Stream stream)
		{
			document = new XmlDocument { PreserveWhitespace = true };
			using (var reader = new XmlTextReader(stream) { Namespaces = false })
				document.Load(reader);
			files = document.SelectNodes<XmlElement>("xliff", "file")
				.Select((fileElement, index) => new XLIFFFile(this, fileElement, index + 1)).ToList();
		}

		public string GetInnerXaml()
		{
			var xamlBuilder = new StringBuilder();
			foreach (var file in files)
			{
				file.AppendXaml(xamlBuilder);
			}
			return xamlBuilder.ToString();
		}

		/// <summary>
		/// Stores the record, the file as read and the document with its SFText elements, which
		/// the export reads back. False when a step fails.
		/// </summary>
		public bool CreateInDB(int parentDocumentId, string currentLangShort)
		{
			try
			{
				XLIFFDocumentId = dbCommands.AddXLIFFDocument(parentDocumentId, Filename, currentLangShort);
				if (XLIFFDocumentId <= 0)
					return false;
				OriginalLanguageShort = currentLangShort;

				using (var original = File.OpenRead(Filename))
				using (var content = new MemoryStream())
				{
					Save(content);
					content.Position = 0;
					return dbCommands.UpdateXLIFFDocumentOriginalContent(XLIFFDocumentId, original)
						&& dbCommands.UpdateXLIFFDocumentContent(XLIFFDocumentId, content);
				}
			}
			catch (Exception ex)
			{
				SimpleHelper.LogExceptionAndMethod(ex);
				return false;
			}
		}

		/// <summary>
		/// The LCID's locale becomes the target language; without one the code stays the short
		/// code, which the caller asks the user about.
		/// </summary>
		public void SetExportLanguage(string exportLanguageShort, int exportLCID)
		{
			ExportLanguageCode = exportLanguageShort;
			if (exportLCID > 0)
			{
				try
				{
					ExportLanguageCode = CultureInfo.GetCultureInfo(exportLCID).Name;
				}
				catch (CultureNotFoundException)
				{
					Console.WriteLine("XLIFFContainer.SetExportLanguage(): no locale for LCID {0} of language '{1}'", exportLCID, exportLanguageShort);
				}
			}
		}

		/// <summary>
		/// Writes the spans of each file into its targets; the document is dirty afterwards.
		/// </summary>
		public void Export(Dictionary<SFParagraphTag, List<KeyValuePair<int, List<SFSpan>>>> allExportSpanData)
		{
			IsDirty = true;
			foreach (var file in files)
			{
				file.Export(allExportSpanData.Where(pair => pair.Key.XLIFFFileId == file.Id).ToDictionary());
			}
		}

		public void SaveAs(string filename)
		{
			using (var stream = File.Create(filename))
				Save(stream);
		}

		void Save(Stream stream)
		{
			var writer = new XmlTextWriter(stream, new UTF8Encoding(false)) { Namespaces = false };
			document.Save(writer);
			writer.Flush();
		}

		public void Close()
		{
			document = null;
			files = null;
			IsDirty = true;
		}
	}
}
