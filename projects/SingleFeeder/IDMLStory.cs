/*
 * Wraps one story part of the IDML package. On construction it reads the story's Self attribute as
 * its ID, then collects every paragraph style range in document order: those directly under the
 * Story element, and those nested in table cells inside their character ranges. Each range element
 * goes into a flat list, which the language replacement walks. Ranges that are valid and have a
 * positive ID also go into a dictionary keyed by that ID, which drives XAML output and export
 * content replacement.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace SingleFeeder
{
  internal class IDMLStory : IDMLPart
  {
    #region Public properties
    private string id; public string ID { get { return id; } private set { id = value; } }
    #endregion

    #region Private variables
    /// <summary>
    /// Holds only ranges that report IsValid with an ID above zero. Dictionary.Add throws on a
    /// repeated ID, so IDs must be unique within the story.
    /// </summary>
    private Dictionary<int, IDMLParagraphStyleRange> paragraphStyleRanges = new Dictionary<int, IDMLParagraphStyleRange>(); // <internalid, range>
    /// <summary>
    /// Every range element found, kept even when the wrapped range is invalid or unnumbered.
    /// </summary>
    private List<XmlElement> allParagraphStyleRangeElements = new List<XmlElement>();
    #endregion

    #region Constructor
    public IDMLStory(IDMLContainer container, string filename) 
      : base(container, filename) 
    {
      // Runs before range collection so the ID is already set when the error message below is
      // written.
      DetectID();

      // Any failure is logged with the story ID and rethrown unchanged, so the constructor fails
      // and no partial story is returned.
      try
      {
        GetParagraphStyleRanges();
      }
      catch (Exception exc)
      {
        System.Console.WriteLine("IDML Story {0} Exception:\r\n{1}\r\n\r\n", ID, exc);
        throw;
      }
    }

    private void DetectID()
    {
      ID = document.GetAttributeValue(IDMLExtensions.Xmlns(IDMLElementName.Story, IDMLNamespace.idPkg),
                                       IDMLElementName.Story,
                                       IDMLAttributeName.Self);
    }
    #endregion

    #region Paragraph management
    // Create internal ID structure [paragraphrange: id]="id1", Nested: [character range: id]="id2"
    private void GetParagraphStyleRanges()
    {
      // The counter is passed through each conversion in document order. For example, a top-level
      // range gets 1, two ranges in its table cells get 2 and 3, and the next top-level range gets
      // 4.
      int paranum = 1;
      foreach (XmlElement paragraphStyleElement in document.SelectNodes<XmlElement>(IDMLExtensions.Xmlns(IDMLElementName.Story, IDMLNamespace.idPkg),
                                                                                    IDMLElementName.Story,
                                                                                    IDMLElementName.ParagraphStyleRange))
      {
        allParagraphStyleRangeElements.Add(paragraphStyleElement);
        paranum = ConvertAndAddParagraphStyleRange(paranum, paragraphStyleElement);

        // Reaches only ranges in cells of tables directly inside this range's character ranges;
        // ranges nested deeper in those cells are not visited.
        foreach (XmlElement nestedParagraphStyleElement in paragraphStyleElement.SelectNodes<XmlElement>(IDMLElementName.CharacterStyleRange,
                                                                                                          IDMLElementName.Table,
                                                                                                          IDMLElementName.Cell,
                                                                                                          IDMLElementName.ParagraphStyleRange))
        {
          allParagraphStyleRangeElements.Add(nestedParagraphStyleElement);
          paranum = ConvertAndAddParagraphStyleRange(paranum, nestedParagraphStyleElement);
        }
      }
    }

    public void ReplaceAppliedLanguages()
    {
      // Acts only during export with a language code set; otherwise the story is left untouched.
      if(container.IsExport && container.ExportLanguageCode != null)
        foreach (XmlElement paragraphStyleRangeElement in allParagraphStyleRangeElements)
        {
          foreach (XmlAttribute attribute in paragraphStyleRangeElement.SelectNodes<XmlAttribute>(IDMLAttributeName.AppliedLanguage))
          {
            attribute.Value = container.ExportLanguageCode;
          }

          // Covers character ranges that are direct children of the paragraph range.
          foreach (XmlAttribute attribute in paragraphStyleRangeElement.SelectNodes<XmlAttribute>(IDMLElementName.CharacterStyleRange, 
                                                                                                  IDMLAttributeName.AppliedLanguage))
          {
            attribute.Value = container.ExportLanguageCode;
          }
        }
    }

    private int ConvertAndAddParagraphStyleRange(int paranum, XmlElement paragraphStyleElement)
    {
      IDMLParagraphStyleRange paragraphStyleRange = new IDMLParagraphStyleRange(paragraphStyleElement, this, container);

      // IDs are assigned, and the counter advanced, only on import. On export the counter comes
      // back unchanged, and the range keeps whatever ID it read itself.
      if (container.IsImport)
        paragraphStyleRange.ApplyId(paranum++);

      if (paragraphStyleRange.IsValid && paragraphStyleRange.ID > 0)
        paragraphStyleRanges.Add(paragraphStyleRange.ID, paragraphStyleRange);
      return paranum;
    }
    #endregion

    #region XAML
    internal void AppendXaml(IDMLXamlConverter converter)
    {
      foreach (IDMLParagraphStyleRange pr in paragraphStyleRanges.Values)
      {
        pr.AppendXaml(converter);
      }
    }
    #endregion

    #region Export
    internal void ReplaceContent(Dictionary<SFParagraphTag, List<KeyValuePair<int, List<SFSpan>>>> spanDataForStory)
    {
      foreach (KeyValuePair<int, IDMLParagraphStyleRange> pair in paragraphStyleRanges)
      {
        // Spans for this paragraph
        int paragraphId = pair.Key;
        IDMLParagraphStyleRange paragraphStyleRange = pair.Value;
        // Matches tags by comparing the string form of the key. For example, key 3 matches an
        // IDMLParagraphId of "3", and a range with no matching tag receives an empty dictionary.
        Dictionary<SFParagraphTag, List<KeyValuePair<int, List<SFSpan>>>> spanData = spanDataForStory.Where(pair2 => pair2.Key.IDMLParagraphId == paragraphId.ToString()).ToDictionary();

        paragraphStyleRange.ReplaceContent(spanData);
      }
    }
    #endregion

  }
}
