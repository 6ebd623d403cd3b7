// Stand-in for Microsoft.Office.Interop.Excel.Font, Interior, Characters and FormatConditions on EPPlus styles and rich text.
using System;
using System.Drawing;
using System.Globalization;
using System.Linq;
using OfficeOpenXml;
using OfficeOpenXml.ConditionalFormatting.Contracts;
using OfficeOpenXml.Style;
using OfficeOpenXml.Style.Dxf;

namespace Microsoft.Office.Interop.Excel
{
    /// <summary>
    /// The font of cells, of characters in a cell (rich-text runs) or of a format condition. Colours
    /// are OLE colours (0xBBGGRR), read back as double as Excel does.
    /// </summary>
    public class Font
    {
        private readonly Func<FontValues> read;
        private readonly Action<FontValues, FontValues> write;

        internal Font(Func<FontValues> read, Action<FontValues, FontValues> write)
        {
            this.read = read;
            this.write = write;
        }

        /// <summary>
        /// EPPlus reads a range's style from its first cell, so a range of mixed fonts reads as
        /// that cell's font; Excel gives no single value there.
        /// </summary>
        internal static Font OfCells(ExcelRange cells)
        {
            return new Font(() => FontValues.Of(cells.Style.Font), (old, now) => now.To(cells.Style.Font, old));
        }

        private void Change(Action<FontValues> change)
        {
            FontValues old = read(), now = read();
            change(now);
            write(old, now);
        }

        public dynamic Name
        {
            get { return read().Name; }
            set { Change(v => v.Name = (string)value); }
        }

        public dynamic Size
        {
            get { return read().Size; }
            set { Change(v => v.Size = Convert.ToDouble(value)); }
        }

        public dynamic Color
        {
            get { return (double)read().Color; }
            set { Change(v => v.Color = Convert.ToInt32(value)); }
        }

        public dynamic Bold
        {
            get { return read().Bold; }
            set { Change(v => v.Bold = (bool)value); }
        }

        public dynamic Italic
        {
            get { return read().Italic; }
            set { Change(v => v.Italic = (bool)value); }
        }

        /// <summary>
        /// An XlUnderlineStyle value; true and false are taken as single and none.
        /// </summary>
        public dynamic Underline
        {
            get { return (int)(read().Underline ? XlUnderlineStyle.xlUnderlineStyleSingle : XlUnderlineStyle.xlUnderlineStyleNone); }
            // Double and the other underline styles are kept as single, and the getter knows only
            // single and none, unlike Excel, which keeps each XlUnderlineStyle.
            set { Change(v => v.Underline = value is bool on ? on : Convert.ToInt32(value) != (int)XlUnderlineStyle.xlUnderlineStyleNone); }
        }

        public dynamic Strikethrough
        {
            get { return read().Strikethrough; }
            set { Change(v => v.Strikethrough = (bool)value); }
        }

        public dynamic Superscript
        {
            get { return read().Superscript; }
            set { Change(v => v.Superscript = (bool)value); }
        }

        public dynamic Subscript
        {
            get { return read().Subscript; }
            set { Change(v => v.Subscript = (bool)value); }
        }
    }

    /// <summary>
    /// The font properties in Excel's terms, read from and written to EPPlus fonts and rich-text runs.
    /// </summary>
    internal sealed class FontValues
    {
        public string Name;
        public double Size;
        public int Color;
        public bool Bold, Italic, Underline, Strikethrough, Superscript, Subscript;

        public static int ToOle(string argb)
        {
            // A colour that EPPlus holds without an RGB value, such as a theme or automatic
            // colour, reads as 0 (black); Excel reports the colour in use.
            return string.IsNullOrEmpty(argb) ? 0 : ColorTranslator.ToOle(System.Drawing.Color.FromArgb(int.Parse(argb, NumberStyles.HexNumber)));
        }

        public static FontValues Of(ExcelFont font)
        {
            return new FontValues
            {
                Name = font.Name, Size = font.Size, Color = ToOle(font.Color.Rgb), Bold = font.Bold, Italic = font.Italic,
                Underline = font.UnderLine, Strikethrough = font.Strike,
                Superscript = font.VerticalAlign == ExcelVerticalAlignmentFont.Superscript,
                Subscript = font.VerticalAlign == ExcelVerticalAlignmentFont.Subscript
            };
        }

        /// <summary>
        /// A run without its own name or size has the cell's.
        /// </summary>
        public static FontValues Of(ExcelRichText run, ExcelFont cellFont)
        {
            return new FontValues
            {
                Name = string.IsNullOrEmpty(run.FontName) ? cellFont.Name : run.FontName,
                Size = run.Size > 0 ? run.Size : cellFont.Size,
                Color = run.Color.IsEmpty ? 0 : ColorTranslator.ToOle(run.Color), Bold = run.Bold, Italic = run.Italic,
                Underline = run.UnderLine, Strikethrough = run.Strike,
                Superscript = run.VerticalAlign == ExcelVerticalAlignmentFont.Superscript,
                Subscript = run.VerticalAlign == ExcelVerticalAlignmentFont.Subscript
            };
        }

        private ExcelVerticalAlignmentFont Align
        {
            get { return Superscript ? ExcelVerticalAlignmentFont.Superscript : Subscript ? ExcelVerticalAlignmentFont.Subscript : ExcelVerticalAlignmentFont.None; }
        }

        /// <summary>
        /// Writes the properties that differ from old.
        /// </summary>
        public void To(ExcelFont font, FontValues old)
        {
            if (Name != old.Name) font.Name = Name;
            if (Size != old.Size) font.Size = (float)Size;
            if (Color != old.Color) font.Color.SetColor(ColorTranslator.FromOle(Color));
            if (Bold != old.Bold) font.Bold = Bold;
            if (Italic != old.Italic) font.Italic = Italic;
            if (Underline != old.Underline) font.UnderLine = Underline;
            if (Strikethrough != old.Strikethrough) font.Strike = Strikethrough;
            if (Align != old.Align) font.VerticalAlign = Align;
        }

        public void To(ExcelRichText run, FontValues old)
        {
            if (Name != old.Name) run.FontName = Name;
            if (Size != old.Size) run.Size = (float)Size;
            if (Color != old.Color) run.Color = ColorTranslator.FromOle(Color);
            if (Bold != old.Bold) run.Bold = Bold;
            if (Italic != old.Italic) run.Italic = Italic;
            if (Underline != old.Underline) run.UnderLine = Underline;
            if (Strikethrough != old.Strikethrough) run.Strike = Strikethrough;
            if (Align != old.Align) run.VerticalAlign = Align;
        }

        public void To(ExcelDxfFontBase font, FontValues old)
        {
            if (Color != old.Color) font.Color.Color = ColorTranslator.FromOle(Color);
            if (Bold != old.Bold) font.Bold = Bold;
            if (Italic != old.Italic) font.Italic = Italic;
            if (Strikethrough != old.Strikethrough) font.Strike = Strikethrough;
        }
    }

    public class Interior
    {
        private readonly ExcelRange cells;

        internal Interior(ExcelRange cells)
        {
            this.cells = cells;
        }

        /// <summary>
        /// A solid fill of this OLE colour; white (16777215) when the cells have no fill.
        /// </summary>
        public dynamic Color
        {
            get
            {
                ExcelFill fill = cells.Style.Fill;
                return (double)(fill.PatternType == ExcelFillStyle.None ? 0xFFFFFF : FontValues.ToOle(fill.BackgroundColor.Rgb));
            }
            set
            {
                cells.Style.Fill.PatternType = ExcelFillStyle.Solid;
                cells.Style.Fill.BackgroundColor.SetColor(ColorTranslator.FromOle(Convert.ToInt32(value)));
            }
        }
    }

    /// <summary>
    /// Characters Start.. (1-based) of one cell; formatting them turns the cell into rich-text runs.
    /// </summary>
    public class Characters
    {
        private readonly ExcelRange cell;
        private readonly int start;
        private readonly int? length;

        internal Characters(ExcelRange cell, int start, int? length)
        {
            this.cell = cell;
            this.start = start - 1;
            this.length = length;
        }

        private string CellText
        {
            get { return cell.IsRichText ? cell.RichText.Text : Convert.ToString(cell.Value, CultureInfo.CurrentCulture) ?? string.Empty; }
        }

        private int End
        {
            get { return Math.Min(CellText.Length, length.HasValue ? start + length.Value : int.MaxValue); }
        }

        public string Text
        {
            get { return start >= CellText.Length ? string.Empty : CellText.Substring(start, End - start); }
        }

        public Font Font
        {
            get { return new Font(Read, Write); }
        }

        /// <summary>
        /// When the characters span runs of different fonts, this gives the run that holds the
        /// first character; Excel gives no single value then.
        /// </summary>
        private FontValues Read()
        {
            if (!cell.IsRichText)
                return FontValues.Of(cell.Style.Font);
            int position = 0;
            foreach (ExcelRichText run in cell.RichText)
            {
                if (start < position + run.Text.Length)
                    return FontValues.Of(run, cell.Style.Font);
                position += run.Text.Length;
            }
            return FontValues.Of(cell.Style.Font);
        }

        private void Write(FontValues old, FontValues now)
        {
            int end = End;
            if (end <= start)
                return;
            ExcelRichTextCollection runs = ToRuns();
            Split(runs, start);
            Split(runs, end);
            int position = 0;
            foreach (ExcelRichText run in runs.ToList())
            {
                if (position >= start && position < end)
                    now.To(run, old);
                position += run.Text.Length;
            }
        }

        /// <summary>
        /// A plain cell becomes one run in the cell's font.
        /// </summary>
        private ExcelRichTextCollection ToRuns()
        {
            if (cell.IsRichText)
                return cell.RichText;
            string text = CellText;
            FontValues font = FontValues.Of(cell.Style.Font);
            // The cell's number or formula is replaced by its text, held as one run; Excel keeps
            // rich text to text constants and does not turn a number or formula into text here.
            cell.Value = null;
            cell.IsRichText = true;
            ExcelRichTextCollection runs = cell.RichText;
            runs.Clear();
            ExcelRichText run = runs.Add(text);
            run.PreserveSpace = true;
            font.To(run, new FontValues());
            return runs;
        }

        /// <summary>
        /// Cuts the run that holds the position inside it in two runs of the same font.
        /// </summary>
        private void Split(ExcelRichTextCollection runs, int at)
        {
            int position = 0;
            for (int i = 0; i < runs.Count; i++)
            {
                ExcelRichText run = runs[i];
                string text = run.Text;
                if (at > position && at < position + text.Length)
                {
                    run.Text = text.Substring(0, at - position);
                    ExcelRichText rest = runs.Insert(i + 1, text.Substring(at - position));
                    rest.PreserveSpace = run.PreserveSpace = true;
                    FontValues.Of(run, cell.Style.Font).To(rest, FontValues.Of(rest, cell.Style.Font));
                    return;
                }
                position += text.Length;
            }
        }
    }

    public class FormatConditions
    {
        private readonly ExcelRange cells;

        internal FormatConditions(ExcelRange cells)
        {
            this.cells = cells;
        }

        /// <summary>
        /// An expression condition (xlExpression with Formula1) on the cells.
        /// </summary>
        public FormatCondition Add(XlFormatConditionType Type, object Operator = null, object Formula1 = null, object Formula2 = null,
            object String = null, object TextOperator = null, object DateOperator = null, object ScopeType = null)
        {
            // Type, Operator, Formula2 and the rest are ignored, so every call adds an expression
            // rule; Excel adds the kind of condition Type names, such as a cell-value test.
            IExcelConditionalFormattingExpression rule = cells.ConditionalFormatting.AddExpression();
            rule.Formula = ((string)Formula1).TrimStart('=');
            return new FormatCondition(rule);
        }
    }

    public class FormatCondition
    {
        private readonly IExcelConditionalFormattingExpression rule;

        internal FormatCondition(IExcelConditionalFormattingExpression rule)
        {
            this.rule = rule;
        }

        /// <summary>
        /// The condition's font; only colour, bold, italic and strikethrough are kept.
        /// </summary>
        public Font Font
        {
            get
            {
                ExcelDxfFontBase font = rule.Style.Font;
                // An underline set through this font is dropped and reads back as none, though
                // Excel's conditions store one.
                Func<FontValues> read = () => new FontValues
                {
                    Color = font.Color.Color.HasValue ? ColorTranslator.ToOle(font.Color.Color.Value) : 0,
                    Bold = font.Bold == true, Italic = font.Italic == true, Strikethrough = font.Strike == true
                };
                return new Font(read, (old, now) => now.To(font, old));
            }
        }
    }
}
