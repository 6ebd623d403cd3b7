
/*
 * Parses Word fields into DOCXFieldInfo objects during a run-by-run walk, and later writes them
 * back as field markup. Fields come either as complex fields, built from FieldChar
 * Begin/Separate/End runs and FieldCode runs, or as SimpleField elements. InitRun must be called
 * for each run in document order, because open fields live on the shared stack in
 * DOCXRunDataContainer. ParseInfo tokenizes the instruction into a code, values and format
 * switches, and sets flags for SET variables, modules, index entries and skipping. ApplyToSpan
 * turns a field into span data. ApplyFieldToRuns and InsertSFIdFieldRuns go the other way: they
 * rebuild field runs, and FormatFieldText renders their instruction text.
 */
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Wordprocessing;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using DocumentFormat.OpenXml.Packaging;
using Console = System.Console;
using Array = System.Array;

namespace SingleFeeder
{
    /// <summary>
    /// Describes one field instance. Exactly one of Range (complex field) or ParentSimpleField is
    /// set for parsed fields. Instances built in ApplyFieldToRuns, ApplyIndexEntryField and
    /// InsertSFIdFieldRuns have neither and exist only to render instruction text.
    /// </summary>
    public class DOCXFieldInfo
    {
#pragma warning disable CA1707 // Bezeichner dürfen keine Unterstriche enthalten

        /// <summary>
        /// Name of the regex group that captures the field code word at the start of an
        /// instruction.
        /// </summary>
        const string codeGroupName = "code";
        /// <summary>
        /// Stands in valueAndFormatTokens wherever a parsed value sat, so FormatFieldText can put
        /// values back in their original order between the untouched switches.
        /// </summary>
        const string valuePlaceholder = "/*VALUE*/";

        /// <summary>
        /// In each pattern {0} receives the code and {1} receives Value. Element 0 of a pattern
        /// pair is used when there is no value, element 1 when there is one.
        /// </summary>
        const string patternMergeNoValue = "{0}   \\* MERGEFORMAT";
        const string patternMergeWithValue = " {0} {1}  \\* MERGEFORMAT ";
        const string patternWithQuotedValue = " {0} \\@ \"{1}\" ";
        const string patternHWithValue = " {0} {1} \\h ";
        const string patternHMergeWithValue = " {0} {1} \\h  \\* MERGEFORMAT ";
        const string patternOWithQuotedValue = " {0} \\o \"{1}\" ";
        const string patternQuotedValue = " {0} \"{1}\" ";
        const string patternIndex = " {0} \\c \"{1}\" \\z \"1031\" ";

        /// <summary>
        /// A backslash-star sequence joins multiple values in Value and splits them again in
        /// ParseValue, so the two stay round-trippable.
        /// </summary>
        const string valueSeperator = "\\*";

        /// <summary>
        /// Maps the int of each OGroup member to the member, in ascending order: value1=0,
        /// format1=1, value2=2, format2=3. ParseInfo relies on even keys being value groups and odd
        /// keys being format groups.
        /// </summary>
        static Dictionary<int, OGroup> oGroup = Enum.GetValues(typeof(OGroup)).OfType<OGroup>().ToDictionary(o => (int)o, o => o);
        /// <summary>
        /// Only the first match can fill "code", because of \A. Every later token falls into
        /// exactly one alternative, tried in order: MERGEFORMAT, a backslash switch, a quoted
        /// string (captured without quotes) or any other non-space run. For example, " REF _Ref12
        /// \h " gives code REF, value2 "_Ref12" and format2 "\h".
        /// </summary>
        static Regex regexField = new Regex(@"(\A\s*(?<code>[A-Za-z]+)\s*|\s*((?<format1>MERGEFORMAT)|(?<format2>\\[\S]+)|(""(?<value1>[^""]+)"")|(?<value2>[\S]+))\s*)", RegexOptions.Compiled);

        /// <summary>
        /// For these codes, backslash switches are stored as values instead of format tokens (see
        /// CanTreatFormatAsValue).
        /// </summary>
        static readonly DOCXFieldCodeNames[] treatingFormatAsValue = new[] { DOCXFieldCodeNames.QUOTED };
#pragma warning restore CA1707 // Bezeichner dürfen keine Unterstriche enthalten
        static Dictionary<DOCXFieldCodeNames, string[]> _patterns;
        /// <summary>
        /// Built on first access. Maps a code to its no-value and with-value patterns, so
        /// FormatFieldText uses fixed text for these codes instead of the token list.
        /// </summary>
        static Dictionary<DOCXFieldCodeNames, string[]> Patterns
        {
            get
            {
                if (_patterns == null)
                {
                    _patterns = new Dictionary<DOCXFieldCodeNames, string[]>();
                    _patterns.Add(DOCXFieldCodeNames.H, new[] { patternMergeNoValue, patternMergeWithValue });
                    _patterns.Add(DOCXFieldCodeNames.PAGEREF, new[] { patternMergeNoValue, patternMergeWithValue });
                    _patterns.Add(DOCXFieldCodeNames.REF, new[] { patternWithQuotedValue, patternWithQuotedValue });
                    _patterns.Add(DOCXFieldCodeNames.EXTENDEDREF, new[] { patternWithQuotedValue, patternWithQuotedValue });

                    _patterns.Add(DOCXFieldCodeNames.TOC, new[] { patternOWithQuotedValue, patternOWithQuotedValue });

                    _patterns.Add(DOCXFieldCodeNames.INCLUDETEXT, new[] { patternQuotedValue, patternQuotedValue });
                    _patterns.Add(DOCXFieldCodeNames.INDEXENTRY, new[] { patternQuotedValue, patternQuotedValue });
                    _patterns.Add(DOCXFieldCodeNames.SPAN, new[] { patternQuotedValue, patternQuotedValue });
                }
                return _patterns;
            }
        }

        /// <summary>
        /// True when FormatFieldText renders this code from a fixed pattern rather than from the
        /// parsed tokens.
        /// </summary>
        public static bool CodeUsesPattern(DOCXFieldCodeNames code)
        {
            return Patterns.ContainsKey(code) || PatternsSimple.ContainsKey(code);
        }
        static Dictionary<DOCXFieldCodeNames, string[]> _patternsSimple;

        /// <summary>
        /// FormatFieldText checks this map before Patterns, so an entry here takes precedence.
        /// </summary>
        static Dictionary<DOCXFieldCodeNames, string[]> PatternsSimple
        {
            get
            {
                if (_patternsSimple == null)
                {
                    _patternsSimple = new Dictionary<DOCXFieldCodeNames, string[]>() {
                        { DOCXFieldCodeNames.PAGEREF, new [] { patternMergeNoValue, patternMergeWithValue } }
                    };
                }
                return _patternsSimple;
            }
        }

        /// <summary>
        /// Codes that ApplyFieldToRuns reinserts as a SimpleField; every other reinserted field
        /// becomes a complex Begin/Code/Separate/End sequence.
        /// </summary>
        static DOCXFieldCodeNames[] codesWithSimpleOutput = new[] { DOCXFieldCodeNames.PAGEREF };

        /// <summary>
        /// Every run attached to this field while walking, including FieldChar and FieldCode runs.
        /// </summary>
        public List<DOCXRun> Runs { get; private set; }

        /// <summary>
        /// Runs inside a complex field that carry neither a FieldChar nor a FieldCode, typically
        /// the field result; SuppressInnerRuns works on these.
        /// </summary>
        public List<DOCXRun> InnerRuns { get; private set; }

        /// <summary>
        /// Set only for fields found as a SimpleField ancestor of a run.
        /// </summary>
        public SimpleField ParentSimpleField { get; private set; }

        /// <summary>
        /// Set only for complex fields; it collects their FieldChar and FieldCode parts.
        /// </summary>
        internal DOCXFieldCodeRange Range { get; private set; }

        public DOCXFieldCodeNames Code { get; private set; }
        /// <summary>
        /// Parsed arguments in order. Replaced wholesale by ChangeValue and ParseValue.
        /// </summary>
        List<string> values = new List<string>();
        /// <summary>
        /// Every non-code token in original order. Values appear as placeholders (quoted ones
        /// wrapped in quotes); switches appear verbatim.
        /// </summary>
        List<string> valueAndFormatTokens = new List<string>();

        /// <summary>
        /// For values ["a","b"], this yields "a", the backslash-star separator, then "b". An empty
        /// list yields an empty string.
        /// </summary>
        public string Value
        {
            get
            {
                return string.Join(valueSeperator, values.ToArray());
            }
        }

        public DOCXFieldInfo()
        {
            Runs = new List<DOCXRun>();
            InnerRuns = new List<DOCXRun>();
        }

        /// <summary>
        /// Replaces all values with the single given one and re-renders the instruction in the
        /// document when the field is backed by a Range or a SimpleField; otherwise only the
        /// in-memory value changes.
        /// </summary>
        public void ChangeValue(string value)
        {
            values = new List<string> { value };

            if (Range != null)
            {
                // FieldInfo stammt aus HyXComp
                Range.UpdateFieldCodes();
            }
            else if (ParentSimpleField != null)
            {
                // FieldInfo stammt aus SimpleField
                FormatFieldText(ParentSimpleField);
            }
        }
        public bool HasValue
        {
            get
            {
                return values.Count > 0;
            }
        }

        /// <summary>
        /// Splits on the separator and drops empty pieces, so a null or empty input leaves HasValue
        /// false. The token list is not touched.
        /// </summary>
        public void ParseValue(string value)
        {
            values.Clear();
            if (!string.IsNullOrEmpty(value))
            {
                values.AddRange(
                    value.Split(new[] { valueSeperator }, StringSplitOptions.RemoveEmptyEntries));
            }
        }

        /// <summary>
        /// Set by ApplyFieldToRuns once the field has been written back into the document.
        /// </summary>
        public bool OutputDone { get; private set; } = false;

        public bool IsSFDocVariable { get; private set; } = false;
        public bool IsSFDbVariable { get; private set; } = false;
        public string DbVariableName { get; private set; }
        public bool IsSFParaId { get; private set; } = false;
        /// <summary>
        /// Set through InfoCausesSkip for TOC, INDEX and INCLUDETEXT fields and for modules with a
        /// correction error.
        /// </summary>
        public bool CausesSkip { get; set; } = false;
        public bool IsModule { get; private set; } = false;
        public SFDocVariableType? VariableType { get; private set; }

        /// <summary>
        /// The raw instruction from the Range or SimpleField. It is null when the field has
        /// neither, as for fields built during output.
        /// </summary>
        public string OriginalCode
        {
            get
            {
                return Range != null ? Range.ToString() : ParentSimpleField?.Instruction?.ToString();
            }
        }

        /// <summary>
        /// When not exporting, MarkIndexEntry assigns negative ids (-1, -2, …). On export, it reads
        /// the id back from an attribute on the field's anchor element.
        /// </summary>
        public int IndexEntryId { get; private set; } = 0;
        public bool HasIndexEntryId { get; private set; } = false;

        /// <summary>
        /// Detaches this field from the FieldInfo list of each of its runs, so later passes over
        /// those runs no longer see it.
        /// </summary>
        private void RemoveFromRuns()
        {
            Runs.Where(run => run.FieldInfo != null).Select(run => run.FieldInfo).ToList().ForEach(list => list.Remove(this));
        }

        /// <summary>
        /// Call once per run, in document order; state carries over in data.FieldInfoStack and
        /// data.FieldDepth. SimpleField nesting is derived from the run's ancestors. Complex fields
        /// are opened and closed by FieldChar elements, and the run finally receives every field
        /// still open around it.
        /// </summary>
        internal static void InitRun(DOCXRun docxRun, DOCXRunDataContainer data)
        {
            Run run = docxRun.Run;
            FieldChar begin = run.ChildElements.OfType<FieldChar>().FirstOrDefault();
            FieldCode code = run.ChildElements.OfType<FieldCode>().FirstOrDefault();

            DOCXFieldInfo lastInfo = null;

            // Feldinfos anlegen
            var ancestors = run.Ancestors<SimpleField>().Reverse().ToList();

            // Ancestors come nearest-first, so the reversed list goes outermost-first and nested
            // SimpleFields are pushed outer before inner. A field already on the stack is reused,
            // so it is parsed only for the first run that meets it.
            for (int i = 0; i < ancestors.Count; i++)
            {
                var ancestor = ancestors[i];
                lastInfo = data.GetSimpleFieldInfoFromStack(ancestor);
                if (lastInfo == null)
                {
                    lastInfo = new DOCXFieldInfo { ParentSimpleField = ancestor };
                    ParseInfo(lastInfo, data);
                    data.FieldInfoStack.Add(lastInfo);
                    data.FieldDepth++;
                    lastInfo.Runs.Add(docxRun);
                }
            }

            // Feldinfos entfernen
            foreach (var item in data.FieldInfoStack.Where(inf => inf.ParentSimpleField != null).ToArray())
            {
                // A SimpleField info whose element is no longer an ancestor of this run has ended,
                // so it is popped. The ToArray snapshot allows removing from the stack while
                // looping.
                if (!ancestors.Contains(item.ParentSimpleField))
                {
                    data.FieldInfoStack.Remove(item);
                    data.FieldDepth--;
                }
            }

            // Einzelne Felder
            bool isEndFieldChar = false;
            // The innermost open complex field. SimpleField infos are excluded, so FieldChar and
            // FieldCode handling below applies only to complex fields.
            lastInfo = data.FieldInfoStack.LastOrDefault(inf => inf.ParentSimpleField == null);
            // ErrorAtRun always throws, so after each error branch nothing below runs. This is why
            // lastInfo can be dereferenced after the switch in the Begin, End and Separate cases.
            if (begin != null && begin.FieldCharType != null && begin.FieldCharType.HasValue)
            {
                docxRun.FieldCharType = begin.FieldCharType.Value;
                switch (begin.FieldCharType.Value)
                {
                    // Opens a new complex field whose Range will collect the following FieldCode
                    // runs.
                    case FieldCharValues.Begin:
                        data.FieldDepth++;
                        lastInfo = new DOCXFieldInfo();
                        lastInfo.Range = new DOCXFieldCodeRange(lastInfo);

                        data.FieldInfoStack.Add(lastInfo);
                        break;
                    // Closing the field that started a skip ends skipping. A SET field suppresses
                    // span output of all its runs. Closing an INCLUDEPICTURE clears the picture
                    // URI that ParseInfo set.
                    case FieldCharValues.End:
                        if (lastInfo != null)
                        {
                            if (lastInfo.CausesSkip && lastInfo == data.InfoCausingSkip)
                            {
                                data.InfoCausingSkip = null;
                            }
                            else if ((lastInfo.IsSFDocVariable))
                            {
                                lastInfo.Runs.ForEach(r => r.SuppressSpanOutput = true);
                            }
                            else if (lastInfo.Code == DOCXFieldCodeNames.INCLUDEPICTURE)
                            {
                                data.IncludePictureUri = null;
                            }

                            isEndFieldChar = true;
                        }
                        else
                        {
                            ErrorAtRun("FieldChar-Element of type End found, but fieldInfo could not be retrieved from Stack.", docxRun);
                        }
                        // Depth is decremented even when the End has no open field, so a surplus
                        // End drives it below zero and raises the second error.
                        data.FieldDepth--;
                        if (data.FieldDepth < 0)
                        {
                            ErrorAtRun("There are too many FieldChar-Elements of type End.", docxRun);
                        }
                        break;
                    // A Separate is only checked for a matching open complex field; it changes no
                    // state here.
                    case FieldCharValues.Separate:
                        if (lastInfo == null || lastInfo.Range == null)
                        {
                            ErrorAtRun("Invalid FieldChar of type Seperate. No Begin found.", docxRun);
                        }
                        break;
                    default:
                        break;
                }
                // Each FieldChar is added to the Range and parsing is retried. ParseInfo only
                // works once the Range holds field codes and has not matched yet, so a Begin
                // parses nothing and the Separate (or the End, if there is no Separate) parses the
                // instruction.
                lastInfo.Range.Add(begin, docxRun);
                ParseInfo(lastInfo, data);
            }
            // Instruction text is appended to the innermost open complex field. It is parsed at
            // the next FieldChar, not here.
            if (code != null)
            {
                if (lastInfo == null)
                {
                    ErrorAtRun("Invalid FieldCode: No FieldChar of Type Begin found.", docxRun);
                }
                lastInfo.Range.Add(code, docxRun);
                docxRun.HasFieldCode = true;
            }

            // The run receives all open fields, outermost first, including a field whose End is
            // this run, since that field is only popped further down.
            docxRun.FieldInfo.AddRange(data.FieldInfoStack);

            if (lastInfo != null)
            {
                lastInfo.Runs.Add(docxRun);

                // A run with neither FieldChar nor FieldCode inside a complex field counts as
                // result content.
                if (begin == null && code == null)
                {
                    lastInfo.InnerRuns.Add(docxRun);
                }

                // After the End run is recorded, the field is popped, extra result runs are
                // suppressed, and any pending removal is carried out.
                if (isEndFieldChar)
                {
                    data.FieldInfoStack.Remove(lastInfo);
                    lastInfo.SuppressInnerRuns();
                    lastInfo.RemoveIfMarked();
                }
            }
        }

        /// <summary>
        /// When more than one result run exists for a field that is kept, only the first stays
        /// visible. With three inner runs, runs 1 and 2 get AlwaysSuppressSpanOutput, so the result
        /// text is emitted once.
        /// </summary>
        private void SuppressInnerRuns()
        {
            // Etwas unübersichtlich, aber: wenn Inner-Runs da sind
            // und man nicht löschen will, dann suppressen
            if (!IsSFDocVariable &&
                !isMarkedForRemoval &&
                !CausesSkip && IndexEntryId == 0 &&
                InnerRuns.Count > 1)
            {
                for (int i = 1; i < InnerRuns.Count; i++)
                {
                    InnerRuns[i].AlwaysSuppressSpanOutput = true;
                }
            }
        }

        /// <summary>
        /// Prints the message with the run's rsid attributes, using empty text for missing ones,
        /// then throws DOCXException, so callers never continue past it.
        /// </summary>
        private static void ErrorAtRun(string errorMessage, DOCXRun docxRun)
        {
            Console.WriteLine("{0} Run rsidR: {1} rsidDel: {2} rsidRPr: {3}", errorMessage,
                docxRun.Run.RsidRunAddition != null && docxRun.Run.RsidRunAddition.HasValue ? docxRun.Run.RsidRunAddition.Value : string.Empty,
                docxRun.Run.RsidRunDeletion != null && docxRun.Run.RsidRunDeletion.HasValue ? docxRun.Run.RsidRunDeletion.Value : string.Empty,
                docxRun.Run.RsidRunProperties != null && docxRun.Run.RsidRunProperties.HasValue ? docxRun.Run.RsidRunProperties.Value : string.Empty);
            throw new DOCXException();
        }

        /// <summary>
        /// Checks a DOCPROPERTY field: IsSFDbVariable stays true only when Value carries the
        /// SingleFeeder prefix and the stripped name exactly matches an entry in data.Variables.
        /// That variable is then flagged in use. A missing prefix, a null list or no match all
        /// clear the flag, so ApplyToSpan treats the field as an ordinary field.
        /// </summary>
        private static void IsValidSFVariable(DOCXRunDataContainer data, DOCXFieldInfo info)
        {
            var origCode = info.Value;

            if (!DOCXVariables.StartsWithSingleFeederPrefix(origCode))
            {
                info.IsSFDbVariable = false;
            }
            else
            {
                string variableName = DOCXVariables.RemoveSingleFeederPrefix(origCode);
                var variables = data.Variables;
                if (variables == null)
                {
                    Console.WriteLine("{0} - Fehler in DOCXFieldInfo.IsValidSFVariable(...): DOCXRunDataContainer.Variables ist null.", DateTime.Now);
                    info.IsSFDbVariable = false;
                }
                else
                {
                    // The name comparison uses string.Equals, so it is case-sensitive.
                    var var = variables.FirstOrDefault(v => v.Name.Equals(variableName));
                    if (var == null)
                    {
                        info.IsSFDbVariable = false;
                    }
                    else
                    {
                        var.IsInUse = true;
                        info.DbVariableName = variableName;
                    }
                }
            }
        }

        /// <summary>
        /// A SET field must have exactly two values, name and value, which data.CheckSFIdField
        /// interprets. A paragraph id returns early, skipping both removal marking and error
        /// reporting. Other outcomes may mark the field for complete removal and may record a
        /// validation error.
        /// </summary>
        private static void InitSFDocVariable(DOCXRunDataContainer data, DOCXFieldInfo info)
        {
            bool marked = false;
            object innerMarked;
            SFDocVariableType? varType = null;
            string errorText = null;
            // For example, " SET TransUnitId 123 " parses to values ["TransUnitId","123"] and
            // passes this count check.
            if (info.values.Count == 2)
            {
                // Man beachte, dass im Falle einer Referenz-TU auch versucht wird, sie bereits an dieser Stelle zu verstehen (und MarkedForComleteRemoval zu setzen)
                if (data.CheckSFIdField(info.values[0], info.values[1], info, out innerMarked, out varType, out marked, out errorText))
                {
                    // A successful check without a type means this SET field is not treated as a
                    // SingleFeeder variable.
                    if (!varType.HasValue)
                    {
                        info.IsSFDocVariable = false;
                    }
                    else if (varType.Value == SFDocVariableType.ParagraphId)
                    {
                        info.IsSFParaId = true;
                        return; // Für SF-Absatz-Ids nun raus
                    }
                    info.VariableType = varType;
                }
            }
            else
            {
                errorText = $"Fehler bei Feld {{{info.OriginalCode}}}: Das SET-Feld hat eine unzulässige Anzahl von Parametern: {info.values.Count}.";
            }

            // A marked field has both removal flags set, so RemoveIfMarked at its End deletes all
            // of its runs.
            if (marked)
            {
                info.isMarkedForCompleteRemoval = info.isMarkedForRemoval = true;
            }
            // varType may have been set by the check even when it reported an error, which picks
            // the prefix. Without a type the prefix is null, which string.Format renders as
            // nothing.
            if (errorText != null)
            {
                // Prefix bestimmen
                string prefix = null;
                if (varType.HasValue)
                {
                    if (varType.Value == SFDocVariableType.TransUnitId || varType.Value == SFDocVariableType.TransUnitIdOrigin)
                        prefix = "Übersetzungs-Id-";
                    else if (varType.Value == SFDocVariableType.ParagraphId)
                        prefix = "Absatz-Id-";
                }

                data.SetFieldValidationError(string.Format("Fehler beim {3}Feld {{{0}}}: {2}", info.OriginalCode, data.GetParagraphIdFromStack(), errorText, prefix));
            }
        }

        // Parsed die _info
        // Setzt IsDOCVariableField
        static void ParseInfo(DOCXFieldInfo info, DOCXRunDataContainer data)
        {
            // Parses the instruction at most once for complex fields (guarded by MatchSucceeded)
            // and each time it is called for SimpleFields. It sets Code and flags, fills values
            // and tokens, then runs the code-specific initialization. An unknown code marks the
            // field for partial removal and adds a warning.
            string sequence = null;
            if (info.Range != null)
            {
                if (info.Range.HasFieldCodes && info.Range.MatchSucceeded == false)
                {
                    sequence = info.Range.ToString();
                }
            }
            else if (info.ParentSimpleField != null)
            {
                sequence = info.ParentSimpleField.Instruction.ToString();
            }

            if (sequence != null)
            {
                string unsupportedFieldcode = null;
                DOCXFieldCodeNames wellknownCode;
                bool hasWellknownCode = false;
                foreach (Match match in regexField.Matches(sequence))
                {
                    // The code word is upper-cased because Enum.TryParse matches names
                    // case-sensitively here.
                    var codeGroup = match.Groups[codeGroupName];
                    if (codeGroup.Success)
                    {
                        // INCLUDEPICTURE fields are only marked for removal on export. TOC, INDEX
                        // and INCLUDETEXT start a skip. INDEXENTRY receives an id. DOCPROPERTY is
                        // a candidate database variable only when not exporting.
                        if (Enum.TryParse(codeGroup.Value.ToUpper(), out wellknownCode))
                        {
                            hasWellknownCode = true;
                            info.Code = wellknownCode;
                            if (info.Code == DOCXFieldCodeNames.SET)
                            {
                                info.IsSFDocVariable = true;
                            }
                            else if (info.Code == DOCXFieldCodeNames.INCLUDEPICTURE)
                            {
                                // Bilder-Felder werden beim Export entfernt
                                info.isMarkedForRemoval = data.IsExport;
                            }
                            if (info.Code == DOCXFieldCodeNames.TOC || info.Code == DOCXFieldCodeNames.INDEX || info.Code == DOCXFieldCodeNames.INCLUDETEXT)
                            {
                                InfoCausesSkip(info, data);
                            }
                            else if (info.Code == DOCXFieldCodeNames.INDEXENTRY)
                            {
                                info.MarkIndexEntry(data);
                            }
                            else if (info.Code == DOCXFieldCodeNames.DOCPROPERTY && !data.IsExport)
                            {
                                info.IsSFDbVariable = true;
                            }
                            // A code match carries no value or format group, so the loop goes
                            // straight to the next token.
                            continue;
                        }
                        // An unknown code stops tokenizing, so such a field keeps no values.
                        unsupportedFieldcode = codeGroup.Value;
                        break;
                    }


                    // The alternatives are exclusive, so at most one of the four groups succeeds
                    // for a token.
                    foreach (var groupKey in oGroup.Keys)
                    {
                        var group = oGroup[groupKey];
                        var mGroup = SharedExtensions.Groups(match, group);
                        if (mGroup.Success)
                        {
                            if (groupKey % 2 == 0 || info.CanTreatFormatAsValue(group))
                            {
                                //Value gefunden!
                                info.values.Add(mGroup.Value);
                                string token;
                                // A quoted value keeps its quotes around the placeholder, so
                                // re-rendering restores them.
                                if (group == OGroup.value1)
                                {
                                    token = '"' + valuePlaceholder + '"';
                                }
                                else
                                {
                                    token = valuePlaceholder;
                                }
                                info.valueAndFormatTokens.Add(token);
                            }
                            else
                            {
                                info.valueAndFormatTokens.Add(mGroup.Value);
                            }
                        }
                    }

                }

                // The SET and DOCPROPERTY checks are skipped inside modules, so those flags stay
                // as parsing set them.
                if (string.IsNullOrEmpty(unsupportedFieldcode))
                {
                    if (info.IsSFDocVariable && !data.IsModule)
                    {
                        InitSFDocVariable(data, info);
                    }
                    else if (info.IsSFDbVariable && !data.IsModule)
                    {
                        IsValidSFVariable(data, info);
                    }
                    else if (info.Code == DOCXFieldCodeNames.INCLUDEPICTURE)
                    {
                        // Holds the picture source until InitRun sees this field's End and clears
                        // it.
                        data.IncludePictureUri = info.values.FirstOrDefault();
                    }
                    else if (info.Code == DOCXFieldCodeNames.INCLUDETEXT)
                    {
                        // An INCLUDETEXT that data.InitModule accepts becomes a module. Otherwise
                        // it is marked for removal, and under SaveCorrections it also starts a
                        // skip and records a correction error.
                        if (data.InitModule(info))
                        {
                            info.IsModule = true;
                        }
                        else
                        {
                            // Problem: HyXComp-Feld. War nicht in gcc-Response und damit null. Deshalb kann nicht übersetzt werden.
                            if (data.DOCXMode.HasFlag(OfficeMainInterface.Mode.SaveCorrections))
                            {
                                SetModuleCorrectionError(info, data);
                            }

                            // Feld wird für die Übersetzung (Export) aber entfernt!
                            info.isMarkedForRemoval = true;
                        }
                    }
                }
                else
                {
                    // Only removal is marked, not complete removal, so RemoveIfMarked deletes just
                    // the Range runs (or whipes the SimpleField), keeping any result runs of a
                    // complex field.
                    Console.WriteLine("DOCXUNSUPPORTED: Unknown fieldcode: {0}", unsupportedFieldcode);
                    data.Warnings.Add(DOCXWarningKind.UnsupportedField);
                    info.isMarkedForRemoval = true;
                    info.isMarkedForCompleteRemoval = false;
                }
                // Once set, later FieldChars of this complex field no longer re-parse it.
                if (hasWellknownCode && info.Range != null)
                {
                    info.Range.MatchSucceeded = true;
                }
            }
        }

        /// <summary>
        /// True only for format2 switches of codes listed in treatingFormatAsValue.
        /// </summary>
        private bool CanTreatFormatAsValue(OGroup groupIdentifier)
        {
            return treatingFormatAsValue.Contains(Code) && groupIdentifier == OGroup.format2;
        }

        /// <summary>
        /// Starts a skip, records the error in data, and flags every run attached to the field so
        /// far.
        /// </summary>
        private static void SetModuleCorrectionError(DOCXFieldInfo info, DOCXRunDataContainer data)
        {
            InfoCausesSkip(info, data);
            data.SetModuleCorrectionError();
            info.Runs.ForEach(run => run.HasCorrectionError = true);
        }

        /// <summary>
        /// Only the first skipping field becomes data.InfoCausingSkip, so a nested skipping field
        /// cannot replace it. InitRun clears it at that field's End.
        /// </summary>
        private static void InfoCausesSkip(DOCXFieldInfo info, DOCXRunDataContainer data)
        {
            info.CausesSkip = true;
            if (data.InfoCausingSkip == null)
            {
                data.InfoCausingSkip = info;
            }
        }

        /// <summary>
        /// Needs an anchor element to carry the id: the SimpleField, or else the Begin FieldChar of
        /// the Range. Without one it throws.
        /// </summary>
        private void MarkIndexEntry(DOCXRunDataContainer data)
        {
            var fieldchar = ParentSimpleField as OpenXmlElement ?? Range?.GetBeginFieldChar();
            if (fieldchar == null)
            {
                Console.WriteLine("IndexEntry Field: could not find FieldChar(Begin) or SimpleField");
                throw new DOCXException();
            }

            // When not exporting, a fresh id is taken by decrementing: LastIndexEntryId 0 gives
            // -1, the next entry -2. The id is written as an attribute on the anchor and queued as
            // unassigned.
            if (!data.IsExport)
            {
                data.LastIndexEntryId -= 1;
                IndexEntryId = data.LastIndexEntryId;
                SetIndexEntryAttribute(fieldchar);
                HasIndexEntryId = true;

                // Wichtig sind diese Werte extra, da unassignedIndexEntryIds an anderer Stelle geleert wird
                data.UnassignedIndexEntryIds.Add(IndexEntryId.ToString());
            }
            else
            {
                int indexEntryId = 0;

                // On export, HasIndexEntryId is true only when the attribute exists and parses as
                // an int; otherwise IndexEntryId stays 0.
                string maybeIndexEntryId = ContentControlExtensions.GetExtendedXmlAttribute(fieldchar, SFDocVariableType.IndexEntryId.ToString());
                if ((HasIndexEntryId = maybeIndexEntryId != null && int.TryParse(maybeIndexEntryId, out indexEntryId)))
                {
                    IndexEntryId = indexEntryId;
                }
            }
        }

        private void SetIndexEntryAttribute(OpenXmlElement targetElement)
        {
            ContentControlExtensions.SetAttribute(targetElement, SFDocVariableType.IndexEntryId.ToString(), IndexEntryId.ToString());
        }

        /// <summary>
        /// SET and SIMPLE fields add nothing to the span. Other fields set a reference, a hyperlink
        /// URL, a generic field placeholder with code and value, or a variable placeholder.
        /// </summary>
        public void ApplyToSpan(SFSpan span, List<KeyValuePair<int, DOCXFieldInfoBuffer>> refBuffer)
        {
            if (
                Code != DOCXFieldCodeNames.SET &&
                Code != DOCXFieldCodeNames.SIMPLE)
            {
                if (DOCXFieldInfoBuffer.IsRefFieldCode(Code))
                {
                    refBuffer.ApplyRefToSpan(span, this);
                }
                else if (Code == DOCXFieldCodeNames.HYPERLINK)
                {
                    string url;
                    // One value is the URL. Two or more become first#second, and later values are
                    // ignored. With no values the span is left unchanged.
                    if (values.Count == 1)
                    {
                        url = values.First();
                    }
                    else if (values.Count > 1)
                    {
                        url = values[0] + '#' + values[1];
                    }
                    else
                    {
                        return;
                    }
                    span.HyperlinkUrl = url;
                }
                else if (Code != DOCXFieldCodeNames.INCLUDETEXT && !IsSFDbVariable)
                {
                    // INCLUDETEXT and database-variable fields are excluded here, so they do not
                    // get the generic field placeholder.
                    span.FieldCode = Code.ToString();
                    span.FieldValue = Value;
                    span.Text = "###field###";
                }

                // Only DOCPROPERTY fields that passed IsValidSFVariable reach this point with the
                // flag set; they replace the text with a variable placeholder.
                if (Code == DOCXFieldCodeNames.DOCPROPERTY && IsSFDbVariable)
                {
                    span.Text = "###var###";
                    span.VariableName = DbVariableName;
                }
            }
        }

        // Stellt sicher, dass nur Felder gelöscht werden, deren Inhalt bereits jetzt in der Übersetzungsmaske vorliegt!
        public static void WhipeKnownFieldsBeforeOutput(DOCXRun docxRun)
        {
            // Iterates a snapshot, because RemoveFromRuns edits docxRun.FieldInfo during the loop.
            // SET variables, SIMPLE, modules, TOC and index entries without an id are kept. Every
            // other field is detached from its runs and deleted from the document.
            foreach (var info in docxRun.FieldInfo.ToArray())
            {
                if (info.IsSFDocVariable || info.Code == DOCXFieldCodeNames.SIMPLE || info.IsModule
                    || info.Code == DOCXFieldCodeNames.TOC || (info.Code == DOCXFieldCodeNames.INDEXENTRY && !info.HasIndexEntryId))
                {
                    continue;
                }
                else if (info.ParentSimpleField != null)
                {
                    info.RemoveFromRuns();

                    info.ParentSimpleField.Whipe();
                }
                else
                {
                    info.RemoveFromRuns();

                    // All runs of the Range are removed, including FieldChar and FieldCode runs.
                    foreach (var run in info.Range.Runs)
                    {
                        run.Run.TryRemove();
                    }
                }
            }
        }

        /// <summary>
        /// Compares the first code group's text with Code's enum name exactly, without the
        /// upper-casing ParseInfo applies.
        /// </summary>
        static bool InfoIsMatch(DOCXFieldInfo info, MatchCollection matches)
        {
            var codeMatch = matches.OfType<Match>().FirstOrDefault(match => match.Groups[codeGroupName].Success);
            return codeMatch != null && codeMatch.Groups[codeGroupName].Value == info.Code.ToString();
        }

        /// <summary>
        /// Rebuilds a field around affectedRuns from span data. It updates firstAffectedElement and
        /// lastAffectedElement to the new outer bounds, so callers see the whole inserted field.
        /// Index entries passed as bookmark ids are added even when there are no affected runs.
        /// </summary>
        internal static void ApplyFieldToRuns(SFSpan span, List<Run> affectedRuns, DOCXRunDataContainer data, MoveIdsContainer bookmarkIds, ref OpenXmlElement firstAffectedElement, ref OpenXmlElement lastAffectedElement)
        {
            // code is only read after ValidateCodeOfSpan has succeeded, which overwrites it.
            DOCXFieldCodeNames code = DOCXFieldCodeNames.HYPERLINK;

            bool simpleField = false;
            bool complexField = false;
            bool fieldIsBySF = false;

            if (affectedRuns.Count > 0)
            {
                // Feld wieder einfügen
                string value = span.FieldValue;
                DOCXFieldInfo info = null;
                // A span with XRefId is always rebuilt as a complex field from the info stored in
                // RefBuffer.
                if (span.XRefId > 0)
                {
                    var x = data.RefBuffer.GetRefBackFromSpan(span);
                    info = x.FieldInfo;
                    fieldIsBySF = true; //REF Werte ausschliesslich durch SF einfuegen
                }
                else if (ValidateCodeOfSpan(span, ref code))
                {
                    info = data.RefBuffer.GetBack(code);

                    // Only PAGEREF becomes a SimpleField; any other valid code is rebuilt as a
                    // complex field.
                    if (codesWithSimpleOutput.Contains(code))
                    {
                        simpleField = true;
                    }
                    else
                    {
                        complexField = true;
                    }
                }
                else if (!string.IsNullOrEmpty(span.VariableName))
                {
                    // A variable span becomes a DOCPROPERTY field whose single value is the
                    // prefixed variable name, so IsValidSFVariable would recognize it again on a
                    // later parse.
                    info = new DOCXFieldInfo
                    {
                        DbVariableName = span.VariableName,
                        IsSFDbVariable = true,
                        Code = DOCXFieldCodeNames.DOCPROPERTY
                    };
                    info.ParseValue(DOCXVariables.AddSingleFeederPrefix(span.VariableName));
                    complexField = true;
                }


                // When RefBuffer holds no info for the code, the field is rebuilt only from the
                // span's code and value.
                if (info == null && (simpleField || complexField))
                {
                    info = new DOCXFieldInfo { Code = code };
                    info.ParseValue(value);
                }

                // The result: Begin before the first element, code and Separate right after Begin,
                // End after the last element. The affected runs become the field result.
                if (complexField || fieldIsBySF) // fieldIsBySF > XRef Felder
                {
                    // sehr komplexes Feld
                    Run fieldChar_Begin = NewRunWithFieldChar(FieldCharValues.Begin);
                    // The first bound moves to the new Begin run so that later insertions go
                    // outside the field.
                    firstAffectedElement = firstAffectedElement.TryInsertBeforeSelf(fieldChar_Begin);

                    OpenXmlElement fieldCodeElement = firstAffectedElement.TryInsertAfterSelf(info.AsNewRunWithFieldCode());

                    fieldCodeElement.TryInsertAfterSelf(NewRunWithFieldChar(FieldCharValues.Separate));

                    lastAffectedElement = lastAffectedElement.TryInsertAfterSelf(NewRunWithFieldChar(FieldCharValues.End));
                }
                else if (simpleField)
                {
                    // The insertion point is remembered before the runs are removed: the previous
                    // sibling, or else the parent when the first element is a first child.
                    var parent = firstAffectedElement.PreviousSibling() as OpenXmlElement;
                    OpenXmlElement nextElement = null;
                    if (parent == null)
                    {
                        nextElement = firstAffectedElement.Parent;
                    }
                    // The runs are detached and then re-parented inside the new SimpleField, which
                    // both bounds then point to.
                    affectedRuns.ForEach(run => run.TryRemove());

                    if (parent != null)
                    {
                        firstAffectedElement = lastAffectedElement = parent.TryInsertAfterSelf(info.AsSimpleFieldWithChildren(affectedRuns));
                    }
                    else if (nextElement != null)
                    {
                        firstAffectedElement = lastAffectedElement = nextElement.PrependChild(info.AsSimpleFieldWithChildren(affectedRuns));
                    }
                }

                // Marked as written back.
                if (info != null)
                {
                    info.OutputDone = true;
                }
            }

            // IndexEntry kann auch als "Bookmark" übergeben werden
            ApplyIndexEntryFields(data.BookmarkBuffer, bookmarkIds, ref firstAffectedElement, ref lastAffectedElement);
        }

        /// <summary>
        /// The ref parameters are copied to locals because lambdas cannot capture ref parameters,
        /// and the results are copied back afterwards.
        /// </summary>
        static void ApplyIndexEntryFields(List<KeyValuePair<int, string>> bookmarkBuffer, MoveIdsContainer bookmarkIds, ref OpenXmlElement firstAffectedElement, ref OpenXmlElement lastAffectedElement)
        {
            if (bookmarkIds != null)
            {
                // Left ids go before the current first element and right ids after the current
                // last one, each insertion widening the bounds.
                OpenXmlElement first = firstAffectedElement;
                OpenXmlElement last = lastAffectedElement;
                bookmarkIds.IdsLeft.ForEach(id => ApplyIndexEntryField(id, bookmarkBuffer, true, ref first, ref last));
                bookmarkIds.IdsRight.ForEach(id => ApplyIndexEntryField(id, bookmarkBuffer, false, ref first, ref last));
                firstAffectedElement = first;
                lastAffectedElement = last;
            }
        }

        /// <summary>
        /// moveId is 1-based, so moveId 1 reads bookmarkBuffer[0]. Only negative keys, the ids
        /// MarkIndexEntry hands out, produce an index entry field.
        /// </summary>
        static void ApplyIndexEntryField(int moveId, List<KeyValuePair<int, string>> bookmarkBuffer, bool left, ref OpenXmlElement firstAffectedElement, ref OpenXmlElement lastAffectedElement)
        {
            int index = moveId - 1;
            if (index < bookmarkBuffer.Count)
            {
                var bookmark = bookmarkBuffer[index];
                if (bookmark.Key < 0)
                {
                    OpenXmlElement runElement = NewRunWithFieldChar(FieldCharValues.Begin, false);
                    // On the left, the Begin run becomes the new first bound and the code and End
                    // runs follow it, all still before the old first element. On the right, the
                    // last bound moves to the End run.
                    if (left)
                    {
                        firstAffectedElement = firstAffectedElement.TryInsertBeforeSelf(runElement);
                    }
                    else
                    {
                        lastAffectedElement = lastAffectedElement.TryInsertAfterSelf(runElement);
                    }

                    DOCXFieldInfo info = new DOCXFieldInfo { Code = DOCXFieldCodeNames.INDEXENTRY, values = bookmark.Value.GetList(), IndexEntryId = bookmark.Key, HasIndexEntryId = true };
                    info.SetIndexEntryAttribute(runElement.GetFirstChild<FieldChar>());


                    runElement = runElement.TryInsertAfterSelf(info.AsNewRunWithFieldCode());
                    runElement = runElement.TryInsertAfterSelf(NewRunWithFieldChar(FieldCharValues.End, false));
                    if (!left)
                    {
                        lastAffectedElement = runElement;
                    }
                }
            }
            else
            {
                // A moveId past the buffer's end is only reported; nothing is inserted.
                Console.WriteLine("Could not create IndexEntry : There are more index entries in Word than referenced in translation unit");
            }
        }


        /// <summary>
        /// True only for a non-empty, case-sensitive enum name other than SIMPLE; code receives the
        /// parsed value.
        /// </summary>
        static bool ValidateCodeOfSpan(SFSpan span, ref DOCXFieldCodeNames code)
        {
            return !string.IsNullOrEmpty(span.FieldCode)
                && Enum.TryParse(span.FieldCode, out code)
                && code != DOCXFieldCodeNames.SIMPLE;
        }

        /// <summary>
        /// dirty=true sets the FieldChar's dirty attribute, which asks Word to recalculate the
        /// field. Index entry and SF id fields pass false.
        /// </summary>
        static Run NewRunWithFieldChar(FieldCharValues type, bool dirty = true)
        {
            return new Run(new FieldChar { FieldCharType = type, Dirty = dirty });
        }

        /// <summary>
        /// Run properties are placed before the FieldCode because Open XML requires them as a run's
        /// first child.
        /// </summary>
        public Run AsNewRunWithFieldCode(string color = null)
        {

            bool hasColor = !string.IsNullOrEmpty(color);
            // Without a color, the run is created with the FieldCode only.
            RunProperties props = hasColor ? new RunProperties(new Color { Val = color }) : null;
            FieldCode fieldCode = new FieldCode();
            FormatFieldText(fieldCode);
            return hasColor ? new Run(new OpenXmlElement[] { props, fieldCode }) : new Run(fieldCode);
        }


        /// <summary>
        /// The new SimpleField wraps the given elements and is marked dirty; its instruction comes
        /// from FormatFieldText.
        /// </summary>
        SimpleField AsSimpleFieldWithChildren(IEnumerable<OpenXmlElement> children)
        {
            var simpleField = new SimpleField(children);
            simpleField.Dirty = true;
            FormatFieldText(simpleField);
            return simpleField;
        }

        /// <summary>
        /// Renders the instruction in one of three ways. A fixed pattern is used when the code has
        /// one. Otherwise the token list is used when its placeholders match the value count one to
        /// one. As a last resort, the code and Value are joined by a space.
        /// </summary>
        private void FormatFieldText(OpenXmlElement target)
        {
            string text;
            // Selects the with-value pattern (1) or the no-value pattern (0).
            int index = !HasValue ? 0 : 1;

            string pattern = null;

            //Falls Pattern mit vorhandenem Wert: es gibt maximal ein Pattern je Code.
            if (PatternsSimple.ContainsKey(Code))
            {
                pattern = PatternsSimple[Code][index];
            }
            else if (Patterns.ContainsKey(Code))
            {
                pattern = Patterns[Code][index];
            }

            if (pattern != null)
            {
                // Example: patternMergeWithValue puts the code in {0} and the joined values in
                // {1}, so PAGEREF with value "_Ref1" gives " PAGEREF _Ref1  \* MERGEFORMAT ".
                text = string.Format(pattern, Code, Value);
            }
            else if (valueAndFormatTokens != null && valueAndFormatTokens.Count > 0 && values.Count == valueAndFormatTokens.Count(v => v != null && v.Contains(valuePlaceholder)))
            {
                replacementIndex = 0;
                text = string.Format(" {0} {1} ", Code, string.Join(" ", valueAndFormatTokens.Select(token => ReplaceTokenWithNextValue(token)).ToArray()));
            }

            else
            {
                // Used for example after ChangeValue leaves one value while the token list still
                // holds two placeholders.
                text = string.Join(" ", Code.ToString(), Value);
            }
            target.ApplyText(text);
        }

        int replacementIndex;
        /// <summary>
        /// Fills the next placeholder with the next value and advances replacementIndex. A
        /// placeholder without a value left becomes empty; tokens without a placeholder pass
        /// through unchanged.
        /// </summary>
        private string ReplaceTokenWithNextValue(string token)
        {
            if (token != null && token.Contains(valuePlaceholder))
            {
                if (values.Count > replacementIndex)
                {
                    return token.Replace(valuePlaceholder, values[replacementIndex++]);
                }
                else
                {
                    return string.Empty;
                }
            }
            else
            {
                return token;
            }
        }

        internal static readonly DOCXFieldInfoComparer Comparer = new DOCXFieldInfoComparer();

        /// <summary>
        /// isMarkedForRemoval requests removal of the field's own parts; adding
        /// isMarkedForCompleteRemoval extends it to the whole field, including result runs or the
        /// entire SimpleField.
        /// </summary>
        bool isMarkedForRemoval = false,
                isMarkedForCompleteRemoval = false;

        /// <summary>
        /// Marks the field for complete removal and acts on it immediately.
        /// </summary>
        internal void Remove()
        {
            isMarkedForCompleteRemoval = isMarkedForRemoval = true;
            RemoveIfMarked();
        }

        /// <summary>
        /// Both flags are reset at the end, so a second call does nothing until the field is marked
        /// again.
        /// </summary>
        internal void RemoveIfMarked()
        {
            // For a SimpleField, complete removal deletes the element; otherwise it is whiped.
            if (isMarkedForRemoval && ParentSimpleField != null)
            {
                if (isMarkedForCompleteRemoval)
                {
                    ParentSimpleField.TryRemove();
                }
                else
                {
                    ParentSimpleField.Whipe();
                }
            }
            else if (isMarkedForRemoval
                && Runs != null
                && Range != null)
            {
                // For a complex field, complete removal deletes every run in Runs, including
                // results; otherwise only the runs held by Range are deleted.
                if (isMarkedForCompleteRemoval)
                {
                    Runs.ForEach(run => run.Run.TryRemove());
                }
                else
                {
                    Range.Runs.ForEach(run => run.Run.TryRemove());
                }
            }

            // In beiden Fällen werden hier alle Entfernungs-Markierungen wieder zurückgesetzt!
            isMarkedForRemoval = false;
            isMarkedForCompleteRemoval = false;
        }

        /// <summary>
        /// Color for the field code run of each SF id type; types missing from this map get an
        /// uncolored run.
        /// </summary>
        static readonly Dictionary<SFDocVariableType, string> FieldVariableColors = new Dictionary<SFDocVariableType, string> {
            {SFDocVariableType.ParagraphId, "#7CAE0D"},
            {SFDocVariableType.TransUnitId, "#013B69"},
            {SFDocVariableType.TransUnitIdOrigin, "#013B69" }
        };

        public enum InsertFieldRunMethod
        {
            BeforeAnchorReturnFirstRun,
            AfterAnchorReturnLastRun
        }

        /// <summary>
        /// Inserts a complete SET field: Begin, colored FieldCode, Separate, a result run with the
        /// value as text, and End. Before-mode returns the Begin run and after-mode returns the End
        /// run. Nothing is inserted and null is returned when value is null or the anchor is
        /// neither a Run or SimpleField with a parent nor a Paragraph.
        /// </summary>
        public static Run InsertSFIdFieldRuns(OpenXmlElement anchor, SFDocVariableType type, object value, InsertFieldRunMethod method = InsertFieldRunMethod.BeforeAnchorReturnFirstRun)
        {
            Run returnRun = null, lastRun = null;
            if (value != null)
            {
                if ((anchor is Run || anchor is SimpleField) && anchor.Parent != null || anchor is Paragraph)
                {
                    string color;
                    if (!FieldVariableColors.TryGetValue(type, out color))
                    {
                        color = null;
                    }
                    // Two placeholder tokens make FormatFieldText use the token path, so type
                    // TransUnitId with value 123 renders " SET TransUnitId 123 ".
                    DOCXFieldInfo info = new DOCXFieldInfo { Code = DOCXFieldCodeNames.SET };
                    info.values.Add(type.ToString());
                    info.values.Add(value.ToString());
                    info.valueAndFormatTokens.Add(valuePlaceholder);
                    info.valueAndFormatTokens.Add(valuePlaceholder);


                    // For a Paragraph, the Begin run becomes its first child regardless of method.
                    if (anchor is Paragraph)
                    {
                        returnRun = anchor.PrependChild(NewRunWithFieldChar(FieldCharValues.Begin, false));
                    }
                    else
                    {
                        lastRun = NewRunWithFieldChar(FieldCharValues.Begin, false);
                        if (method == InsertFieldRunMethod.BeforeAnchorReturnFirstRun)
                        {
                            returnRun = anchor.InsertBeforeSelf(lastRun);
                        }
                        else
                        {
                            returnRun = anchor.InsertAfterSelf(lastRun);
                        }
                    }
                    // Each insertion chains after the previous run, keeping the five runs
                    // contiguous in order.
                    lastRun = returnRun.InsertAfterSelf(info.AsNewRunWithFieldCode(color));
                    lastRun = lastRun.InsertAfterSelf(NewRunWithFieldChar(FieldCharValues.Separate, false));
                    lastRun = lastRun.InsertAfterSelf(new Run(new Text(value.ToString())));
                    lastRun = lastRun.InsertAfterSelf(NewRunWithFieldChar(FieldCharValues.End, false));
                }
            }
            // In after-mode the End run is returned, so the caller can keep appending after the
            // whole field.
            if (method == InsertFieldRunMethod.AfterAnchorReturnLastRun)
            {
                returnRun = lastRun;
            }
            return returnRun;
        }

        /// <summary>
        /// Returns the Range's start and end, the SimpleField for both bounds, or null for both
        /// when the field has neither.
        /// </summary>
        internal void GetFirstAndLastElement(out OpenXmlElement firstAffectedElement, out OpenXmlElement lastAffectedElement)
        {
            if (Range != null)
            {
                Range.GetStartAndEnd(out firstAffectedElement, out lastAffectedElement);
            }
            else if (ParentSimpleField != null)
            {
                firstAffectedElement = ParentSimpleField;
                lastAffectedElement = ParentSimpleField;
            }
            else
            {
                firstAffectedElement = null;
                lastAffectedElement = null;
            }
        }

        /// <summary>
        /// Member order matters: even values are value groups and odd values are format groups,
        /// which ParseInfo tests with groupKey % 2.
        /// </summary>
        private enum OGroup
        {
            value1,
            format1,
            value2,
            format2
        }
    }
}
