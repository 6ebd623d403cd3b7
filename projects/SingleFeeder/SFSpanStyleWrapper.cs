using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Linq;
using System.Xml;

namespace SingleFeeder
{
    /// <summary>
    /// Object used to manage the simple and complex styles.
    /// Contains both the SFSpan (with the style and the text) and the style as dictionary separately, to facilitate changes
    /// </summary>
    public class SFSpanStyleWrapper
    {
        #region Static Fields
        /// <summary>
        /// Shared by all wrappers to compare only the space-affecting parts of two complex styles
        /// in StyleDifferencesDoNotAffectSpaces.
        /// </summary>
        private static StyleComparer styleComparer = new StyleComparer();
        /// <summary>
        /// Regular Expression to identify spaces and space-only strings.
        /// Contains named groups to distinguish in spaces at the beginning and end of the string from space-only strings
        /// </summary>
        private static Regex regExSpacesToReplace = new Regex(@"((?<Complete>\A\s+\z)|(?<Beginning>\A\s+)|(?<End>\s+\z))", RegexOptions.Compiled);
        #endregion

        #region enums used for regEx found spaces
        /// <summary>
        /// Group names for the Regular expression identifying spaces.
        /// </summary>
        private enum SpacesGroup
        {
            /// <summary>
            /// The member names must match the named groups in the regex, because lookups use
            /// ToString() of these values as group names.
            /// </summary>
            Beginning, Complete, End
        }
        #endregion

        #region Fields
        /// <summary>
        /// Cache for IsSpaceOnly; null means not yet computed.
        /// </summary>
        private bool? _isSpaceOnly;
        #endregion

        #region Properties
        /// <summary>
        /// The complex span, containing the text and the complex style
        /// </summary>
        public SFSpan ComplexSpan { get; private set; }
        /// <summary>
        /// The simple span, containing the text and the translated simple style.
        /// Usually, the translated simple style is different from the simple style contained in the complex span,
        /// because of the difference between the different writing systems.
        /// </summary>
        public SFSpan SimpleSpan { get; private set; }

        /// <summary>
        /// The style of the complex span.
        /// </summary>
        public Dictionary<StyleAttribute, object> ComplexStyle { get; private set; }
        /// <summary>
        /// The actual simple style that will be applied to the simple span.
        /// </summary>
        public Dictionary<StyleAttribute, object> SimpleStyle { get; private set; }
        /// <summary>
        /// If the SimpleStyle contains styles with a Bypass StyleAttribute, they are extracted and stored here.
        /// </summary>
        public Dictionary<StyleAttribute, object> BypassStyle { get; private set; }
        /// <summary>
        /// In simple spans, if there are any special styles which need to be kept, make one complex span per simple span and these styles
        /// are kept in a special dictionary handed over to the GroupFactory
        /// </summary>
        public Dictionary<StyleAttribute, object> StyleToKeep { get; private set; }

        /// <summary>
        /// This is the index of the complex span within the complex spans list.
        /// It is used for navigating between arrayList and Spans.
        /// </summary>
        public int Index { get; private set; }
        /// <summary>
        /// Contains the group the wrapper belongs to.
        /// </summary>
        public SFSpanStyleGroup Group { get; set; }

        /// <summary>
        /// Gets or sets the text of the span contained in this wrapper.
        /// </summary>
        public string Text { get; set; }
        /// <summary>
        /// The list of indexes in the text which can represent spaces which can be eliminated without changing the result.
        /// Formatting of the spaces can be ignored in the default Export styles.
        /// </summary>
        public List<int> IndexesToReplaceSpace { get; private set; }

        /// <summary>
        /// Do Spans with this style exist in the source list (all complex span-sets)?
        /// </summary>
        public bool TargetStyleMissing { get; set; }
        /// <summary>
        /// Mark the style if the translation for images to target is broken
        /// </summary>
        public bool BadImageTranslation { get; internal set; }
        /// <summary>
        /// Mark the style if the translation for fields to target is broken
        /// </summary>
        public bool BadFieldTranslation { get; internal set; }
        /// <summary>
        /// Mark the style if the translation for crossreferences to target is broken
        /// </summary>
        public bool BadXRefTranslation { get; internal set; }
        /// <summary>
        /// Mark the style if the translation for variables to target is broken
        /// </summary>
        public bool BadVariableTranslation { get; internal set; }

        /// <summary>
        /// Returns true if the bypass style is filled and contains at least on element
        /// </summary>
        public bool HasBypassStyle
        {
            get
            {
                return BypassStyle != null && BypassStyle.Count > 0;
            }
        }
        /// <summary>
        /// Returns true if the span has an XRef string.
        /// </summary>
        public bool IsXRef
        {
            get
            {
                return
                    SimpleSpan != null &&
                    SimpleSpan.HasXRefFormatText &&
                    ComplexStyle != null &&
                    ComplexStyle.ContainsKey(StyleAttribute.XrefHash);
            }
        }
        /// <summary>
        /// Returns true if the span is a variable tag.
        /// </summary>
        public bool IsVariable
        {
            get
            {
                return
                    this.Text == @"###var###" &&
                    ComplexStyle != null &&
                    ComplexStyle.ContainsKey(StyleAttribute.VariableHash);
            }
        }
        /// <summary>
        /// Returns true if the text shows that the simple span is an image.
        /// The simple span text can only be changed in IO2T, so it is already in target language. No translation required.
        /// However, it might need change in number format.
        /// </summary>
        public bool IsImage
        {
            get
            {
                return
                    this.Text == @"###img###" &&
                    ComplexStyle != null &&
                    ComplexStyle.ContainsKey(StyleAttribute.ImageHash);
            }
        }
        /// <summary>
        /// Returns true if the text shows that the simple span is a field.
        /// The simple span text is system generated, therefore no translation is required.
        /// It might eventually require number format change.
        /// </summary>
        public bool IsField
        {
            get
            {
                return
                    this.Text == @"###field###" &&
                    ComplexStyle != null &&
                    ComplexStyle.ContainsKey(StyleAttribute.FieldHash);
            }
        }
        /// <summary>
        /// Returns true if the styles contain any attributes which affect spaces
        /// </summary>
        public bool StylesVisibleInSpaces
        {
            get
            {
                // Throws if ComplexStyle is null, so this may only be used on wrappers built from
                // complex spans or after ApplyComplexStyle.
                return ComplexStyle.Keys.Intersect(TranslationSimplifier.StyleAttributesAffectingSpaces).Count() > 0;
            }
        }
        /// <summary>
        /// True if the StyleToKeep contains any styles
        /// </summary>
        public bool HasStylesToKeepInSimpleSpans
        {
            get
            {
                // Throws if StyleToKeep is null; the public constructor always creates it, while
                // GetDeepCopy copies a null as null.
                return StyleToKeep.Count > 0;
            }
        }
        /// <summary>
        /// Returns true if the complexSpan Text contains only white spaces.
        /// Can be used for spaces eventually containing other styles, such as spaces containing end-of-concept styles.
        /// </summary>
        public bool IsSpaceOnly
        {
            get
            {
                if (!_isSpaceOnly.HasValue)
                {
                    Match m = regExSpacesToReplace.Match(Text);
                    // Complete wins over Beginning and End because it is the first alternative, so
                    // a whitespace-only text such as "   " yields one Complete match and is
                    // space-only. An empty text never matches, since \s+ needs at least one
                    // character, so it is not space-only. The result is cached, so later changes
                    // to Text are not reflected.
                    _isSpaceOnly = m.Success && m.Groups[SpacesGroup.Complete.ToString()].Success;
                }
                return _isSpaceOnly.Value;
            }
        }
        public bool DoNotRestoreFrom { get; set; }
        #endregion

        #region Methods

        /// <summary>
        /// Checks if there are any simple styles which might affect spaces.
        /// If yes, spaces will remain as an individual Group in the source.
        /// If not, all but one space can be eliminated before the other simple styles with no effect on any styles appearing in an OutputOptions file.
        /// They could seem discardable to the IO2T import, which would result in problems, when the spaces around a tags are aligned horizontally
        /// with the tags in a table.
        /// 
        /// Only simple spaces are relevant.
        /// The restriction to simple spaces becomes clear when looking at trgx elements in an MIF which contain only spaces.
        /// These elements must always be kept, because there is no risk inherent in them.
        /// If they contain e.g. another complex style, then this complex style must be executed.
        /// On the other hand, by nature, in complex styles, we cannot know if the style is "visible in spaces" or not.
        /// There is no equivalent to the predefined styleattributes known in the simple styles.
        /// Therefore, complex spaces which contain styles must remain atomic.
        /// </summary>
        public bool DetectSimpleSpacesToBeReplaced(SFSpanStyleWrapper predecessor, SFSpanStyleWrapper successor)
        {
            // Returns true if at least one space index was recorded. IndexesToReplaceSpace is
            // reset on every call, so a second call discards earlier results.
            bool result = false;
            //Base always the styles on the simple styles to be able to multiple replace spaces around tags.
            IndexesToReplaceSpace = new List<int>();
            // The group at index 0, and a wrapper without a group, never mark spaces; the list
            // then stays empty and false is returned.
            if (Group != null && Group.IndexInList > 0)
            {
                //if it is the only space, then the group is always empty. In the case where there is just one group overall
                int formatStart = ComplexSpan.FormatStartIndex;
                // Recorded indexes are offsets into the formatted text, so a missing start index
                // would make every index wrong.
                if (formatStart < 0)
                {
                    throw new ArgumentException("The Span does not have a Format Start Index Value");
                }
                //this has to be based on the simple style, otherwise simple styles could jam spaces e.g. in copied xrefs. 
                //XRefs containing two spaces or a space at the beginning of the base text should also contain a space at the beginning of the crossreference formatting.
                foreach (Match m in regExSpacesToReplace.Matches(Text))
                {
                    //Do not mark spaces as replaceable if the style difference is not "visible" in spaces
                    if (m.Groups[SpacesGroup.Beginning.ToString()].Success && StyleDifferencesDoNotAffectSpaces(predecessor))
                    {
                    }
                    else
                    {
                        //complex formatting at the end is much less likely, but just for completion, I implement it anyway.
                        if (m.Groups[SpacesGroup.End.ToString()].Success && StyleDifferencesDoNotAffectSpaces(successor))
                        {
                            continue;
                        }
                        else
                        {
                            result = true;
                            // The match index is relative to Text, so the format start shifts it.
                            // For example, with FormatStartIndex 10 and two leading spaces,
                            // indexes 10 and 11 are added.
                            int index = m.Index + formatStart;
                            for (int j = 0; j < m.Length; j++)
                            {
                                IndexesToReplaceSpace.Add(index + j);
                            }
                        }
                    }
                }
            }
            return result;
        }

        private bool StyleDifferencesDoNotAffectSpaces(SFSpanStyleWrapper otherWrapper)
        {
            if (otherWrapper == null)
            {
                // A null neighbour, at the start or end of the list, counts as having no style
                // difference.
                return true;
            }
            else
            {
                Dictionary<StyleAttribute, object> thisStyles = GetStylesAffectingSpaces();

                Dictionary<StyleAttribute, object> otherStyles = otherWrapper.GetStylesAffectingSpaces();

                // Equality is judged only on attributes in StyleAttributesAffectingSpaces, so
                // differences in other attributes do not block keeping the spaces.
                return styleComparer.Equals(thisStyles, otherStyles);
            }
        }

        private Dictionary<StyleAttribute, object> GetStylesAffectingSpaces()
        {
            // Throws if ComplexStyle is null.
            Dictionary<StyleAttribute, object> thisStyles = ComplexStyle.Where(pair => TranslationSimplifier.StyleAttributesAffectingSpaces.Contains(pair.Key)).ToDictionary();
            return thisStyles;
        }
        #endregion
        /// <summary>
        /// Needed in Output of OutputOptions to apply a simple SFSpan
        /// </summary>
        private SFSpanStyleWrapper()
        {
        }
        /// <summary>
        /// constructor for one of the multitude of situations.
        /// </summary>
        /// <param name="span">Complex or simple span</param>
        /// <param name="style">complex or simple style</param>
        /// <param name="index">position of the styles in the respective list.</param>
        /// <param name="isComplex">true if this is a complex style extracted from a complex span, otherwise (false) it is a simple span/style</param>
        /// <param name="extractTargetBypassStyle">if true, extract eventually bypass-styles from the simple styles and put them in a separate place in the object</param>
        public SFSpanStyleWrapper(SFSpan span,
            Dictionary<StyleAttribute, object> style,
            int index,
            bool isComplex,
            bool extractTargetBypassStyle)
        {
            // Only one of the span pairs is set here: ComplexSpan and ComplexStyle, or SimpleSpan
            // and SimpleStyle. The other side stays null until an Apply method or GetList fills
            // it.
            if (isComplex)
            {
                ComplexSpan = span;
                ComplexStyle = style;
            }
            else
            {
                SimpleSpan = span;
                SimpleStyle = style;
            }
            if (extractTargetBypassStyle)
            {
                // Bypass extraction runs on whichever style was passed in, whether complex or
                // simple.
                BypassStyle = TranslationSimplifier.ExtractBypassStyle(style);
            }
            this.Index = index;
            // Throws if span is null. Text is taken from the span at construction and can diverge
            // afterwards.
            this.Text = span.Text;
            StyleToKeep = new Dictionary<StyleAttribute, object>();
        }
        /// <summary>
        /// Adjusts the complex span, adding the styles of surrounding tags. 
        /// For simple Spans, there is no use for this, because we just handle contents.
        /// </summary>
        public void ApplyComplexSpan(SFSpan complexSpan)
        {
            ComplexSpan = complexSpan;
        }

        /// <summary>
        /// Adjusts the complex style, adding the styles of surrounding tags. 
        /// For simple Spans, there is no use for this, because we just handle contents.
        /// </summary>
        public void ApplyComplexStyle(Dictionary<StyleAttribute, object> complexStyle)
        {
            ComplexStyle = complexStyle;
        }
        /// <summary>
        /// Fill simpe span from output of simplification in the simple stylewrapper source. 
        /// </summary>
        public void ApplySimpleSpan(SFSpan simpleSpan)
        {
            SimpleSpan = simpleSpan;
        }
        /// <summary>
        /// Fills the SimpleStyle of the span in the simple stylewrapper source. 
        /// </summary>
        public void ApplySimpleStyle(Dictionary<StyleAttribute, object> simpleStyle)
        {
            //Add the stylesToKeep separate from the simple style into the simplespan of the simplestyle.
            if (HasStylesToKeepInSimpleSpans)
            {
                // With Concat followed by ToDictionary, a key present in both StyleToKeep and
                // simpleStyle would collide; the kept styles come first.
                SimpleStyle = StyleToKeep.Concat(simpleStyle).ToDictionary();
            }
            else
            {
                SimpleStyle = simpleStyle;
            }
        }
        /// <summary>
        /// Turns the list of complex spans from the source file into an indexed Dictionary of source input.
        /// </summary>
        public static List<SFSpanStyleWrapper> GetListFromComplex(List<SFSpan> complexSpans)
        {
            List<SFSpan> simpleSpans;
            // The out list is discarded, because no simple spans are created when
            // createSimpleSpans is false.
            return GetList(complexSpans, false, true, false, out simpleSpans);
        }
        /// <summary>
        /// Turns the list of simple spans into an indexed list of wrappers.
        /// </summary>
        public static List<SFSpanStyleWrapper> GetListFromSimple<T>(List<T> simpleSpans, bool extractTargetBypassStyles)
        {
            List<SFSpan> simpleSpans2;
            return GetList(simpleSpans, false, false, extractTargetBypassStyles, out simpleSpans2);
        }
        /// <summary>
        /// Turns the list of complex spans from the source file into an indexed list of the styles used within.
        /// </summary>
        /// <param name="extractTargetBypassStyles">if true, extract bypassStyles into separate entry.</param>
        /// <param name="simpleSpans">List of simple spans to be filled (assigned) in the call to this method</param>
        /// <returns>list of source styles</returns>
        public static List<SFSpanStyleWrapper> GetList(List<SFSpan> complexSpans,
            bool extractTargetBypassStyles,
            out List<SFSpan> simpleSpans)
        {
            return GetList(complexSpans, true, true, extractTargetBypassStyles, out simpleSpans);
        }

        /// <summary>
        /// Internal call requiring 
        /// </summary>
        /// <param name="_spans">source spans to be wrapped</param>
        /// <param name="createSimpleSpans">if true, Simple spans will be created from complex.</param>
        /// <param name="fromComplexSpans">true if original is List of Complex spans</param>
        /// <param name="extractTargetBypassStyle">extract "bypass styles" into separate entry in the wrapper</param>
        private static List<SFSpanStyleWrapper> GetList<T>(List<T> _spans,
            bool createSimpleSpans,
            bool fromComplexSpans,
            bool extractTargetBypassStyle,
            out List<SFSpan> simpleSpans)
        {
            List<SFSpan> spans;
            List<SFSpanStyleWrapper> wrappers = null;
            // T is checked at run time. Any type other than SFSpan or SFSpanStyleWrapper throws an
            // ArgumentException.
            if (typeof(T) == typeof(SFSpan))
            {
                spans = (_spans as object) as List<SFSpan>;
            }
            else if (typeof(T) == typeof(SFSpanStyleWrapper))
            {
                wrappers = (_spans as object) as List<SFSpanStyleWrapper>;
                if(fromComplexSpans)
                {
                    // When wrappers are given, their spans are unwrapped so that styles can be
                    // read per span; the side chosen follows fromComplexSpans.
                    spans = wrappers.Select(wrapper => wrapper.ComplexSpan).ToList();
                }
                else
                {
                    spans = wrappers.Select(wrapper => wrapper.SimpleSpan).ToList();
                }
            }
            else
            {
                throw new ArgumentException("Invalid usage of this funtion. T must be either SFSpan or SFSpanStyleWrapper");
            }

            if (createSimpleSpans && fromComplexSpans)
            {
                // The new simple spans carry only the text, and no style, until styles are applied
                // later.
                simpleSpans = spans.Select(span => new SFSpan { Text = span.Text }).ToList();
            }
            else
            {
                simpleSpans = null;
            }
            List<SFSpanStyleWrapper> result = new List<SFSpanStyleWrapper>();
            
            //get the styles from the default settings
            bool saveBasedOnAttributes = true;
            bool saveTableStyles = true;
            //filled in a preliminary step with all Styles used in the source file
            List<Dictionary<StyleAttribute, object>> styles = spans.GetStyles(saveBasedOnAttributes, saveTableStyles);
            for (int i = 0; i < spans.Count; i++)
            {
                SFSpanStyleWrapper wrapper = new SFSpanStyleWrapper(spans[i], styles[i], i, fromComplexSpans, extractTargetBypassStyle);
                if (wrappers != null && !fromComplexSpans)
                {
                    // For simple spans built from wrappers, the wrapper's Text is kept instead of
                    // the span text, because they may differ.
                    wrapper.Text = wrappers[i].Text;
                }
                // Here StyleToKeep is filled from the complex style. In the branch below it is
                // filled from the simple span instead.
                if (createSimpleSpans && fromComplexSpans) //the SimpleSpans have to be created anyway, but need to be filled only if they are required.
                {
                    wrapper.SimpleSpan = simpleSpans[i];
                    if (extractTargetBypassStyle)
                    {
                        TranslationSimplifier.AddBypassStyleToSpan(wrapper.SimpleSpan, styles[i]);
                    }
                    TranslationSimplifier.KeepSpecialStylesInSimpleSpan(wrapper);
                }
                else if (!fromComplexSpans)
                {
                    TranslationSimplifier.ExtractSpecialStylesToKeepFromSimpleSpans(wrapper);
                }
                result.Add(wrapper);
            }
            return result;
        }

        /// <summary>
        /// Determines if the style of the current simple span and the source wrapper are equal (unless number of styles is too high).
        /// 
        /// This is important in order to identify reusable simple styles.
        /// </summary>
        public bool SimpleStyleIsMatching(SFSpanStyleWrapper sourceWrapper)
        {
            // Extra styles are ignored only when the group count is at most
            // numberOfStylesPerColor. Throws if the source wrapper has no group.
            bool ignoreExtraStyles = sourceWrapper.Group.TotalCountInList <= TranslationSimplifier.numberOfStylesPerColor;
            bool offerAllSimpleStyles = !this.HasStylesToKeepInSimpleSpans && !sourceWrapper.Group.HasStylesToKeepInSimpleSpans;
            return SFSpanListExtensions.SimpleStyleEquals(SimpleStyle, sourceWrapper.SimpleStyle, ignoreExtraStyles, offerAllSimpleStyles);
        }
        /// <summary>
        /// Creates a new wrapper with a different Text.
        /// Other attributes in the new wrapper are same as in this wrapper.
        /// Careful! I don't know if it is a good idea to return a new SFSpanStyleWrapper. 
        /// I'm tempted to just return the target styles as they are required in the calling procedure.
        /// </summary>
        public SFSpanStyleWrapper CopyAndChangeText(string targetText)
        {
            bool hasComplexSpan = ComplexSpan != null;
            // A simple span is copied only when a complex span exists too. A wrapper holding only
            // a simple span gets it through the constructor as its single span.
            bool hasSimpleSpan = hasComplexSpan && (SimpleSpan != null);
            SFSpan span = hasComplexSpan ? ComplexSpan : SimpleSpan;
            // The span is copied with SFSpan's copy constructor and only Text is replaced, so
            // formatting and Index are kept from this wrapper.
            SFSpan newSpan = new SFSpan(span) { Text = targetText };
            SFSpanStyleWrapper result = new SFSpanStyleWrapper(newSpan, newSpan.Style, Index, hasComplexSpan, false); //this assigns newSpan to ComplexSpan for hasComplexSpan true
            if (hasSimpleSpan)
            {
                result.SimpleSpan = new SFSpan(SimpleSpan) { Text = targetText };
                result.SimpleStyle = result.SimpleSpan.Style;
            }
            return result;
        }
        internal int GetLength()
        {
            if (ComplexStyle != null)
            {
                // The complex style takes precedence; the simple style is used only when no
                // complex style exists.
                return ComplexStyle.GetLength();
            }
            else
                return SimpleStyle.GetLength();
        }
        /// <summary>
        /// Called in the output of the new simplified input.
        /// 
        /// Restores complex styles extracted in this class, thus reversing the complex styles with which the preLanguageConversion styles are paired. 
        /// Need to call the creation of the target group in addComplexStyle to avoid infinite recursion..
        /// </summary>
        internal void AddComplexStylesAndGrouping(SFSpanStyleWrapper sourceWrapper, List<SFSpanStyleGroup> targetGroups)
        {
            SFSpanStyleGroup sourceGroup = sourceWrapper.Group;
            // The target group is looked up by the source group's position, so source and target
            // group lists must have matching counts.
            Group = targetGroups.GetGroup(sourceGroup.IndexInList, sourceGroup.TotalCountInList);
            AddComplexStyle(sourceWrapper);
            // AddStyle runs after ComplexStyle is rebuilt, because group equality compares against
            // the first style's ComplexStyle.
            Group.AddStyle(this);
        }
        /// <summary>
        /// Called in AddComplexStylesAndGrouping
        /// </summary>
        private void AddComplexStyle(SFSpanStyleWrapper sourceWrapper)
        {
            ComplexSpan.AddStyles(sourceWrapper.ComplexStyle, false);
            // Format bounds come from this wrapper's SimpleStyle, and every other attribute comes
            // from the source complex style. This keeps target positions while copying the source
            // formatting.
            ComplexStyle = SimpleStyle.Where(pair => IsForBounds(pair))
                                .Concat(sourceWrapper.ComplexStyle.Where(pair => !IsForBounds(pair)))
                                .ToDictionary();
        }

        /// <summary>
        /// this will be the marker in place - only occurs for begin and end markers in the source.
        /// </summary>
        public void AddStyleOnlyToComplexSpan(Dictionary<StyleAttribute, object> style)
        {
            if (style != null)
            {
                ComplexSpan.AddStyles(style, false);
            }
        }
        private bool IsForBounds(KeyValuePair<StyleAttribute, object> pair)
        {
            return pair.Key == StyleAttribute.FormatStartIndex || pair.Key == StyleAttribute.FormatLength;
        }
        /// <summary>
        /// Takes the StartindeX and the Length from the Complex span and applies it to the simple spanm as the format is not known unless after the restoring of
        /// complex spans.
        /// called in GroupFactory.ReplaceStyles directly after setting the simple Span format starts and length.
        /// </summary>
        internal void CopyStyleBoundsToSimpleSpan()
        {
            if (ComplexStyle != null && SimpleStyle != null)
            {
                object styleBound;
                if (ComplexStyle.TryGetValue(StyleAttribute.FormatStartIndex, out styleBound))
                {
                    SimpleStyle[StyleAttribute.FormatStartIndex] = styleBound;
                    // The bound is copied into the style dictionary even when it is not an int,
                    // but span properties are set only for int values.
                    if (styleBound is int)
                    {
                        SimpleSpan.FormatStartIndex = (int)styleBound;
                    }
                }
                if (ComplexStyle.TryGetValue(StyleAttribute.FormatLength, out styleBound))
                {
                    SimpleStyle[StyleAttribute.FormatLength] = styleBound;
                    if (styleBound is int)
                    {
                        SimpleSpan.FormatLength = (int)styleBound;
                    }
                }
            }
        }
        /// <summary>
        /// Add styles to both complex and simple span. 
        /// Normally used when some styles have to be added based on certain circumstances.
        /// Is not used at the moment, because it skips taking into account styles from the target settings file.
        /// </summary>
        internal void AddStyle(Dictionary<StyleAttribute, object> style)
        {
            if (SimpleSpan != null)
            {
                SimpleSpan.AddStyles(style, true);
            }
            if (ComplexSpan != null)
            {
                ComplexSpan.AddStyles(style, true);
            }
        }

        /// <summary>
        /// Removes a style attribute in SimpleSpan and BypassStyle based on the bypass attribute
        /// </summary>
        /// <returns>true if the attribute was removed, otherwiese false</returns>
        internal bool RemoveFromBypassStyle(StyleAttribute bypassStyleAttribute)
        {
            if (BypassStyle != null)
            {
                if (BypassStyle.Remove(bypassStyleAttribute))
                {
                    // SimpleSpan must be non-null whenever BypassStyle holds the attribute.
                    SimpleSpan.RemoveStyle(bypassStyleAttribute);
                    return true;
                }
            }
            return false;
        }

        internal Dictionary<StyleAttribute, object> TryExcludeMarkerFromComplexStyle(bool isBeginOrEnd)
        {
            Dictionary<StyleAttribute, object> result = new Dictionary<StyleAttribute, object>();
            if (ComplexStyle.ContainsKey(StyleAttribute.MoveIds))
            {
                MoveIdsContainer idsContainer = new MoveIdsContainer(ComplexStyle[StyleAttribute.MoveIds] as string);
                //remove targetMarkers where they should be at the end
                bool doProcess = (isBeginOrEnd && idsContainer.IdsRight.Count == 0) ||
                //remove target markers where they should be at the beginning
                (!isBeginOrEnd && idsContainer.IdsLeft.Count == 0);
                if (doProcess)
                {
                    result[StyleAttribute.MoveIds] = ComplexStyle[StyleAttribute.MoveIds];
                    // The marker entry is moved: it is returned to the caller and removed from
                    // ComplexStyle.
                    ComplexStyle.Remove(StyleAttribute.MoveIds);
                }
            }
            return result;
        }

        /// <summary>
        /// Adds the styles ot keep to the simple span in the wrapper
        /// Call this only when sure that the simple style is applied. Otherwise we introduce inconsistency into the document. (called in the output of new files.)
        /// Required e.g. for user comments.
        /// </summary>
        internal void ApplyStyleToKeepToSimpleSpan()
        {
            if(StyleToKeep.Count > 0)
            {
                // Throws if StyleToKeep is null, which can occur only on deep copies of wrappers
                // that had none.
                SimpleSpan.AddStyles(StyleToKeep, true);
            }
        }

        internal SFSpanStyleWrapper GetDeepCopy(SFSpanStyleGroup newGroup)
        {
            // Span and style copies assume both complex and simple parts are present; a null
            // ComplexSpan, SimpleSpan, ComplexStyle or SimpleStyle would throw here. The
            // _isSpaceOnly cache is not copied and is recomputed on demand.
            return new SFSpanStyleWrapper()
            {
                BadFieldTranslation = BadFieldTranslation,
                BadImageTranslation = BadImageTranslation,
                BadXRefTranslation = BadXRefTranslation,
                BadVariableTranslation = BadVariableTranslation,
               BypassStyle = BypassStyle == null? null: BypassStyle.ToDictionary(),
               ComplexSpan = new SFSpan(ComplexSpan),
               ComplexStyle = ComplexStyle.ToDictionary(),
               Group = newGroup,
               Index = Index,
               IndexesToReplaceSpace = IndexesToReplaceSpace == null? null: IndexesToReplaceSpace.ToList(),
               SimpleSpan = new SFSpan(SimpleSpan),
               SimpleStyle = SimpleStyle.ToDictionary(),
               StyleToKeep = StyleToKeep == null? null: StyleToKeep.ToDictionary(),
               TargetStyleMissing = TargetStyleMissing,
               Text = Text
            };
        }
    }
}
