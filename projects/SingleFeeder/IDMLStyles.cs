/*
 * Sets the AppliedLanguage attribute of every paragraph and character style in the styles part to
 * the container's export language code. It reaches styles directly under the root paragraph and
 * character style groups, and styles one group level below them. Styles in groups nested any
 * deeper are not visited.
 */
using System.Xml;

namespace SingleFeeder
{
  internal class IDMLStyles : IDMLPart
  {
    public IDMLStyles(IDMLContainer container, string filename)
      : base(container, filename)
    { }

    #region Public methods
    /// <summary>
    /// Unlike the story's language replacement, this method checks neither the export mode nor
    /// whether a code is set. It writes the container's value as it is, so the caller decides when
    /// to call it.
    /// </summary>
    public void ApplyLanguageCodeToAllStyles()
    {
      // Each path starts at the Styles element in the idPkg namespace. Only styles that already
      // carry an AppliedLanguage attribute are matched, and no attribute is added where it is
      // absent.
      foreach (XmlAttribute attribute in document.SelectNodes<XmlAttribute>(IDMLExtensions.Xmlns(IDMLElementName.Styles, IDMLNamespace.idPkg),
                                                                            IDMLElementName.RootParagraphStyleGroup,
                                                                            IDMLElementName.ParagraphStyle,
                                                                            IDMLAttributeName.AppliedLanguage))
      {
        attribute.Value = container.ExportLanguageCode;
      }

      foreach (XmlAttribute attribute in document.SelectNodes<XmlAttribute>(IDMLExtensions.Xmlns(IDMLElementName.Styles, IDMLNamespace.idPkg),
                                                                            IDMLElementName.RootCharacterStyleGroup,
                                                                            IDMLElementName.CharacterStyle,
                                                                            IDMLAttributeName.AppliedLanguage))
      {
        attribute.Value = container.ExportLanguageCode;
      }

      // This block and the next repeat the first two one level down, for styles placed inside a
      // single named group.
      foreach (XmlAttribute attribute in document.SelectNodes<XmlAttribute>(IDMLExtensions.Xmlns(IDMLElementName.Styles, IDMLNamespace.idPkg),
                                                                            IDMLElementName.RootParagraphStyleGroup,
                                                                            IDMLElementName.ParagraphStyleGroup,
                                                                            IDMLElementName.ParagraphStyle,
                                                                            IDMLAttributeName.AppliedLanguage))
      {
        attribute.Value = container.ExportLanguageCode;
      }

      foreach (XmlAttribute attribute in document.SelectNodes<XmlAttribute>(IDMLExtensions.Xmlns(IDMLElementName.Styles, IDMLNamespace.idPkg),
                                                                            IDMLElementName.RootCharacterStyleGroup,
                                                                            IDMLElementName.CharacterStyleGroup,
                                                                            IDMLElementName.CharacterStyle,
                                                                            IDMLAttributeName.AppliedLanguage))
      {
        attribute.Value = container.ExportLanguageCode;
      }
    }
    #endregion
  }
}
