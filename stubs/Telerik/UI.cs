// Stands in for Telerik's editor UI layers, presenters and decorations (Telerik.Windows.Documents.UI…): plain bodies; nothing renders.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;
using Telerik.Windows.Documents.Layout;
using Telerik.Windows.Documents.Model;
using Telerik.Windows.Documents.UI.Layers;

namespace Telerik.Windows.Documents.UI
{
    public enum DocumentEditorType { MainDocument, Header, Footer }

    public class ActiveDocumentEditorChangedEventArgs : EventArgs
    {
        public DocumentEditorType DocumentEditorType { get; set; }
    }

    public class EditingContext : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
    }

    public class PrintSettings { }

    public interface IDocumentEditorPresenter
    {
        RadRichTextBox Owner { get; }
        Point GetViewPointFromDocumentPosition(DocumentPosition position);
        Point GetDocumentPointFromViewPoint(Point viewPoint);
        DocumentPosition GetDocumentPositionFromViewPoint(Point viewPoint);
    }

    public interface IUILayerContainer
    {
        UILayerCollection UILayers { get; }
    }
}

namespace Telerik.Windows.Documents.UI.Layers
{
    public interface IUILayer
    {
        string Name { get; }
    }

    /// <summary>Layers by name, in order.</summary>
    public class UILayerCollection : List<IUILayer>
    {
        public void AddAfter(string name, IUILayer layer) => Insert(FindIndex(l => l.Name == name) + 1, layer);
        public bool Remove(string name) => RemoveAll(l => l.Name == name) > 0;
    }

    public static class DefaultUILayers
    {
        public const string HighlightDecoration = "HighlightDecoration";
        public const string HeaderFooterLayer = "HeaderFooterLayer";
        public const string HeaderFooterOverlayLayer = "HeaderFooterOverlayLayer";
        public const string TableColumnBordersResizeLayer = "TableColumnBordersResizeLayer";
        public const string TableRowBordersResizeLayer = "TableRowBordersResizeLayer";
    }

    public class UILayerUpdateContext
    {
        public IDocumentEditorPresenter Presenter { get; set; }

        /// <summary>Nothing lays out: no box is visible.</summary>
        public IEnumerable<T> GetVisibleLayoutBoxes<T>() where T : LayoutBox => Enumerable.Empty<T>();
        /// <summary>
        /// This overload never calls its filter and always yields an empty sequence, as the other
        /// overload does; in Telerik the update context yields the layout boxes currently visible
        /// in the viewport that pass the filter.
        /// </summary>
        public IEnumerable<T> GetVisibleLayoutBoxes<T>(Func<T, bool> filter) where T : LayoutBox => Enumerable.Empty<T>();
    }

    public class UILayersBuilder
    {
        protected virtual void BuildUILayersOverride(IUILayerContainer uiLayerContainer) { }
    }

    public abstract class DecorationUILayerBase : IUILayer
    {
        public Canvas Container { get; } = new Canvas();
        public virtual string Name => GetType().Name;

        public virtual void UpdateUIViewPortOverride(UILayerUpdateContext context) { }
        public void AddDecorationElement(UIElement element) => Container.Children.Add(element);
    }
}

namespace Telerik.Windows.Documents.UI.TextDecorations.DecorationProviders
{
    public interface IUnderlineUIDecorationProvider { }

    public static class UnderlineTypes
    {
        private class Named : IUnderlineUIDecorationProvider
        {
            public Named(string name) { Name = name; }
            public string Name { get; }
        }

        public static readonly IUnderlineUIDecorationProvider None = new Named("None"), Line = new Named("Line"),
            DoubleLine = new Named("DoubleLine"), ThickLine = new Named("ThickLine"), DottedLine = new Named("DottedLine"),
            DashedLine = new Named("DashedLine"), DotDashedLine = new Named("DotDashedLine"),
            DotDotDashedLine = new Named("DotDotDashedLine"), Wave = new Named("Wave");

        internal static IUnderlineUIDecorationProvider[] All => new[] { None, Line, DoubleLine, ThickLine, DottedLine, DashedLine, DotDashedLine, DotDotDashedLine, Wave };
        internal static string NameOf(object value) => (value as Named)?.Name;
    }

    /// <summary>Underline kinds to and from their names.</summary>
    public class DecorationUIConverter
    {
        public object ConvertFromString(string value) => UnderlineTypes.All.FirstOrDefault(u => UnderlineTypes.NameOf(u) == value);
        public string ConvertToString(object value) => UnderlineTypes.NameOf(value);
        public string ConvertToInvariantString(object value) => UnderlineTypes.NameOf(value);
    }
}
