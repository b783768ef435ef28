// Stand-in for ComponentOne Excel (C1.C1Excel, not served): a cell of an XLSheet, whose value is kept in the EPPlus
// worksheet.
using System;
using System.Globalization;
using OfficeOpenXml;

namespace C1.C1Excel
{
    public class XLCell
    {
        private readonly XLSheet sheet;

        internal XLCell(XLSheet sheet, int row, int col)
        {
            this.sheet = sheet;
            Row = row;
            Col = col;
        }

        internal int Row { get; private set; }

        internal int Col { get; private set; }

        /// <summary>
        /// Text, a number (read back as double), a DateTime (numbers in date-formatted cells read back as dates),
        /// a bool, or null for an empty cell.
        /// </summary>
        public object Value
        {
            get
            {
                ExcelRange range = sheet.Worksheet.Cells[Row + 1, Col + 1];
                object value = range.Value;
                if (value is double && IsDateFormat(range.Style.Numberformat.NumFmtID, range.Style.Numberformat.Format))
                {
                    return DateTime.FromOADate((double)value);
                }
                return value;
            }
            set
            {
                sheet.Worksheet.Cells[Row + 1, Col + 1].Value = value;
            }
        }

        public XLStyle Style { get; set; }

        /// <summary>
        /// The value as text, in the cell style's format when it has one; empty for an empty cell.
        /// </summary>
        public string Text
        {
            get
            {
                object value = Value;
                if (value == null)
                {
                    return "";
                }
                if (Style != null && !string.IsNullOrEmpty(Style.Format) && value is IFormattable)
                {
                    return ((IFormattable)value).ToString(XLStyle.FormatXLToDotNet(Style.Format), CultureInfo.CurrentCulture);
                }
                return Convert.ToString(value, CultureInfo.CurrentCulture);
            }
        }

        private static bool IsDateFormat(int numFmtId, string format)
        {
            if ((numFmtId >= 14 && numFmtId <= 22) || (numFmtId >= 45 && numFmtId <= 47))
            {
                return true;
            }
            if (numFmtId < 164 || string.IsNullOrEmpty(format))
            {
                return false;
            }
            string plain = System.Text.RegularExpressions.Regex.Replace(format, "\"[^\"]*\"|\\[[^\\]]*\\]|\\\\.", "").ToLowerInvariant();
            return plain.IndexOfAny(new[] { 'y', 'd' }) >= 0 || (plain.Contains("h") && plain.Contains("m"));
        }
    }
}
