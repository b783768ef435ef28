// Stand-in for ComponentOne Excel (C1.C1Excel, not served): a cell style of a C1XLBook, written to EPPlus styles when
// the book is saved.
using System.Drawing;
using System.Globalization;
using System.Text;
using OfficeOpenXml.Style;

namespace C1.C1Excel
{
    /// <summary>
    /// Only General and Center are defined in this stub, while ComponentOne's XLAlignHorzEnum also
    /// has Left, Right and other alignments. WriteTo writes any value other than Center as General.
    /// </summary>
    public enum XLAlignHorzEnum
    {
        General = 0,
        Center = 2
    }

    /// <summary>
    /// Only Bottom and Center are defined in this stub, while ComponentOne's XLAlignVertEnum also
    /// has Top and other alignments. WriteTo writes any value other than Center as Bottom.
    /// </summary>
    public enum XLAlignVertEnum
    {
        Bottom = 0,
        Center = 1
    }

    /// <summary>
    /// Only None, Thin and Double are defined in this stub, while ComponentOne's XLLineStyleEnum
    /// also has lines such as Medium, Dashed, Dotted and Thick. WriteBorder draws no line for any
    /// value other than Thin or Double.
    /// </summary>
    public enum XLLineStyleEnum
    {
        None = 0,
        Thin = 1,
        Double = 6
    }

    public class XLStyle
    {
        /// <summary>
        /// A style of the book, starting with the book's default font and no format.
        /// </summary>
        public XLStyle(C1XLBook book)
        {
            Font = book.DefaultFont;
            Format = "";
        }

        public Font Font { get; set; }

        public Color ForeColor { get; set; }

        public Color BackColor { get; set; }

        public XLAlignHorzEnum AlignHorz { get; set; }

        public XLAlignVertEnum AlignVert { get; set; }

        public XLLineStyleEnum BorderLeft { get; set; }

        public XLLineStyleEnum BorderRight { get; set; }

        public XLLineStyleEnum BorderTop { get; set; }

        public XLLineStyleEnum BorderBottom { get; set; }

        /// <summary>
        /// The number format, in Excel's notation ("" for General).
        /// </summary>
        public string Format { get; set; }

        public bool WordWrap { get; set; }

        /// <summary>
        /// The same line on all four sides.
        /// </summary>
        public void SetBorderStyle(XLLineStyleEnum lineStyle)
        {
            BorderLeft = lineStyle;
            BorderRight = lineStyle;
            BorderTop = lineStyle;
            BorderBottom = lineStyle;
        }

        /// <summary>
        /// The same line colour on all four sides.
        /// </summary>
        public void SetBorderColor(Color color)
        {
            BorderColor = color;
        }

        private Color BorderColor { get; set; }

        public XLStyle Clone()
        {
            return (XLStyle)MemberwiseClone();
        }

        /// <summary>
        /// A .NET date and time format (a standard one such as "d", or a custom one) in Excel's notation.
        /// </summary>
        public static string FormatDotNetToXL(string format)
        {
            DateTimeFormatInfo info = CultureInfo.CurrentCulture.DateTimeFormat;
            switch (format)
            {
                case "d": format = info.ShortDatePattern; break;
                case "D": format = info.LongDatePattern; break;
                case "t": format = info.ShortTimePattern; break;
                case "T": format = info.LongTimePattern; break;
                case "g": format = info.ShortDatePattern + " " + info.ShortTimePattern; break;
                case "G": format = info.ShortDatePattern + " " + info.LongTimePattern; break;
            }
            var result = new StringBuilder();
            for (int i = 0; i < format.Length; i++)
            {
                char c = format[i];
                if (c == 't')
                {
                    while (i + 1 < format.Length && format[i + 1] == 't')
                    {
                        i++;
                    }
                    result.Append("AM/PM");
                }
                else if (c == '/' || c == ':')
                {
                    result.Append('\\').Append(c == '/' ? info.DateSeparator : info.TimeSeparator);
                }
                else
                {
                    result.Append(c == 'M' ? 'm' : c == 'H' ? 'h' : c);
                }
            }
            return result.ToString();
        }

        /// <summary>
        /// An Excel date and time format in .NET's notation: "m" next to hours or seconds is minutes, else the
        /// month; hours are 24-hour unless the format has AM/PM.
        /// </summary>
        public static string FormatXLToDotNet(string format)
        {
            bool twelveHour = format.ToUpperInvariant().Contains("AM/PM");
            string text = format.Replace("AM/PM", "tt").Replace("am/pm", "tt").Replace("\\", "");
            var result = new StringBuilder();
            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                if (c == 'm')
                {
                    int end = i;
                    while (end < text.Length && text[end] == 'm')
                    {
                        end++;
                    }
                    string before = text.Substring(0, i).TrimEnd(':', ' ');
                    string after = text.Substring(end).TrimStart(':', ' ');
                    bool minutes = before.EndsWith("h") || before.EndsWith("H") || after.StartsWith("s");
                    result.Append(minutes ? 'm' : 'M', end - i);
                    i = end - 1;
                }
                else if (c == 'h' && !twelveHour)
                {
                    result.Append('H');
                }
                else
                {
                    result.Append(c);
                }
            }
            return result.ToString();
        }

        internal void WriteTo(ExcelStyle style)
        {
            if (Font != null)
            {
                style.Font.Name = Font.Name;
                style.Font.Size = Font.SizeInPoints;
                style.Font.Bold = Font.Bold;
                style.Font.Italic = Font.Italic;
                style.Font.UnderLine = Font.Underline;
                style.Font.Strike = Font.Strikeout;
            }
            if (!ForeColor.IsEmpty)
            {
                style.Font.Color.SetColor(ForeColor);
            }
            if (!BackColor.IsEmpty)
            {
                style.Fill.PatternType = ExcelFillStyle.Solid;
                style.Fill.BackgroundColor.SetColor(BackColor);
            }
            style.HorizontalAlignment = AlignHorz == XLAlignHorzEnum.Center ? ExcelHorizontalAlignment.Center : ExcelHorizontalAlignment.General;
            style.VerticalAlignment = AlignVert == XLAlignVertEnum.Center ? ExcelVerticalAlignment.Center : ExcelVerticalAlignment.Bottom;
            WriteBorder(style.Border.Left, BorderLeft);
            WriteBorder(style.Border.Right, BorderRight);
            WriteBorder(style.Border.Top, BorderTop);
            WriteBorder(style.Border.Bottom, BorderBottom);
            if (!string.IsNullOrEmpty(Format))
            {
                style.Numberformat.Format = Format;
            }
            style.WrapText = WordWrap;
        }

        private void WriteBorder(ExcelBorderItem side, XLLineStyleEnum lineStyle)
        {
            switch (lineStyle)
            {
                case XLLineStyleEnum.Thin: side.Style = ExcelBorderStyle.Thin; break;
                case XLLineStyleEnum.Double: side.Style = ExcelBorderStyle.Double; break;
                default: side.Style = ExcelBorderStyle.None; break;
            }
            if (lineStyle != XLLineStyleEnum.None && !BorderColor.IsEmpty)
            {
                side.Color.SetColor(BorderColor);
            }
        }
    }
}
