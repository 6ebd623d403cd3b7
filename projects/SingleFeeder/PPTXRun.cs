/*
 * Maps one drawing run to and from the editor's span form. On construction it joins the run's
 * text, turning newlines into the "¬" marker, and appends one "¬" for each Break sibling before
 * the next run; this run owns those breaks. AppendXaml splits the text by symbol charset, turns
 * each part into spans, formats them from the run properties and sends the XAML to the container.
 * ApplySpan goes the other way: it removes the owned breaks, makes sure properties and text
 * elements exist, and writes the span text, creating breaks and follower runs at each "¬". It then
 * applies the span formatting and copies the final properties to the breaks and followers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Drawing;

namespace SingleFeeder
{
    class PPTXRun<TSlide> where TSlide : DocumentFormat.OpenXml.OpenXmlPartRootElement
    {
        /// <summary>
        /// Shared by all instances and passed to every FormatStringConverter created in AppendXaml.
        /// </summary>
        private static PictureTranslationHelper dummyPicHelper = new PictureTranslationHelper();
        /// <summary>
        /// The capturing group keeps each "¬" in the output of Regex.Split, so ApplyText sees every
        /// break as a separate segment.
        /// </summary>
        private static Regex regexBreaksExport = new Regex(string.Format("([{0}])", "¬"), RegexOptions.Compiled);
        /// <summary>
        /// Matches any unbroken sequence of carriage return and line feed characters in imported
        /// text.
        /// </summary>
        private static Regex regexBreaksImport = new Regex(@"[\r\n]+", RegexOptions.Compiled);

        private const string translationIdKey = "SFTransId";

        private Run run;
        private PPTXParagraph<TSlide> paragraph;
        private PPTXSlide<TSlide> slide;
        private PPTXContainer container;

        private Text text;
        private RunProperties properties;
        /// <summary>
        /// True when the properties came from the source XML or a span was already applied to them.
        /// In that case ApplyFormat resets any attribute the span leaves unset; freshly created
        /// properties need no reset.
        /// </summary>
        private bool propertiesDirty;

        public string Text { get; private set; }
        /// <summary>
        /// Break elements that follow this run as siblings up to the next run; they are removed and
        /// recreated together with this run.
        /// </summary>
        private List<Break> breaks = new List<Break>();

        /// <summary>
        /// Parses run to obtain text and format information.
        /// </summary>
        /// <param name="run">Reference to source run element.</param>
        /// <param name="paragraph">Paragraph containing the run.</param>
        /// <param name="slide">Slide containing the run.</param>
        /// <param name="container">Holder for the run.</param>
        public PPTXRun(Run run, PPTXParagraph<TSlide> paragraph, PPTXSlide<TSlide> slide, PPTXContainer container)
        {
            this.run = run;
            this.paragraph = paragraph;
            this.slide = slide;
            this.container = container;

            GetProperties();
        }

        /// <summary>
        /// Create new run and append it after the specified run.
        /// </summary>
        /// <param name="previousRun">Reference to the run after which the new run should be appended..</param>
        public PPTXRun(PPTXRun<TSlide> previousRun)
        {
            // A follower run is an empty Run inserted after the previous run's last break, or
            // after that run itself. Its properties and text stay null until ApplyText and
            // CopyFormat fill them.
            this.run = previousRun.InsertNewRunAfter();
            this.paragraph = previousRun.paragraph;
            this.slide = previousRun.slide;
            this.container = previousRun.container;
        }

        private void GetProperties()
        {
            var compoundText = new StringBuilder();

            foreach (var child in run.ChildElements)
            {
                if (child is Text)
                {
                    text = (Text)child;
                    // Each CR/LF sequence becomes one "¬" per '\n' it contains: "\r\n" gives one
                    // marker, "\n\n" gives two, and a lone "\r" gives none. If there are several
                    // Text children, the text field ends up pointing at the last one.
                    compoundText.Append(regexBreaksImport.Replace(text.Text, (box) => //replace all the line breaks with the special character
                        String.Concat(box.Value.Where(ch => (ch == '\n')).Select(ch => "¬"))
                    ));
                }
                else if (child is RunProperties)
                {
                    properties = (RunProperties)child;
                    // Properties read from the source count as dirty, so spans applied later reset
                    // what they omit.
                    propertiesDirty = true;
                }
            }

            // The walk starts at the run itself, which is not a Break, then visits following
            // siblings until another Run or the end. Non-break siblings are passed over, so a run
            // followed by two breaks gets "¬¬" appended.
            OpenXmlElement elem = run;
            do
            {
                if (elem is Break)
                {
                    breaks.Add((Break)elem);
                    compoundText.Append("¬");
                }
                elem = elem.NextSibling();
            } while (elem != null && !(elem is Run));


            Text = compoundText.ToString();
        }

        /// <summary>
        /// Append run content to the holder XAML.
        /// </summary>
        public void AppendXaml()
        {
            if (!string.IsNullOrEmpty(Text))
            {
                // Each segment's Key tells FormatSpan whether it holds symbol characters, which
                // affects the font family it picks.
                var symbolSplitter = new SymbolCharsetSplitter(Text);
                var splitText = symbolSplitter.Split();

                foreach (var seg in splitText)
                {
                    var splittedText = seg.Value;
                    var isSymbol = seg.Key;

                    var fsc = new FormatStringConverter(splittedText, dummyPicHelper);
                    var tags = new TagsContainer();
                    var spans = fsc.GetSpans(ref tags);

                    foreach (var span in spans)
                    {
                        FormatSpan(span, isSymbol);
                        container.AppendXaml(span.ToString());
                    }
                }
            }
        }

        private void FormatSpan(SFSpan span, bool isSymbol)
        {
            // A theme font or scheme colour found in the properties is encoded into the span's
            // style name and reported to the container. Without run properties the span keeps its
            // defaults and gets no style name.
            List<Enum> styles = new List<Enum>();

            if (properties != null)
            {
                span.BaselineAlignment = PPTXStyleConverter.GetBaselineAlignment(properties);
                PPTXThemeFont? themeFont;
                span.FontFamily = PPTXStyleConverter.GetFontFamily(properties, isSymbol, out themeFont);
                if (themeFont.HasValue)
                    styles.Add(themeFont.Value);
                span.SetFontSizeInPoints(PPTXStyleConverter.GetFontSizeInPoints(properties));
                span.FontStyle = PPTXStyleConverter.GetFontStyle(properties);
                span.FontWeight = PPTXStyleConverter.GetFontWeight(properties);
                span.SetForeColorObject(PPTXStyleConverter.GetForeColor(properties));
                span.Strikethrough = PPTXStyleConverter.GetStriketrough(properties);
                span.UnderlineDecoration = PPTXStyleConverter.GetUnderlineDecoration(properties);
                var schemeColor = PPTXStyleConverter.GetForeColorFromScheme(properties);
                if (schemeColor.HasValue)
                    styles.Add(schemeColor.Value);
            }

            if (styles.Count > 0)
            {
                span.StyleName = PPTXStyleConverter.EncodeStyleNames(styles);
                container.ReportStyleNames(styles);
            }
        }

        internal void Remove()
        {
            // The owned breaks go too, so no orphan breaks are left between neighbouring runs.
            run.Remove();
            RemoveBreaks();
        }

        private void RemoveBreaks()
        {
            breaks.ForEach(@break => @break.Remove());
            breaks.Clear();
        }

        private Run InsertNewRunAfter()
        {
            // The new run goes after the last owned break, or after the run when there are no
            // breaks, which keeps document order.
            var anchor = GetAnchorForNewElement();
            return anchor.InsertAfterSelf(new Run());
        }

        /// <summary>
        /// Apply the XAML <see cref="SFSpan"/> to this run and optionally to any follower run(s).
        /// </summary>
        /// <param name="span">The <see cref="SFSpan"/> to be applied.</param>
        /// <param name="translationId">The spans's translation id.</param>
        /// <returns>Any follower run(s) that was/were created as a result of text splitting.</returns>
        public List<PPTXRun<TSlide>> ApplySpan(SFSpan span, int translationId)
        {
            // A translation id of zero or less leaves the attribute untouched.
            if (translationId > 0)
            {
                run.SetAttribute(translationIdKey, translationId.ToString());
            }

            // Old breaks are dropped first because ApplyText creates new ones from the span text.
            // The order of the next steps matters: properties must exist before text and
            // formatting are written, and formatting must be final before it is copied to breaks
            // and followers.
            RemoveBreaks();

            AppendMissingElements();
            List<PPTXRun<TSlide>> followingRuns = ApplyText(span);
            ApplyFormat(span);
            CopyFormatToBreaks();
            CopyFormat(followingRuns);

            return followingRuns;
        }

        private void AppendMissingElements()
        {
            if (properties == null)
            {
                // Newly created properties are not dirty, since there is nothing in them to reset.
                properties = run.PrependChild(new RunProperties());
                propertiesDirty = false;
            }

            if (text == null)
            {
                // The new Text is placed right after the properties, as the run's content.
                text = properties.InsertAfterSelf(new Text() { Text = string.Empty });
            }
        }

        private List<PPTXRun<TSlide>> ApplyText(SFSpan span)
        {
            var followingRuns = new List<PPTXRun<TSlide>>();
            var currentRun = this;
            bool nextRunNeeded = false;

            // Trace: "Hello¬¬World" splits into "Hello", "¬", "", "¬", "World". "Hello" goes into
            // this run's text and two breaks are added after it. "World" then opens one follower
            // run, which is the only entry returned.
            text.Text = string.Empty;
            var splitText = regexBreaksExport.Split(span.Text);
            foreach (var segment in splitText)
            {
                if (segment == string.Empty)
                {
                    continue; //ignore empty split
                }

                bool isBreak = segment == "¬";
                // new run only if a run has something else except break
                if (!isBreak && nextRunNeeded)
                {
                    currentRun = new PPTXRun<TSlide>(currentRun); //split by creating a new run
                    // The follower's Text is prepended, so the RunProperties that CopyFormat
                    // prepends later end up ahead of it.
                    currentRun.text = currentRun.run.PrependChild(new Text());
                    followingRuns.Add(currentRun);
                    nextRunNeeded = false;
                }

                if (isBreak)
                {
                    currentRun.InsertNewBreak();
                    nextRunNeeded = true;
                }
                else
                {
                    currentRun.text.Text = segment;
                }
            }

            return followingRuns;
        }

        private void InsertNewBreak()
        {
            OpenXmlElement anchor = GetAnchorForNewElement();
            breaks.Add(anchor.InsertAfterSelf(new Break()));
        }

        private OpenXmlElement GetAnchorForNewElement()
        {
            // The last owned break is the insertion anchor if there is one, otherwise the run
            // itself.
            var anchor = breaks.LastOrDefault() as OpenXmlElement;
            if (anchor == null) { anchor = run; }
            return anchor;
        }

        private void ApplyFormat(SFSpan span)
        {
            string foreColor;
            SchemeColorValues schemColor;
            var styleNames = PPTXStyleConverter.DecodeStyleNames(span.StyleName);

            // Colour precedence: first an explicit span colour, if SubstractAlphaColor returns
            // non-empty text for it. Next comes a scheme colour named in the style names.
            // Otherwise the colour is reset, but only when the properties are dirty.
            if (!string.IsNullOrEmpty(span.ForeColorString) && !string.IsNullOrEmpty(foreColor = OfficeStyleConverter.SubstractAlphaColor(span.ForeColorString)))
            {
                PPTXStyleConverter.SetForeColor(properties, foreColor);
            }
            else if (styleNames != null && ParseSchemeColor(styleNames, out schemColor))
            {
                PPTXStyleConverter.SetForeColorFromScheme(properties, schemColor);
            }
            else if (propertiesDirty)
            {
                PPTXStyleConverter.ResetForeColor(properties);
            }

            // Each attribute from here on follows the same pattern: set it from the span when the
            // span has a value, otherwise reset it on dirty properties so source formatting does
            // not survive.
            if (!string.IsNullOrEmpty(span.FontFamily) || styleNames != null)
            {
                PPTXStyleConverter.SetFontFamily(properties, span.FontFamily, styleNames);
            }
            else if (propertiesDirty)
            {
                PPTXStyleConverter.ResetFontFamily(properties);
            }

            if (span.HasFontSize)
            {
                PPTXStyleConverter.SetFontSizeInPoints(properties, span.GetFontSizeInPoints());
            }
            else if (propertiesDirty)
            {
                PPTXStyleConverter.ResetFontSize(properties);
            }

            if (!string.IsNullOrEmpty(span.FontWeight))
            {
                PPTXStyleConverter.SetFontWeight(properties, span.FontWeight);
            }
            else if (propertiesDirty)
            {
                PPTXStyleConverter.ResetFontWeight(properties);
            }

            if (!string.IsNullOrEmpty(span.FontStyle))
            {
                PPTXStyleConverter.SetFontStyle(properties, span.FontStyle);
            }
            else if (propertiesDirty)
            {
                PPTXStyleConverter.ResetFontStyle(properties);
            }

            if (!string.IsNullOrEmpty(span.UnderlineDecoration))
            {
                PPTXStyleConverter.SetUnderlineDecoration(properties, span.UnderlineDecoration);
            }
            else if (propertiesDirty)
            {
                PPTXStyleConverter.ResetUnderlineDecoration(properties);
            }

            if (!string.IsNullOrEmpty(span.BaselineAlignment))
            {
                PPTXStyleConverter.SetBaselineAlignment(properties, span.BaselineAlignment);
            }
            else if (propertiesDirty)
            {
                PPTXStyleConverter.ResetBaselineAlignment(properties);
            }

            if (span.HasStriketrough)
            {
                PPTXStyleConverter.SetStriketrough(properties, span.Strikethrough);
            }
            else if (propertiesDirty)
            {
                PPTXStyleConverter.ResetStriketrough(properties);
            }

            // Marks the properties dirty, so a later ApplySpan on this run resets whatever that
            // span omits.
            propertiesDirty = true;
        }

        private void CopyFormat(List<PPTXRun<TSlide>> followingRuns)
        {
            foreach (var followingRun in followingRuns)
            {
                // Each follower gets its own copy of the final properties, rebuilt from OuterXml
                // so that the two elements stay separate. Its breaks then receive copies as well.
                followingRun.properties = followingRun.run.PrependChild(CopyProperties());
                followingRun.CopyFormatToBreaks();
            }
        }

        private void CopyFormatToBreaks()
        {
            foreach (var @break in breaks)
            {
                // Every owned break gets its own copy of the final properties, prepended to it.
                @break.PrependChild(CopyProperties());
            }
        }

        private RunProperties CopyProperties()
        {
            return new RunProperties(properties.OuterXml);
        }

        private bool ParseSchemeColor(string[] styleNames, out SchemeColorValues schemColor)
        {
            // The first style name that parses as a SchemeColorValues member wins. Enum.TryParse
            // without an ignore-case flag is case-sensitive, so names must match the member names
            // exactly.
            foreach (var styleName in styleNames)
            {
                if (Enum.TryParse(styleName, out schemColor))
                {
                    return true;
                }
            }

            schemColor = default(SchemeColorValues);
            return false;
        }
    }
}
