/*
 * Represents a break element within a paragraph and carries its character style ranges in both
 * directions. On import, RegisterCharacterStyleRange sorts ranges into groups of matching style,
 * AppendXaml emits them in registration order with their group number, and JoinCharacterStyleIds
 * turns the groups into a string. On export, ranges are first queued with
 * AssignExportCharacterStyle. ReplaceContent then parses that string back, strips the queued
 * ranges down to one anchor range, cuts the incoming spans into runs by identifier, and rebuilds
 * the ranges in order after the anchor. The exportTodo and exportDone lists are state shared
 * across these export steps and record which ranges are still unplaced.
 */
namespace SingleFeeder
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Xml;

	internal class IDMLBr : IDMLElement
	{
		/// <summary>
		/// Separates groups in the joined id string, while the inner separator separates ids within
		/// one group, so groups [1,2] and [5] join to "1;2:5".
		/// </summary>
		private const string groupOuterSeperator = ":";
		private const string groupInnerSeperator = ";";

		private IDMLParagraphStyleRange paragraph;
		private IDMLCharacterStyleRange firstExportCharacterStyle;

		/// <summary>
		/// Maps a group number to the ranges judged stylistically equal;
		/// RegisterCharacterStyleRange hands out these numbers from 0 upward.
		/// </summary>
		private Dictionary<int, List<IDMLCharacterStyleRange>> importCharacterStyleGrouped = new Dictionary<int, List<IDMLCharacterStyleRange>>();
		/// <summary>
		/// Every registered range in registration order, paired with its group number, so output
		/// keeps document order even though the groups do not.
		/// </summary>
		private List<KeyValuePair<IDMLCharacterStyleRange, int>> importCharacterStyleOrdered = new List<KeyValuePair<IDMLCharacterStyleRange, int>>();
		/// <summary>
		/// Ranges already placed during ReplaceContent; a range that is found here again is reused
		/// through a copy rather than moved.
		/// </summary>
		private List<IDMLCharacterStyleRange> exportDone = new List<IDMLCharacterStyleRange>();
		/// <summary>
		/// Ranges assigned for export that have not yet been placed.
		/// </summary>
		private List<IDMLCharacterStyleRange> exportTodo = new List<IDMLCharacterStyleRange>();
		
		public IDMLBr(XmlElement element, IDMLContainer container, IDMLParagraphStyleRange paragraph, int parentCharacterRangeId) : base(element, container)
		{
			this.paragraph = paragraph;
			this.ParentCharacterRangeId = parentCharacterRangeId;

			// Only an existing element on the export side reads its id; otherwise ID stays 0.
			if (container.IsExport && IsEmpty == false)
				ID = this.DetectSFId();
		}

		public int ParentCharacterRangeId
		{
			get;
			private set;
		}

		public int ID
		{
			get;
			private set;
		}

		public bool IsEmpty
		{
			get
			{
				return element == null;
			}
		}

		public bool IsSingle
		{
			get
			{
				return this.importCharacterStyleGrouped.Count == 0;
			}
		}

		/// <summary>
		/// True when the group ids carry information: there is more than one group, or a single
		/// group holds a range whose ID is not 1, the value ParseJoinedCharacterStyleIds assumes
		/// for an empty string.
		/// </summary>
		public bool MustApplyCharacterStyleIds
		{
			get
			{
				if (this.importCharacterStyleGrouped.Count > 1)
					return true;

				else if (this.importCharacterStyleGrouped.Count == 1 && this.importCharacterStyleGrouped.First().Value.Count(range => range.ID != 1) > 0)
					return true;

				else
					return false;
			}
		}

		public void ApplyId(int id)
		{
			if (IsEmpty == false)
			{
				ID = ApplySFId(id);

				// The parent attribute is written only for a positive parent range id.
				if (ParentCharacterRangeId > 0)
					element.SetAttributeXml(IDMLAttributeName.SFParentId, ParentCharacterRangeId);
			}
		}

		/// <summary>
		/// Puts the range in the first group whose first member has a matching style, or else in a
		/// new group one past the last key; a range that is already registered is ignored. For
		/// example, with groups {0:[A],1:[B]}, a range matching B lands in 1, one matching neither
		/// lands in 2, and with no groups it lands in 0.
		/// </summary>
		public void RegisterCharacterStyleRange(IDMLCharacterStyleRange characterStyle)
		{
			var styleGroupID = 0;
			foreach (var styleGroup in importCharacterStyleGrouped)
			{
				if (styleGroup.Value.Contains(characterStyle))
					return;

				styleGroupID = styleGroup.Key;
				var firstStyle = styleGroup.Value.First();
				if (characterStyle.CompareStyle(firstStyle))
					break;
				else
					styleGroupID++;
			}

			importCharacterStyleGrouped.AddSingle(styleGroupID, characterStyle);

			this.importCharacterStyleOrdered.Add(new KeyValuePair<IDMLCharacterStyleRange, int>(characterStyle, styleGroupID));
		}

		internal void AppendXaml(IDMLXamlConverter converter)
		{
			// The converter is told about the break before any of its ranges are appended.
			converter.NextBreak(this);
			foreach (var importCharacterStyle in importCharacterStyleOrdered)
			{
				importCharacterStyle.Key.AppendXaml(converter, importCharacterStyle.Value);
			}
		}

		internal bool ElementEquals(XmlElement otherElement)
		{
			// A null element never matches, even against a null argument.
			return (this.element != null && this.element == otherElement);
		}

		internal string JoinCharacterStyleIds()
		{
			return string.Join(groupOuterSeperator, importCharacterStyleGrouped
				.Select(group => string.Join(groupInnerSeperator, group.Value
					.Select(range => range.ID)
					.ToArray()))
				.ToArray());
		}

		/// <summary>
		/// Reverses JoinCharacterStyleIds, so "1;2:5" becomes [[1,2],[5]]. A null or empty string
		/// yields a single group built from 1. Any token that is not an integer, including the
		/// empty token in "1;:5", logs the text and throws IDMLException.
		/// </summary>
		private List<List<int>> ParseJoinedCharacterStyleIds(string join)
		{
			var characterStyleIndexes = new List<List<int>>();
			if (string.IsNullOrEmpty(join) == false)
			{
				foreach (string characterStyleGroupString in join.Split(groupOuterSeperator[0]))
				{
					var list = new List<int>();
					characterStyleIndexes.Add(list);
					foreach (string characterStyleString in characterStyleGroupString.Split(groupInnerSeperator[0]))
					{
						int style;
						if (int.TryParse(characterStyleString, out style))
							list.Add(style);
						else
						{
							Console.WriteLine("Could not parse to a number: \"{0}\"", characterStyleString);
							CouldNotParseCharacterStyleIds(join);
						}
					}
				}
				if (characterStyleIndexes.Count == 0 || characterStyleIndexes.Count(ids => ids.Count == 0) > 0)
				{
					Console.WriteLine("Parts of the String are empty");
					CouldNotParseCharacterStyleIds(join);
				}
			}
			else
				characterStyleIndexes.Add(1.GetList());

			return characterStyleIndexes;
		}

		/// <summary>
		/// Logs the break, paragraph and story ids along with the string, then throws
		/// IDMLException, so parsing stops at the first failure.
		/// </summary>
		private void CouldNotParseCharacterStyleIds(string join)
		{
			ConsoleLogIds();

			Console.WriteLine("Could not parse CharacterStyleIds (See previous Message for Details): \"{0}\". Break: {1}, Paragraph {2}, Story {3}",
				 join, this.ID, this.paragraph.ID, this.paragraph.Story.ID);
			throw new IDMLException();
		}

		private void ConsoleLogIds()
		{

			Console.WriteLine("Break: {0}, Paragraph {1}, Story {2}:",
				this.ID, this.paragraph.ID, this.paragraph.Story.ID);
		}

		internal void ReplaceContent(SFParagraphTag paraTag, List<KeyValuePair<int, List<SFSpan>>> spans)
		{
			try
			{
				// Parsing runs before anything is removed, so a malformed string throws while the
				// XML is still untouched.
				var characterStyleIndexes = this.ParseJoinedCharacterStyleIds(paraTag.IDMLCharacterIndexes);

				// Must run before grouping, because grouping reads the
				// firstExportCharacterStyle.ID that is set here.
				this.RemoveElementsForExport();

				var identifiersAndSpans = this.CreateIdentifiersAndGroupSpans(spans, characterStyleIndexes);

				var start = true;
				// Each placed range is inserted after the previous one, starting from the anchor.
				var lastCharacterStyle = firstExportCharacterStyle;
				foreach (var styleSpanPair in identifiersAndSpans)
				{
					var identifier = styleSpanPair.Key;
					var currentSpans = styleSpanPair.Value;
					var currentCharacterStyle = GetCharacterStyleByIdentifier(identifier);
					// An unmatched identifier marks the export as failed and its spans are
					// dropped; lastCharacterStyle stays put, so the next range follows the
					// previously placed one.
					if (currentCharacterStyle == null)
					{
						container.MarkExportError();
						continue;
					}

					// The first matched range takes the anchor's position: if it is a different
					// range, it goes right after the anchor and the anchor counts as done.
					if (start)
					{
						if (currentCharacterStyle != firstExportCharacterStyle)
						{
							firstExportCharacterStyle.InsertAfterSelf(currentCharacterStyle);
							this.exportDone.Add(firstExportCharacterStyle);
						}
						start = false;
					}
					else
					{
						// A range not yet placed is moved after the previous one; a range already
						// placed is used again through an inserted copy, and that copy becomes the
						// current range.
						if (this.exportDone.Contains(currentCharacterStyle) == false)
							lastCharacterStyle.InsertAfterSelf(currentCharacterStyle);
						else
							currentCharacterStyle = lastCharacterStyle.InsertACopyAfterSelf(currentCharacterStyle);
					}

					// Mrak both element as done
					exportTodo.Remove(currentCharacterStyle);
					exportDone.Add(currentCharacterStyle);

					// Image and text frame identifiers carry ID -1, so those ranges are positioned
					// but get no new content or baseline.
					if (identifier.ID > 0)
					{
						if (identifier.BaselineAlignment != IDMLBaselineAlignment.None)
							currentCharacterStyle.SetTempBaselineAlignment(identifier.BaselineAlignment);

						currentCharacterStyle.AddNewContent(currentSpans, this);
					}

					lastCharacterStyle = currentCharacterStyle;
				}

				// Temporary baseline alignments are converted only after every range has been
				// placed.
				this.ConvertBaselineAlignment();
			} 
			catch
			{
				throw;
			}
		}

		private IDMLCharacterStyleRange GetCharacterStyleByIdentifier(SimpleCharacterStyleRangeIdentifier identifier)
		{
			var style = GetCharacterStyleByIdentifier(identifier, exportTodo);
			if (style == null)
			{
				style = GetCharacterStyleByIdentifier(identifier, exportDone);
				if (style == null)
				{
					var fuzzy = true;
					style = GetCharacterStyleByIdentifier(identifier, exportTodo, fuzzy);
					if (style == null)
					{
						fuzzy = true;
						style = GetCharacterStyleByIdentifier(identifier, exportDone, fuzzy);
						if (style == null)
						{
							ConsoleLogIds();
							Console.WriteLine("Could not find character style with identifier: {0}", identifier);
						}
					}
				}
			}

			return style;
		}

		private IDMLCharacterStyleRange GetCharacterStyleByIdentifier(SimpleCharacterStyleRangeIdentifier identifier, List<IDMLCharacterStyleRange> fromList, bool fuzzy = false)
		{
			return fromList
				.FirstOrDefault(style => (fuzzy == false && style.Identifier.Equals(identifier)) || (fuzzy && style.Identifier.IsFuzzyMatch(identifier)));
		}

		/// <summary>
		/// The anchor is the first queued range that either has content or holds a break with an
		/// id. Every range with content has its content elements removed. Every range other than
		/// the anchor is removed from the paragraph unless it holds a break with an id.
		/// </summary>
		private void RemoveElementsForExport()
		{
			this.firstExportCharacterStyle = null;
			foreach (var characterStyle in this.exportTodo)
			{
				if (characterStyle.HasContent)
				{
					characterStyle.RemoveContentElements();

					if (this.firstExportCharacterStyle == null)
					{
						this.firstExportCharacterStyle = characterStyle;
						continue;
					}
				}

				if (characterStyle.HasBreakWithId == false)
					characterStyle.RemoveFromParagraph();
				else if (this.firstExportCharacterStyle == null)
					this.firstExportCharacterStyle = characterStyle;
			}
		}

		private void ConvertBaselineAlignment()
		{
			exportDone.Where(style => style.HasTempBaselineAlignment)
				.ToList()
				.ForEach(style => style.ConvertTempBaselineAlignment());
		}

		/// <summary>
		/// Walks all spans in order and cuts them into runs keyed by identifier. A new range id is
		/// drawn only when the style index or the baseline alignment changes. It is the next unused
		/// id of that group, or the group's first id once the group is used up, or the anchor's id
		/// for an index outside the groups. For example, groups [[3,4],[7]] and span indexes
		/// 0,0,1,0 give ids 3,3,7,4.
		/// </summary>
		private Dictionary<SimpleCharacterStyleRangeIdentifier, List<SFSpan>> CreateIdentifiersAndGroupSpans(List<KeyValuePair<int, List<SFSpan>>> spans, List<List<int>> characterStyleIndexes)
		{
			var identifiersAndSpans = new Dictionary<SimpleCharacterStyleRangeIdentifier, List<SFSpan>>();
			SimpleCharacterStyleRangeIdentifier lastIdentifier = null;
			var lastStyleIdentifier = -1;
			var lastBisBaseLine = IDMLBaselineAlignment.None;
			var usedStyleId = -1;

			var first = firstExportCharacterStyle.ID;
			// First ids are captured before the queues below are consumed, so they stay available
			// as fallbacks.
			var firstStyles = characterStyleIndexes
				.Select(list => list.First())
				.ToList();

			var characterStyles = spans
				.SelectMany(pair => pair.Value)
				.ToList();

			foreach (var span in characterStyles)
			{
				var classString = span.StyleName;

				var styleIndex = IDMLXamlConverter.GetStyleIndex(classString);
				var baselineAlignment = IDMLXamlConverter.GetBaselineAlignment(span);

				if (lastStyleIdentifier != styleIndex || lastBisBaseLine != baselineAlignment)
				{
					if (styleIndex >= 0 && styleIndex < characterStyleIndexes.Count)
					{
						var ids = characterStyleIndexes[styleIndex];
						if (ids.Count > 0)
						{
							usedStyleId = ids.First();
							ids.RemoveAt(0);
						}
						else
							usedStyleId = firstStyles[styleIndex];
					}
					else
						usedStyleId = first;

					lastStyleIdentifier = styleIndex;
					lastBisBaseLine = baselineAlignment;
				}

				var identifier = new SimpleCharacterStyleRangeIdentifier
				{
					ID = usedStyleId,
					BreakId = this.ID,
					ImageId = IDMLXamlConverter.GetImageId(classString),
					TextFrameId = IDMLXamlConverter.GetTextFrameId(classString),
					BaselineAlignment = baselineAlignment
				};

				// Image and text frame runs are keyed by their own ids rather than by a style
				// range or this break.
				if (identifier.TextFrameId != null || identifier.ImageId != null)
				{
					identifier.ID = -1;
					identifier.BreakId = 0;
				}

				// Consecutive spans with an equal identifier share one list. A repeat of an
				// earlier, non-adjacent identifier gets Part set from the count of fuzzily
				// matching keys, so it becomes a separate entry.
				if (identifier.Equals(lastIdentifier) == false)
				{
					if (identifiersAndSpans.ContainsKey(identifier))
						identifier.Part = identifiersAndSpans.Keys.Count(ident => identifier.IsFuzzyMatch(ident));

					identifiersAndSpans.Add(identifier, new List<SFSpan>());
					lastIdentifier = identifier;
				}
				// Spans join the run that was added most recently.
				identifiersAndSpans.Last().Value.Add(span);
			}
			return identifiersAndSpans;
		}

		internal void AssignExportCharacterStyle(IDMLCharacterStyleRange characterStyle)
		{
			this.exportTodo.Add(characterStyle);
		}

		/// <summary>
		/// Returns true, and strips the ids from the identifiers, only when groups exist and every
		/// registered range holds an image or frame and has no content.
		/// </summary>
		internal bool ProcessOnImagesOnly()
		{
			if (!this.IsSingle)
			{
				var ranges = this.importCharacterStyleOrdered
					.Select(pair => pair.Key)
					.Where(characterStyle => characterStyle.HasImageOrFrame == true && characterStyle.HasContent == false)
					.ToList();

				if (ranges.Count == this.importCharacterStyleOrdered.Count)
				{
					foreach (var range in ranges)
					{
						range.Identifier.RemoveIds();
					}
					return true;
				}
			}
			return false;
		}
	}
}
