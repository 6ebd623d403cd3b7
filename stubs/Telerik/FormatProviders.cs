// Stands in for Telerik's format providers: none converts here, each says so.
using System;
using System.IO;
using Telerik.Windows.Documents.Model;

namespace Telerik.Windows.Documents.FormatProviders
{
    public interface IDocumentFormatProvider
    {
        RadDocument Import(Stream input);
    }
}

namespace Telerik.Windows.Documents.FormatProviders.Html
{
    public class HtmlFormatProvider : IDocumentFormatProvider
    {
        /// <summary>
        /// Always throws NotSupportedException in this stub, whereas Telerik's HtmlFormatProvider
        /// reads the HTML into a RadDocument; the Txt, Rtf and Docx providers below throw in the
        /// same way.
        /// </summary>
        public RadDocument Import(Stream input) => throw new NotSupportedException("The Telerik stand-in does not read HTML.");
    }
}

namespace Telerik.Windows.Documents.FormatProviders.Txt
{
    public class TxtFormatProvider : IDocumentFormatProvider
    {
        public RadDocument Import(Stream input) => throw new NotSupportedException("The Telerik stand-in does not read text files.");
    }
}

namespace Telerik.Windows.Documents.FormatProviders.Rtf
{
    public class RtfFormatProvider : IDocumentFormatProvider
    {
        public RadDocument Import(Stream input) => throw new NotSupportedException("The Telerik stand-in does not read RTF.");
    }
}

namespace Telerik.Windows.Documents.FormatProviders.OpenXml.Docx
{
    public class DocxFormatProvider : IDocumentFormatProvider
    {
        public RadDocument Import(Stream input) => throw new NotSupportedException("The Telerik stand-in does not read DOCX.");
    }
}

namespace Telerik.Windows.Documents.FormatProviders.Xaml
{
    public enum ImageExportMode { None, ImageExportingEvent }

    public class ImageExportingEventArgs : EventArgs
    {
        public ImageInline Image { get; set; }
        public string XamlContent { get; set; }
    }

    public class XamlExportSettings
    {
        public ImageExportMode ImageExportMode { get; set; }
        public event EventHandler<ImageExportingEventArgs> ImageExporting;
    }

    /// <summary>
    /// Every Import and Export throws here, unlike Telerik's XamlFormatProvider, which converts
    /// between RadDocument and XAML.
    /// </summary>
    public class XamlFormatProvider : IDocumentFormatProvider
    {
        private const string Message = "The Telerik stand-in does not read or write XAML documents.";

        public XamlExportSettings ExportSettings { get; set; }

        public RadDocument Import(string input) => throw new NotSupportedException(Message);
        public RadDocument Import(Stream input) => throw new NotSupportedException(Message);
        public string Export(RadDocument document) => throw new NotSupportedException(Message);
        public void Export(RadDocument document, Stream output) => throw new NotSupportedException(Message);
    }
}

namespace Telerik.Windows.Documents.FormatProviders.Pdf
{
    public enum PdfContentsCompressionMode { None, Deflate }

    public class PdfExportSettings { public PdfContentsCompressionMode ContentsCompressionMode { get; set; } }

    public class PdfFormatProvider
    {
        public PdfExportSettings ExportSettings { get; set; }

        public void Export(RadDocument document, Stream output) => throw new NotSupportedException("The Telerik stand-in does not write PDF.");
    }
}
