/*
 * Turns dictionaries of string-convertible values, keyed by attribute enums, into Telerik
 * rich-text style objects, then wires those objects together by name. BuildStyleObject picks a
 * branch from its two generic type arguments. The StyleDefinition, ListSerializationData,
 * ListStyle and ListLevelStyle branches create a new object, while the paragraph, span, table,
 * cell and row branches write into the object passed as additionalValue. The definition and
 * ListStyle branches call back into BuildStyleObject for their nested dictionaries.
 * LinkStyleDefinitions turns LinkedStyleName and BasedOnName strings into references within one
 * list, and CreateMissingSpanStyles reads those references, so it needs linking to have run first.
 * Otherwise paragraph styles that only name a linked style look unlinked.
 * GetLinkedStyleNamesParagraphToCharacter reads the resulting paragraph-to-character links back as
 * a name map.
 */
using SharedControls;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Telerik.Windows.Documents.Layout;
using Telerik.Windows.Documents.Model;
using Telerik.Windows.Documents.Model.Styles;
using Telerik.Windows.Documents.Model.Themes;
using Telerik.Windows.Documents.UI.TextDecorations.DecorationProviders;

namespace SingleFeeder
{
    /// <summary>
    /// Holds no instance state and every member is static, so the converter field is the only data
    /// shared between calls.
    /// </summary>
    public class StyleBuilder
    {
        /// <summary>
        /// One converter is shared statically. The getter recreates it only if the field has been
        /// cleared.
        /// </summary>
        static System.Drawing.ColorConverter _dColorConverter = new System.Drawing.ColorConverter();
        /// <summary>
        /// testColor reads the converter through this property rather than the field, so a cleared
        /// field is rebuilt before use.
        /// </summary>
        public static System.Drawing.ColorConverter DColorConverter
        {
            get
            {
                if (_dColorConverter == null)
                {
                    _dColorConverter = new System.Drawing.ColorConverter();
                }
                return _dColorConverter;
            }
        }

        /// <summary>
        /// This overload passes no target object. It therefore only suits the branches that create
        /// their own result: StyleDefinition, ListSerializationData, ListStyle and ListLevelStyle.
        /// </summary>
        public static TOut BuildStyleObject<TOut, TIn>(Dictionary<TIn, object> values)
        {
            // With null here, every "additionalValue is" test in BuildStyleObject fails. Asking
            // this overload for ParagraphProperties, SpanProperties or any table type therefore
            // returns null without reading values.
            return BuildStyleObject<TOut, TIn>(values, null);
        }

        /// <summary>
        /// Returns false when the converter throws for the string, and true when it parses as a
        /// System.Drawing color.
        /// </summary>
        static private bool testColor(string theColor)
        {
            bool toReturn = true;
            try
            {
                // The converted color is not kept. Only whether the call throws decides the
                // result.
                var rawColor = (System.Drawing.Color)DColorConverter.ConvertFromInvariantString(theColor);
            }
            catch
            {
                // The bare catch turns any exception type from the converter into false.
                toReturn = false;
            }
            return toReturn;
        }
        /// <summary>
        /// Every branch follows one pattern. It enumerates the keys, turns each key into text with
        /// ToString, and parses that text as the branch's attribute enum. It then reads the value's
        /// ToString and converts it for the matching property. Because keys are matched by name, a
        /// key from the right enum always parses back, and keys whose names fit no attribute are
        /// skipped. Nested dictionaries and the Levels list are the exceptions: they are cast from
        /// values[key] directly rather than read as text.
        /// </summary>
        public static TOut BuildStyleObject<TOut, TIn>(Dictionary<TIn, object> values, object additionalValue)
        {
            // This dispatches on the pair of output type and key type. A pair that matches no
            // branch, or a branch that does not return, falls through to default(TOut), which is
            // null for these reference types.
            if (typeof(TOut) == typeof(StyleDefinition) && typeof(TIn) == typeof(StyleDefAttribute))
            {
                // StyleType's default is only a placeholder for the out parameter, and
                // Enum.TryParse overwrites it. The parse is case-sensitive, so a Type of
                // "Paragraph" builds a definition while "paragraph" makes the branch return null.
                // A numeric string also parses, even one that names no StyleType member.
                var style = default(StyleType);
                // The Type key is produced by converting the enum member to TIn. This only works
                // because this branch has already checked that TIn is StyleDefAttribute.
                TIn type = (TIn)Convert.ChangeType(StyleDefAttribute.Type, typeof(TIn));
                // A StyleDefinition is built only when a Type entry exists and names a StyleType.
                // Otherwise the whole dictionary is ignored and null is returned.
                if (values.ContainsKey(type) && Enum.TryParse(values[type].ToString(), out style))
                {
                    // The type is fixed by this constructor. The loop below still meets the Type
                    // key, but the switch has no case for it, so that entry is turned into text
                    // and then changes nothing.
                    var def = new StyleDefinition(style);

                    // Keys that do not parse as StyleDefAttribute are skipped silently. Values are
                    // read through ToString, so a null value throws.
                    foreach (var keys in values.Keys)
                    {
                        TIn key = keys;
                        StyleDefAttribute atr;
                        // For a StyleDefAttribute key, ToString yields the member name, for
                        // example "DisplayName", and TryParse maps it straight back to the same
                        // member.
                        if (Enum.TryParse(key.ToString(), out atr))
                        {
                            // The value is turned into text before the switch for every key,
                            // including the nested property entries. Their cases ignore this
                            // string and cast values[key] instead, but the ToString call still
                            // runs on them.
                            var value = values[key].ToString();
                            switch (atr)
                            {
                                case StyleDefAttribute.DisplayName:
                                    // Each setter is called only when the value differs, which
                                    // avoids redundant property-change work on the definition.
                                    if (def.DisplayName != value)
                                    {
                                        def.DisplayName = value;
                                    }
                                    break;
                                case StyleDefAttribute.IsCustom:
                                    // A value that does not parse as a bool leaves the flag at its
                                    // current value rather than setting it to false.
                                    bool blnCustom = false;
                                    // bool.TryParse ignores letter case and surrounding white
                                    // space, so "True" and " false " parse. "1" or "yes" fail and
                                    // keep the flag unchanged.
                                    if (bool.TryParse(value, out blnCustom))
                                    {
                                        if (def.IsCustom != blnCustom)
                                        {
                                            def.IsCustom = blnCustom;
                                        }
                                    }
                                    break;
                                // Uses the same parse rule as IsCustom: "True" or "false" set the
                                // flag, and unreadable text leaves the definition's IsDefault as
                                // it was.
                                case StyleDefAttribute.IsDefault:
                                    bool blnDefault = false;
                                    if (bool.TryParse(value, out blnDefault))
                                    {
                                        if (def.IsDefault != blnDefault)
                                        {
                                            def.IsDefault = blnDefault;
                                        }
                                    }
                                    break;
                                case StyleDefAttribute.IsPrimary:
                                    bool blnPrimary = false;
                                    if (bool.TryParse(value, out blnPrimary))
                                    {
                                        if (def.IsPrimary != blnPrimary)
                                        {
                                            def.IsPrimary = blnPrimary;
                                        }
                                    }
                                    break;
                                // Name is the value that LinkStyleDefinitions compares other
                                // definitions' LinkedStyleName and BasedOnName against.
                                // CreateMissingSpanStyles also derives a generated character
                                // style's name from it. Changing it therefore changes which links
                                // resolve and what generated styles are called.
                                case StyleDefAttribute.Name:
                                    if (def.Name != value)
                                    {
                                        def.Name = value;
                                    }
                                    break;
                                // NextStyleName is kept only as text. LinkStyleDefinitions
                                // resolves LinkedStyleName and BasedOnName but never this one.
                                case StyleDefAttribute.NextStyleName:
                                    if (def.NextStyleName != value)
                                    {
                                        def.NextStyleName = value;
                                    }
                                    break;
                                case StyleDefAttribute.ParagraphProperties:
                                    // Nested property dictionaries are written into the property
                                    // objects the new definition already owns. No new object is
                                    // assigned, and the return value is discarded. A value of any
                                    // other dictionary type throws InvalidCastException.
                                    BuildStyleObject<ParagraphProperties, ParagraphStyleAttribute>((Dictionary<ParagraphStyleAttribute, object>)values[key], def.ParagraphProperties);
                                    break;
                                // The span branch catches its own failures, so a bad font or color
                                // inside this nested dictionary is logged there and the definition
                                // is still returned. The cast of values[key] happens here, outside
                                // that catch, so a value of the wrong dictionary type still throws
                                // out of this method.
                                case StyleDefAttribute.SpanProperties:
                                    BuildStyleObject<SpanProperties, SpanStyleAttribute>((Dictionary<SpanStyleAttribute, object>)values[key], def.SpanProperties);
                                    break;
                                case StyleDefAttribute.TableCellProperties:
                                    // The cell, table and row branches return null even after
                                    // filling their target. That is harmless here because the
                                    // result is discarded, and only the in-place writes to def's
                                    // own property objects matter.
                                    BuildStyleObject<TableCellProperties, TableCellStyleAttribute>((Dictionary<TableCellStyleAttribute, object>)values[key], def.TableCellProperties);
                                    break;
                                case StyleDefAttribute.TableProperties:
                                    BuildStyleObject<TableProperties, TableStyleAttribute>((Dictionary<TableStyleAttribute, object>)values[key], def.TableProperties);
                                    break;
                                case StyleDefAttribute.TableRowProperties:
                                    // The row branch handles only Height. Other row keys that
                                    // parse as TableRowStyleAttribute reach its switch and change
                                    // nothing.
                                    BuildStyleObject<TableRowProperties, TableRowStyleAttribute>((Dictionary<TableRowStyleAttribute, object>)values[key], def.TableRowProperties);
                                    break;
                                case StyleDefAttribute.UIPriority:
                                    // A priority that does not parse as an int is ignored, keeping
                                    // the definition's current UIPriority.
                                    int num = 0;
                                    // int.TryParse here uses the current culture and integer
                                    // style, so "10" and "-1" parse. "10.5" or "1,000" fail and
                                    // leave UIPriority as it was.
                                    if (int.TryParse(value, out num))
                                    {
                                        if (def.UIPriority != num)
                                        {
                                            def.UIPriority = num;
                                        }
                                    }
                                    break;
                                // Only the name is stored here. The LinkedStyle reference is set
                                // later by LinkStyleDefinitions, when another definition in the
                                // same list has this Name.
                                case StyleDefAttribute.LinkedStyleName:
                                    if (def.LinkedStyleName != value)
                                    {
                                        def.LinkedStyleName = value;
                                    }
                                    break;
                                // A stored stylesheet holds the name as BasedOnName (SFStylesheetElement), an imported style as BasedOn.
                                case StyleDefAttribute.BasedOnName:
                                case StyleDefAttribute.BasedOn:
                                    // Both keys write the same property. When one dictionary holds
                                    // both, the value from whichever key the enumeration reaches
                                    // last remains.
                                    if (def.BasedOnName != value)
                                    {
                                        def.BasedOnName = value;
                                    }
                                    break;
                            }

                        }
                    }
                    // Convert.ChangeType returns an object that is not IConvertible unchanged when
                    // its runtime type equals the requested type, and throws InvalidCastException
                    // otherwise. Here def was created as exactly StyleDefinition and TOut was
                    // checked to be StyleDefinition, so the call just hands def back typed as
                    // TOut.
                    return (TOut)Convert.ChangeType(def, typeof(TOut));
                }
            }
            else if (typeof(TOut) == typeof(ParagraphProperties) && typeof(TIn) == typeof(ParagraphStyleAttribute))
            {
                #region ParagraphProperties
                // For ParagraphProperties, additionalValue must be the instance to fill. Anything
                // else yields null and nothing is read.
                if (additionalValue is ParagraphProperties)
                {
                    // After the is test, as cannot yield null here, so props needs no null check
                    // below. It is the caller's own object and every write lands on it directly.
                    ParagraphProperties props = additionalValue as ParagraphProperties;

                    foreach (var keys in values.Keys)
                    {
                        TIn key = keys;
                        ParagraphStyleAttribute atr;
                        if (Enum.TryParse(key.ToString(), out atr))
                        {
                            // No try guards the paragraph branch. A null value throws
                            // NullReferenceException here and stops the fill, and attributes
                            // handled earlier stay written on the caller's object.
                            var value = values[key].ToString();
                            switch (atr)
                            {
                                case ParagraphStyleAttribute.AutomaticSpacingAfter:
                                    bool boolValue = false;
                                    if (bool.TryParse(value, out boolValue))
                                    {
                                        if (props.AutomaticSpacingAfter != boolValue)
                                        {
                                            props.AutomaticSpacingAfter = boolValue;
                                        }
                                    }
                                    break;
                                case ParagraphStyleAttribute.AutomaticSpacingBefore:
                                    bool boolValue1 = false;
                                    if (bool.TryParse(value, out boolValue1))
                                    {
                                        if (props.AutomaticSpacingBefore != boolValue1)
                                        {
                                            props.AutomaticSpacingBefore = boolValue1;
                                        }
                                    }
                                    break;
                                case ParagraphStyleAttribute.Background:
                                    // ColorConverter throws on an unrecognized color string. The
                                    // paragraph branch has no catch, so the exception leaves this
                                    // method and stops the remaining attributes.
                                    if (!props.Background.Equals((Color)ColorConverter.ConvertFromString(value)))
                                    {
                                        // This is WPF's System.Windows.Media.ColorConverter. It
                                        // accepts named colors such as "Red" and hex text such as
                                        // "#FF0000" or "#FFFF0000", both giving opaque red. The
                                        // string is parsed a second time for this assignment.
                                        props.Background = (Color)ColorConverter.ConvertFromString(value);
                                    }
                                    break;
                                case ParagraphStyleAttribute.FirstLineIndent:
                                    double first = 0;
                                    // Invariant culture means "1.5" is read as 1.5 whatever the
                                    // machine's locale. NumberStyles.Any also accepts thousands
                                    // separators and currency symbols.
                                    if (double.TryParse(value, NumberStyles.Any, CultureInfo.InvariantCulture, out first))
                                    {
                                        // Indents are compared with exact double equality. 1.5
                                        // against a current 1.5 skips the setter, while any tiny
                                        // difference counts as a change and is written.
                                        if (props.FirstLineIndent != first)
                                        {
                                            props.FirstLineIndent = first;
                                        }
                                    }
                                    break;
                                case ParagraphStyleAttribute.FlowDirection:
                                    // The WPF FlowDirection enum has LeftToRight and RightToLeft.
                                    // Enum.TryParse also accepts a numeric string such as "1", and
                                    // would accept a number that names no member.
                                    FlowDirection fd;
                                    if (Enum.TryParse(value, out fd))
                                    {
                                        if (!props.FlowDirection.Equals(fd))
                                        {
                                            props.FlowDirection = fd;
                                        }
                                    }
                                    break;
                                case ParagraphStyleAttribute.IsLineBreakingRuleEnabled:
                                    // boolValue is declared in an earlier case of this switch.
                                    // Switch cases share one scope, so it is reused here and reset
                                    // before parsing.
                                    boolValue = false;
                                    if (bool.TryParse(value, out boolValue))
                                    {
                                        if (props.IsLineBreakingRuleEnabled != boolValue)
                                        {
                                            props.IsLineBreakingRuleEnabled = boolValue;
                                        }
                                    }
                                    break;
                                case ParagraphStyleAttribute.KeepLines:
                                    boolValue = false;
                                    if (bool.TryParse(value, out boolValue))
                                    {
                                        if (props.KeepLines != boolValue)
                                        {
                                            props.KeepLines = boolValue;
                                        }
                                    }
                                    break;
                                case ParagraphStyleAttribute.LeftIndent:
                                    double left = 0;
                                    // Under NumberStyles.Any with invariant culture, "1,234.5"
                                    // reads as 1234.5, "1e2" as 100 and "(12)" as -12. This is
                                    // because Any allows thousands separators, exponents and
                                    // parentheses for negatives.
                                    if (double.TryParse(value, NumberStyles.Any, CultureInfo.InvariantCulture, out left))
                                    {
                                        if (props.LeftIndent != left)
                                        {
                                            props.LeftIndent = left;
                                        }
                                    }
                                    break;
                                case ParagraphStyleAttribute.LineSpacing:
                                    double ls = 0;
                                    if (double.TryParse(value, NumberStyles.Any, CultureInfo.InvariantCulture, out ls))
                                    {
                                        if (props.LineSpacing != ls)
                                        {
                                            props.LineSpacing = ls;
                                        }
                                    }
                                    break;
                                case ParagraphStyleAttribute.LineSpacingType:
                                    // LineSpacing and LineSpacingType are separate keys and are
                                    // applied independently. A dictionary holding only one of them
                                    // changes only that one property.
                                    LineSpacingType lt;
                                    if (Enum.TryParse(value, out lt))
                                    {
                                        if (!props.LineSpacingType.Equals(lt))
                                        {
                                            props.LineSpacingType = lt;
                                        }
                                    }
                                    break;
                                case ParagraphStyleAttribute.ListId:
                                    // ListId is stored as a plain integer. Nothing in this class
                                    // checks it against the ID of a ListStyle built by the
                                    // ListStyle branch.
                                    int num = 0;
                                    if (int.TryParse(value, out num))
                                    {
                                        if (props.ListId != num)
                                        {
                                            props.ListId = num;
                                        }
                                    }
                                    break;
                                case ParagraphStyleAttribute.ListLevel:
                                    // num comes from the ListId case's declaration, since switch
                                    // cases share one scope. TryParse always assigns it before it
                                    // is read.
                                    if (int.TryParse(value, out num))
                                    {
                                        if (props.ListLevel != num)
                                        {
                                            props.ListLevel = num;
                                        }
                                    }
                                    break;
                                case ParagraphStyleAttribute.OutlineLevel:
                                    if (int.TryParse(value, out num))
                                    {
                                        if (props.OutlineLevel != num)
                                        {
                                            props.OutlineLevel = num;
                                        }
                                    }
                                    break;
                                case ParagraphStyleAttribute.RightIndent:
                                    double right = 0;
                                    if (double.TryParse(value, NumberStyles.Any, CultureInfo.InvariantCulture, out right))
                                    {
                                        if (props.RightIndent != right)
                                        {
                                            props.RightIndent = right;
                                        }
                                    }
                                    break;
                                case ParagraphStyleAttribute.SpacingAfter:
                                    double after = 0;
                                    if (double.TryParse(value, NumberStyles.Any, CultureInfo.InvariantCulture, out after))
                                    {
                                        if (props.SpacingAfter != after)
                                        {
                                            props.SpacingAfter = after;
                                        }
                                    }
                                    break;
                                case ParagraphStyleAttribute.SpacingBefore:
                                    double before = 0;
                                    if (double.TryParse(value, NumberStyles.Any, CultureInfo.InvariantCulture, out before))
                                    {
                                        if (props.SpacingBefore != before)
                                        {
                                            props.SpacingBefore = before;
                                        }
                                    }
                                    break;
                                case ParagraphStyleAttribute.TextAlignment:
                                    RadTextAlignment rta;
                                    // Like every Enum.TryParse in this method, the alignment is
                                    // read case-sensitively by member name or number. A value with
                                    // the wrong letter case is ignored and the alignment stays as
                                    // it was.
                                    if (Enum.TryParse(value, out rta))
                                    {
                                        if (!props.TextAlignment.Equals(rta))
                                        {
                                            props.TextAlignment = rta;
                                        }
                                    }
                                    break;
                                case ParagraphStyleAttribute.ThemeBackground:
                                    ThemeColorsEnum themeBackground;
                                    // ThemeBackground and Background are separate keys. When both
                                    // are present, both properties are written, in the order the
                                    // keys are enumerated.
                                    if (Enum.TryParse(value, out themeBackground))
                                    {
                                        if (!props.ThemeBackground.Equals(themeBackground))
                                        {
                                            props.ThemeBackground = themeBackground;
                                        }
                                    }
                                    break;
                                // Theme shade and tint are passed through as raw strings, with no
                                // parsing or validation.
                                case ParagraphStyleAttribute.ThemeFillShade:
                                    if (props.ThemeFillShade != value)
                                    {
                                        props.ThemeFillShade = value;
                                    }
                                    break;
                                case ParagraphStyleAttribute.ThemeFillTint:
                                    if (props.ThemeFillTint != value)
                                    {
                                        props.ThemeFillTint = value;
                                    }
                                    break;
                            }
                        }
                    }
                    // The object returned is the very instance passed in as additionalValue.
                    // Callers that ignore the result, like the StyleDefinition branch, therefore
                    // still see every change.
                    return (TOut)Convert.ChangeType(props, typeof(TOut));
                }
                #endregion
            }
            else if (typeof(TOut) == typeof(SpanProperties) && typeof(TIn) == typeof(SpanStyleAttribute))
            {
                // The outer catch logs and falls through to return null if anything outside the
                // per-attribute handling fails.
                try
                {
                    #region Span Properties
                    // When additionalValue is not a SpanProperties, the try block ends without
                    // returning, and the method finishes with default(TOut), which is null.
                    if (additionalValue is SpanProperties)
                    {
                        SpanProperties props = additionalValue as SpanProperties;

                        foreach (var keys in values.Keys)
                        {
                            TIn key = keys;
                            SpanStyleAttribute atr;
                            if (Enum.TryParse(key.ToString(), out atr))
                            {
                                // This ToString sits outside the per-attribute try, so a null
                                // value is caught by the outer catch instead. It is logged, the
                                // remaining keys are abandoned, and the method returns null, even
                                // though earlier attributes were already written to props.
                                var value = values[key].ToString();
                                // Each span attribute is converted under its own try. A bad font,
                                // color or decoration string is logged and skipped while the other
                                // attributes are still applied.
                                try
                                {
                                    switch (atr)
                                    {
                                        case SpanStyleAttribute.BaselineAlignment:
                                            Telerik.Windows.Documents.Model.BaselineAlignment ba;
                                            // The full name is needed because System.Windows, also
                                            // imported, has its own BaselineAlignment type, and
                                            // the bare name would be ambiguous.
                                            if (Enum.TryParse(value, out ba))
                                            {
                                                if (!props.BaselineAlignment.Equals(ba))
                                                {
                                                    props.BaselineAlignment = ba;
                                                }
                                            }
                                            break;
                                        case SpanStyleAttribute.FlowDirection:
                                            FlowDirection fd;
                                            if (Enum.TryParse(value, out fd))
                                            {
                                                if (!props.FlowDirection.Equals(fd))
                                                {
                                                    props.FlowDirection = fd;
                                                }
                                            }
                                            break;
                                        case SpanStyleAttribute.FontFamily:
                                            // new FontFamily is built twice, once to compare and
                                            // once to assign. The compare relies on FontFamily
                                            // equality by source name.
                                            if (!props.FontFamily.Equals(new FontFamily(value)))
                                            {
                                                props.FontFamily = new FontFamily(value);
                                            }
                                            break;
                                        case SpanStyleAttribute.FontSize:
                                            double fsz;
                                            // A font size that fails to parse is skipped silently
                                            // and leaves FontSize as it was, unlike font styles
                                            // and colors, which throw and are logged. "10.5" sets
                                            // 10.5 whatever the machine's locale.
                                            if (double.TryParse(value, NumberStyles.Any, CultureInfo.InvariantCulture, out fsz))
                                            {
                                                if (props.FontSize != fsz)
                                                {
                                                    props.FontSize = fsz;
                                                }
                                            }
                                            break;
                                        case SpanStyleAttribute.FontStyle:
                                            // WPF's FontStyleConverter accepts Normal, Italic and
                                            // Oblique. Any other text throws, and the
                                            // per-attribute catch logs it before moving on to the
                                            // next key.
                                            if (!props.FontStyle.Equals((FontStyle)new FontStyleConverter().ConvertFromString(value)))
                                            {
                                                props.FontStyle = (FontStyle)new FontStyleConverter().ConvertFromString((string)value);
                                            }
                                            break;
                                        case SpanStyleAttribute.FontWeight:
                                            // FontWeightConverter reads weight names such as Bold
                                            // or Normal. Text it cannot read throws and is logged
                                            // by the per-attribute catch, leaving FontWeight
                                            // unchanged.
                                            if (!props.FontWeight.Equals((FontWeight)new FontWeightConverter().ConvertFromString(value)))
                                            {
                                                props.FontWeight = (FontWeight)new FontWeightConverter().ConvertFromString(value);
                                            }
                                            break;
                                        case SpanStyleAttribute.ForeColor:
                                            if (!props.ForeColor.Equals((Color)ColorConverter.ConvertFromString(value)))
                                            {
                                                props.ForeColor = (Color)ColorConverter.ConvertFromString(value);
                                            }
                                            break;
                                        case SpanStyleAttribute.HighlightColor:
                                            if (!props.HighlightColor.Equals((Color)ColorConverter.ConvertFromString(value)))
                                            {
                                                props.HighlightColor = (Color)ColorConverter.ConvertFromString(value);
                                            }
                                            break;
                                        case SpanStyleAttribute.Strikethrough:
                                            bool boolValue = false;
                                            if (bool.TryParse(value, out boolValue))
                                            {
                                                if (props.Strikethrough != boolValue)
                                                {
                                                    props.Strikethrough = boolValue;
                                                }
                                            }
                                            break;
                                        case SpanStyleAttribute.ThemeFontFamily:
                                            ThemeFontsEnum themeff;
                                            // ThemeFontsEnum is read by member name or number.
                                            // Text that matches neither is skipped without any log
                                            // entry, since TryParse reports failure instead of
                                            // throwing.
                                            if (Enum.TryParse(value, out themeff))
                                            {
                                                if (!props.ThemeFontFamily.Equals(themeff))
                                                {
                                                    props.ThemeFontFamily = themeff;
                                                }
                                            }
                                            break;
                                        case SpanStyleAttribute.ThemeForeColor:
                                            ThemeColorsEnum themefc;
                                            if (Enum.TryParse(value, out themefc))
                                            {
                                                if (!props.ThemeForeColor.Equals(themefc))
                                                {
                                                    props.ThemeForeColor = themefc;
                                                }
                                            }
                                            break;
                                        case SpanStyleAttribute.ThemeForeColorShade:
                                            if (props.ThemeForeColorShade != value)
                                            {
                                                props.ThemeForeColorShade = value;
                                            }
                                            break;
                                        case SpanStyleAttribute.ThemeForeColorTint:
                                            if (props.ThemeForeColorTint != value)
                                            {
                                                props.ThemeForeColorTint = value;
                                            }
                                            break;
                                        case SpanStyleAttribute.ThemeUnderlineColor:
                                            ThemeColorsEnum themeuc;
                                            if (Enum.TryParse(value, out themeuc))
                                            {
                                                if (!props.ThemeUnderlineColor.Equals(themeuc))
                                                {
                                                    props.ThemeUnderlineColor = themeuc;
                                                }
                                            }
                                            break;
                                        case SpanStyleAttribute.ThemeUnderlineColorShade:
                                            if (props.ThemeUnderlineColorShade != value)
                                            {
                                                props.ThemeUnderlineColorShade = value;
                                            }
                                            break;
                                        case SpanStyleAttribute.ThemeUnderlineColorTint:
                                            if (props.ThemeUnderlineColorTint != value)
                                            {
                                                props.ThemeUnderlineColorTint = value;
                                            }
                                            break;
                                        case SpanStyleAttribute.UnderlineColor:
                                            if (!props.UnderlineColor.Equals((Color)ColorConverter.ConvertFromString(value)))
                                            {
                                                props.UnderlineColor = (Color)ColorConverter.ConvertFromString(value);
                                            }
                                            break;
                                        case SpanStyleAttribute.UnderlineDecoration:
                                            // The underline decoration is assigned without
                                            // comparing against the current value.
                                            props.UnderlineDecoration = (IUnderlineUIDecorationProvider)new DecorationUIConverter().ConvertFromString(value);

                                            break;
                                    }
                                }
                                catch (Exception mex)
                                {
                                    // Only the attribute name goes to the console here. The
                                    // exception itself goes to SimpleHelper.LogExceptionAndMethod,
                                    // and the loop then carries on with the next key.
                                    Console.WriteLine("attribute failed: {0}", atr);
                                    SimpleHelper.LogExceptionAndMethod(mex);
                                }
                            }
                        }
                        // Like the paragraph branch, this returns the same SpanProperties instance
                        // that was passed in, not a copy made here.
                        return (TOut)Convert.ChangeType(props, typeof(TOut));
                    }
                    #endregion
                }
                catch (Exception mex)
                {
                    // Reaching this catch means no return runs, so the caller gets null even
                    // though some attributes may already be written to the target. The
                    // StyleDefinition branch discards the result in any case.
                    Console.WriteLine("TOUT failed: {0}", typeof(TOut));
                    SimpleHelper.LogExceptionAndMethod(mex);
                }

            }
            else if (typeof(TOut) == typeof(TableCellProperties) && typeof(TIn) == typeof(TableCellStyleAttribute))
            {
                #region TableCellProperties
                // For TableCellProperties, the properties are filled in place through
                // additionalValue. This branch has no return of its own.
                if (additionalValue is TableCellProperties)
                {
                    TableCellProperties props = additionalValue as TableCellProperties;

                    foreach (var keys in values.Keys)
                    {
                        TIn key = keys;
                        TableCellStyleAttribute atr;
                        if (Enum.TryParse(key.ToString(), out atr))
                        {
                            var value = values[key].ToString();
                            switch (atr)
                            {
                                case TableCellStyleAttribute.Background:
                                    // The background is compared by its text form, for example
                                    // "#FFFF0000", so an equal color written differently (such as
                                    // "Red") is reassigned.
                                    if (!props.Background.ToString().Equals(value))
                                    {
                                        props.Background = (Color)ColorConverter.ConvertFromString(value);
                                    }
                                    break;
                                case TableCellStyleAttribute.Borders:
                                    // The converter runs on the invariant string both for the
                                    // comparison and for the assignment. A malformed value throws,
                                    // and there is no catch in this branch.
                                    if (!props.Borders.Equals(new TableCellBordersConverter().ConvertFromInvariantString(value)))
                                    {
                                        props.Borders = (TableCellBorders)new TableCellBordersConverter().ConvertFromInvariantString(value);
                                    }
                                    break;
                                case TableCellStyleAttribute.Padding:
                                    // PaddingConverter parses the invariant text twice, once to
                                    // compare and once to assign. With no catch in this branch, a
                                    // malformed padding stops the loop, and cell attributes
                                    // already applied stay applied.
                                    if (!props.Padding.Equals(new PaddingConverter().ConvertFromInvariantString(value)))
                                    {
                                        props.Padding = (Padding)new PaddingConverter().ConvertFromInvariantString(value);
                                    }
                                    break;
                                case TableCellStyleAttribute.ThemeBackground:
                                    ThemeColorsEnum themeBG;
                                    if (Enum.TryParse(value, out themeBG))
                                    {
                                        if (!props.ThemeBackground.Equals(themeBG))
                                        {
                                            props.ThemeBackground = (themeBG);
                                        }
                                    }
                                    break;
                                case TableCellStyleAttribute.ThemeFillShade:
                                    if (props.ThemeFillShade != value)
                                    {
                                        props.ThemeFillShade = value;
                                    }
                                    break;
                                case TableCellStyleAttribute.ThemeFillTint:
                                    if (props.ThemeFillTint != value)
                                    {
                                        props.ThemeFillTint = value;
                                    }
                                    break;
                                case TableCellStyleAttribute.VerticalAlignment:
                                    RadVerticalAlignment rva;
                                    if (Enum.TryParse(value, out rva))
                                    {
                                        if (!props.VerticalAlignment.Equals(rva))
                                        {
                                            props.VerticalAlignment = rva;
                                        }
                                    }
                                    break;
                            }
                        }
                    }
                }
                #endregion
            }
            else if (typeof(TOut) == typeof(TableProperties) && typeof(TIn) == typeof(TableStyleAttribute))
            {
                #region TableProperties
                // TableProperties are filled in place through additionalValue, in the same way as
                // the cell properties.
                if (additionalValue is TableProperties)
                {
                    TableProperties props = additionalValue as TableProperties;

                    foreach (var keys in values.Keys)
                    {
                        TIn key = keys;
                        TableStyleAttribute atr;
                        if (Enum.TryParse(key.ToString(), out atr))
                        {
                            var value = values[key].ToString();
                            switch (atr)
                            {
                                case TableStyleAttribute.Background:
                                    // Unlike the cell branch, which compares the background as
                                    // text, the table branch compares against the parsed Color
                                    // value.
                                    if (!props.Background.Equals((Color)ColorConverter.ConvertFromString(value)))
                                    {
                                        props.Background = (Color)ColorConverter.ConvertFromString(value);
                                    }
                                    break;
                                case TableStyleAttribute.Borders:
                                    // The comparison uses TableBorders equality against the
                                    // freshly converted object.
                                    if (!(props.Borders.Equals(new TableBordersConverter().ConvertFromInvariantString(value))))
                                    {
                                        props.Borders = (TableBorders)new TableBordersConverter().ConvertFromInvariantString((string)value);
                                    }
                                    break;
                                case TableStyleAttribute.CellPadding:
                                    if (!props.CellPadding.Equals(new PaddingConverter().ConvertFromInvariantString(value)))
                                    {
                                        props.CellPadding = (Padding)new PaddingConverter().ConvertFromInvariantString(value);
                                    }
                                    break;
                                case TableStyleAttribute.CellSpacing:
                                    double doubleValue = 0;
                                    if (double.TryParse(value, NumberStyles.Any, CultureInfo.InvariantCulture, out doubleValue))
                                    {
                                        if (props.CellSpacing != doubleValue)
                                        {
                                            props.CellSpacing = doubleValue;
                                        }
                                    }
                                    break;
                                case TableStyleAttribute.ColumnBandSize:
                                    // Band sizes must be whole numbers: "2" sets 2, while "2.0"
                                    // fails int.TryParse and leaves the size unchanged.
                                    int cbs = 0;
                                    if (int.TryParse(value, out cbs))
                                    {
                                        if (props.ColumnBandSize != cbs)
                                        {
                                            props.ColumnBandSize = cbs;
                                        }
                                    }
                                    break;
                                case TableStyleAttribute.FlowDirection:
                                    FlowDirection fd;
                                    if (Enum.TryParse(value, out fd))
                                    {
                                        if (!props.FlowDirection.Equals(fd))
                                        {
                                            props.FlowDirection = fd;
                                        }
                                    }
                                    break;
                                case TableStyleAttribute.HorizontalAlignment:
                                    RadHorizontalAlignment rah;
                                    if (Enum.TryParse(value, out rah))
                                    {
                                        if (!props.HorizontalAlignment.Equals(rah))
                                        {
                                            props.HorizontalAlignment = rah;
                                        }
                                    }
                                    break;
                                case TableStyleAttribute.LayoutMode:
                                    TableLayoutMode tlm;
                                    if (Enum.TryParse(value, out tlm))
                                    {
                                        if (!props.LayoutMode.Equals(tlm))
                                        {
                                            props.LayoutMode = tlm;
                                        }
                                    }
                                    break;
                                case TableStyleAttribute.PreferredWidth:
                                    // PreferredWidth is parsed by TableWidthUnitConverter from its
                                    // invariant string form.
                                    if (!props.PreferredWidth.Equals(new TableWidthUnitConverter().ConvertFromInvariantString(value)))
                                    {
                                        props.PreferredWidth = (TableWidthUnit)new TableWidthUnitConverter().ConvertFromInvariantString(value);
                                    }
                                    break;
                                case TableStyleAttribute.RowBandSize:
                                    int rbs = 0;
                                    if (int.TryParse(value, out rbs))
                                    {
                                        if (props.RowBandSize != rbs)
                                        {
                                            props.RowBandSize = rbs;
                                        }
                                    }
                                    break;
                                case TableStyleAttribute.TableIndent:
                                    double tind = 0;
                                    if (double.TryParse(value, NumberStyles.Any, CultureInfo.InvariantCulture, out tind))
                                    {
                                        if (props.TableIndent != tind)
                                        {
                                            props.TableIndent = tind;
                                        }
                                    }
                                    break;
                                case TableStyleAttribute.TableLook:
                                    int look = 0;

                                    if (int.TryParse(value, out look))
                                    {
                                        // TableLook is stored as one integer of bit flags: 1 =
                                        // column banding, 2 = first column, 4 = first row, 8 =
                                        // last column, 16 = last row, 32 = row banding. For
                                        // example, 37 (32 + 4 + 1) turns on row banding, the first
                                        // row and column banding, and turns the other three off.
                                        // Every flag is written, so a missing bit clears that
                                        // option. A value that does not parse as an int leaves all
                                        // six untouched.
                                        props.TableLook.ApplyColumnBanding = ((look & 1) != 0);
                                        props.TableLook.ApplyFirstColumn = ((look & 2) != 0);
                                        props.TableLook.ApplyFirstRow = ((look & 4) != 0);
                                        props.TableLook.ApplyLastColumn = ((look & 8) != 0);
                                        props.TableLook.ApplyLastRow = ((look & 16) != 0);
                                        props.TableLook.ApplyRowBanding = ((look & 32) != 0);
                                    }
                                    break;
                                case TableStyleAttribute.ThemeBackground:
                                    ThemeColorsEnum theme;
                                    if (Enum.TryParse(value, out theme))
                                    {
                                        if (!props.ThemeBackground.Equals(theme))
                                        {
                                            props.ThemeBackground = theme;
                                        }
                                    }
                                    break;
                                case TableStyleAttribute.ThemeFillShade:
                                    if (props.ThemeFillShade != value)
                                    {
                                        props.ThemeFillShade = value;
                                    }
                                    break;
                                case TableStyleAttribute.ThemeFillTint:
                                    if (props.ThemeFillTint != value)
                                    {
                                        props.ThemeFillTint = value;
                                    }
                                    break;
                            }
                        }
                    }
                }
                #endregion
            }
            else if (typeof(TOut) == typeof(TableRowProperties) && typeof(TIn) == typeof(TableRowStyleAttribute))
            {
                #region TableRowProperties
                // TableRowProperties are filled in place. Only Height is read, and it must be a
                // whole number.
                if (additionalValue is TableRowProperties)
                {
                    TableRowProperties props = additionalValue as TableRowProperties;

                    foreach (var keys in values.Keys)
                    {
                        TIn key = keys;
                        TableRowStyleAttribute atr;
                        if (Enum.TryParse(key.ToString(), out atr))
                        {
                            var value = values[key].ToString();
                            switch (atr)
                            {
                                case TableRowStyleAttribute.Height:
                                    int height = 0;
                                    if (int.TryParse(value, out height))
                                    {
                                        if (!props.Height.Equals(height))
                                        {
                                            props.Height = height;
                                        }
                                    }
                                    break;
                            }
                        }
                    }
                }
                #endregion
            }
            else if (typeof(TOut) == typeof(ListSerializationData) && typeof(TIn) == typeof(ListSerializationDataAttribute))
            {
                #region ListSerializationData
                {
                    // List serialization data is always created fresh. additionalValue is not read
                    // in this branch.
                    var props = new ListSerializationData();

                    foreach (var keys in values.Keys)
                    {
                        TIn key = keys;
                        ListSerializationDataAttribute atr;
                        if (Enum.TryParse(key.ToString(), out atr))
                        {
                            var value = values[key].ToString();
                            switch (atr)
                            {
                                // The list ID and, below, the style ID are stored as given.
                                // Nothing in this class checks them against any ListStyle's ID.
                                case ListSerializationDataAttribute.ID:
                                    int id = 0;
                                    if (int.TryParse(value, out id))
                                    {
                                        if (!props.ID.Equals(id))
                                        {
                                            props.ID = id;
                                        }
                                    }
                                    break;
                                case ListSerializationDataAttribute.NewListOnInsert:
                                    bool boolValue = false;
                                    if (bool.TryParse(value, out boolValue))
                                    {
                                        if (props.NewListOnInsert != boolValue)
                                        {
                                            props.NewListOnInsert = boolValue;
                                        }
                                    }
                                    break;
                                case ListSerializationDataAttribute.StyleID:
                                    int style = 0;
                                    if (int.TryParse(value, out style))
                                    {
                                        if (!props.StyleID.Equals(style))
                                        {
                                            props.StyleID = style;
                                        }
                                    }
                                    break;
                            }
                        }
                    }
                    return (TOut)Convert.ChangeType(props, typeof(TOut));
                }
                #endregion
            }
            else if (typeof(TOut) == typeof(ListStyle) && typeof(TIn) == typeof(ListStyleAttribute))
            {
                #region ListStyle
                {
                    // A new ListStyle is always created. Levels are appended in the order they
                    // appear in the stored list.
                    var props = new ListStyle();

                    foreach (var keys in values.Keys)
                    {
                        TIn key = keys;
                        ListStyleAttribute atr;
                        if (Enum.TryParse(key.ToString(), out atr))
                        {
                            // For the Levels key this text is not used. The Levels case casts
                            // values[key] to the list of level dictionaries instead.
                            var value = values[key].ToString();
                            switch (atr)
                            {
                                case ListStyleAttribute.ID:
                                    int id = 0;
                                    if (int.TryParse(value, out id))
                                    {
                                        if (!props.ID.Equals(id))
                                        {
                                            props.ID = id;
                                        }
                                    }
                                    break;
                                case ListStyleAttribute.IsDefault:
                                    bool boolValue = false;
                                    if (bool.TryParse(value, out boolValue))
                                    {
                                        if (props.IsDefault != boolValue)
                                        {
                                            props.IsDefault = boolValue;
                                        }
                                    }
                                    break;
                                case ListStyleAttribute.Levels:
                                    // Levels must be a List of per-level dictionaries. Any other
                                    // value type throws InvalidCastException.
                                    foreach (Dictionary<ListLevelStyleAttribute, object> level in (List<Dictionary<ListLevelStyleAttribute, object>>)values[key])
                                    {
                                        // Each level dictionary produces its own ListLevelStyle.
                                        // The Levels collection passed in is not used by the
                                        // ListLevelStyle branch.
                                        props.Levels.Add(BuildStyleObject<ListLevelStyle, ListLevelStyleAttribute>(level, props.Levels));
                                    }
                                    break;
                                // NumStyleLink and StyleLink stay as text. LinkStyleDefinitions
                                // works only on StyleDefinition lists, so this class never turns
                                // them into references.
                                case ListStyleAttribute.NumStyleLink:
                                    if (props.NumStyleLink != value)
                                    {
                                        props.NumStyleLink = value;
                                    }
                                    break;
                                case ListStyleAttribute.StyleLink:
                                    if (props.StyleLink != value)
                                    {
                                        props.StyleLink = value;
                                    }
                                    break;
                            }
                        }
                    }
                    // A dictionary with no Levels key, or with an empty Levels list, returns a
                    // ListStyle to which this method added no levels.
                    return (TOut)Convert.ChangeType(props, typeof(TOut));
                }
                #endregion
            }
            else if (typeof(TOut) == typeof(ListLevelStyle) && typeof(TIn) == typeof(ListLevelStyleAttribute))
            {
                #region ListLevelStyle
                {
                    // The list level is always a new instance, and every attribute is optional.
                    var props = new ListLevelStyle();

                    foreach (var keys in values.Keys)
                    {
                        TIn key = keys;
                        ListLevelStyleAttribute atr;
                        if (Enum.TryParse(key.ToString(), out atr))
                        {
                            var value = values[key].ToString();
                            switch (atr)
                            {
                                // The list level branch has no try. A weight or color text that
                                // the converters reject throws out of it and, when called from the
                                // ListStyle branch, ends that build too, with no ListStyle
                                // returned.
                                case ListLevelStyleAttribute.FontFamily:
                                    if (!props.FontFamily.Equals(new FontFamily(value)))
                                    {
                                        props.FontFamily = new FontFamily(value);
                                    }
                                    break;
                                case ListLevelStyleAttribute.FontWeight:
                                    if (!props.FontWeight.Equals((FontWeight)new FontWeightConverter().ConvertFromString(value)))
                                    {
                                        props.FontWeight = (FontWeight)new FontWeightConverter().ConvertFromString(value);
                                    }
                                    break;
                                case ListLevelStyleAttribute.ForeColor:
                                    if (!props.ForeColor.Equals((Color)ColorConverter.ConvertFromString(value)))
                                    {
                                        props.ForeColor = (Color)ColorConverter.ConvertFromString(value);
                                    }
                                    break;
                                case ListLevelStyleAttribute.HangingIndent:
                                    double hangingIndent;
                                    // Like the other numeric fields, this parse uses the invariant
                                    // culture, so the decimal separator does not follow the
                                    // machine's locale.
                                    if (double.TryParse(value, NumberStyles.Any, CultureInfo.InvariantCulture, out hangingIndent))
                                    {
                                        if (!props.HangingIndent.Equals(hangingIndent))
                                        {
                                            props.HangingIndent = hangingIndent;
                                        }
                                    }
                                    break;
                                case ListLevelStyleAttribute.Indent:
                                    double indent;
                                    // Indent and HangingIndent are separate keys. Neither is
                                    // derived from the other here, and either can be set alone.
                                    if (double.TryParse(value, NumberStyles.Any, CultureInfo.InvariantCulture, out indent))
                                    {
                                        if (!props.Indent.Equals(indent))
                                        {
                                            props.Indent = indent;
                                        }
                                    }
                                    break;
                                case ListLevelStyleAttribute.LevelText:
                                    // LevelText is stored as the raw text, with no parsing or
                                    // check.
                                    if (props.LevelText != value)
                                    {
                                        props.LevelText = value;
                                    }
                                    break;
                                case ListLevelStyleAttribute.NumberingFormat:
                                    Telerik.Windows.Documents.Lists.ListNumberingFormat numberingFormat;
                                    // The full namespace is written out because
                                    // Telerik.Windows.Documents.Lists is not among this file's
                                    // using directives.
                                    if (Enum.TryParse(value, out numberingFormat))
                                    {
                                        if (!props.NumberingFormat.Equals(numberingFormat))
                                        {
                                            props.NumberingFormat = numberingFormat;
                                        }
                                    }
                                    break;
                                case ListLevelStyleAttribute.StartingIndex:
                                    // StartingIndex takes any integer text, including negative
                                    // numbers such as "-1". Text that is not an integer leaves the
                                    // starting index as the constructor set it.
                                    int num = 0;
                                    if (int.TryParse(value, out num))
                                    {
                                        if (props.StartingIndex != num)
                                        {
                                            props.StartingIndex = num;
                                        }
                                    }
                                    break;
                                case ListLevelStyleAttribute.StyleName:
                                    // StyleName stays text. This class does not look it up among
                                    // any StyleDefinition list.
                                    if (props.StyleName != value)
                                    {
                                        props.StyleName = value;
                                    }
                                    break;
                            }
                        }
                    }
                    // The ListStyle branch adds this new level to its Levels collection in the
                    // order the level dictionaries appear.
                    return (TOut)Convert.ChangeType(props, typeof(TOut));
                }
                #endregion
            }
            // This is reached for unsupported type pairs, for a definition with a missing or
            // invalid Type, for a wrong additionalValue, and after the table, cell and row
            // branches.
            return default(TOut);
        }

        /// <summary>
        /// Resolves the LinkedStyleName and BasedOnName strings to object references, using only
        /// definitions inside the given list. Names with no match leave the reference unset.
        /// </summary>
        public static void LinkStyleDefinitions(List<Telerik.Windows.Documents.Model.Styles.StyleDefinition> styleDefinitions)
        {
 
            // target is the style being pointed at, and src is each style that names it. For
            // example, if B's LinkedStyleName is "A", then during the pass where target is the
            // definition named "A", B.LinkedStyle becomes that definition.
            foreach (var target in styleDefinitions)
            {

                // Each style is matched against every other style by name, so the cost is
                // quadratic in the list length. If two definitions share a name, the later one in
                // the list wins, because its pass assigns last.
                foreach (var src in from src in styleDefinitions where src.LinkedStyleName == target.Name select src)
                {
                    // A failing LinkedStyle assignment is logged and skipped, so the remaining
                    // links still get set.
                    try
                    {
                        src.LinkedStyle = target;
                    }
                    catch (Exception mex)
                    {
                        SimpleHelper.LogExceptionAndMethod(mex);
                    }
                }

                // BasedOn assignments are not wrapped in a try. An exception here leaves the rest
                // of the list unlinked and reaches the caller.
                foreach (var src in from src in styleDefinitions where src.BasedOnName == target.Name select src)
                {
                    src.BasedOn = target;
                }
            }
        }

        /// <summary>
        /// Adds to the list passed in. Each generated character style takes over its paragraph
        /// style's span formatting, and the paragraph's own span properties are cleared.
        /// </summary>
        public static void CreateMissingSpanStyles(List<StyleDefinition> list)
        {
            // Only paragraph styles with no linked style yet and with span properties get a
            // generated character style. ToList takes a snapshot, which is needed because the loop
            // below adds to the same list. Enumerating the live query while calling list.Add would
            // throw.
            var spansToFix = list.Where(def => def.Type == StyleType.Paragraph && def.LinkedStyle == null && def.SpanProperties != null).ToList();

            // The generated name appends "Char". For example, "Heading1" becomes "Heading1Char",
            // and the display name is built the same way.
            string summaryTemplate = "{0}Char";

            // Only definitions from the snapshot are visited. Each paragraph style in it gets
            // exactly one generated character style, and the new ones are never examined by this
            // loop.
            foreach (var styleDef in spansToFix)
            {
                // Besides the names and span properties set below, the new character style keeps
                // whatever else the StyleDefinition constructor gives it. IsCustom, UIPriority and
                // BasedOn are not copied from the paragraph style.
                var spanDefinition = new StyleDefinition(StyleType.Character);
                spanDefinition.DisplayName = string.Format(summaryTemplate, styleDef.DisplayName);
                spanDefinition.Name = string.Format(summaryTemplate, styleDef.Name);

                // Copy first, then clear. In the other order the new character style would get
                // empty properties and the formatting would be lost.
                spanDefinition.SpanProperties.CopyPropertiesFrom(styleDef.SpanProperties);
                styleDef.SpanProperties.ClearProperties();

                // The link is set both ways, so either style can reach the other.
                // GetLinkedStyleNamesParagraphToCharacter depends on the paragraph side being set.
                spanDefinition.LinkedStyle = styleDef;
                styleDef.LinkedStyle = spanDefinition;

                // Generated styles go to the end of the list, after every definition that existed
                // before the call.
                list.Add(spanDefinition);
            }
        }

        /// <summary>
        /// After CreateMissingSpanStyles, generated pairs pass the filter below, because the
        /// paragraph's LinkedStyle points at a character style. That method assigns LinkedStyle but
        /// does not itself set LinkedStyleName, so the string stored in the result is whatever
        /// LinkedStyleName holds at that point.
        /// </summary>
        public static Dictionary<string, string> GetLinkedStyleNamesParagraphToCharacter(List<StyleDefinition> list)
        {
            // The key is the paragraph style's Name and the value is its LinkedStyleName string,
            // not the linked object's name. ToDictionary throws if two matching paragraph styles
            // share a Name.
            return list.Where(def => def.Type == StyleType.Paragraph && def.LinkedStyle != null && def.LinkedStyle.Type == StyleType.Character).ToDictionary(def => def.Name, def => def.LinkedStyleName);
        }
    }
}
