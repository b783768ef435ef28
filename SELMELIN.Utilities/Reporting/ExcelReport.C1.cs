using System;
using System.Drawing;
using C1.C1Excel;

namespace SELMELIN.Utilities.Reporting
{
    /// <summary>
    /// Column sizing for the sheets that callers build themselves with C1XLBook.
    /// </summary>
    public partial class ExcelReport<T>
    {
        /// <summary>
        /// Makes each column, from startColumn on, as wide as the longest text in it (all rows),
        /// measured in the book's default font.
        /// </summary>
        public static void AutoSizeColumns(ref XLSheet sheet, int startColumn)
        {
            SizeColumns(sheet, startColumn, 0);
        }

        /// <summary>
        /// Makes every column as wide as the longest text in it from row startRow down, measured
        /// in the book's default font.
        /// </summary>
        public void AutoSizeColumns(XLSheet sheet, int startRow)
        {
            SizeColumns(sheet, 0, startRow);
        }

        private static void SizeColumns(XLSheet sheet, int firstColumn, int firstRow)
        {
            Font font = sheet.Book != null && sheet.Book.DefaultFont != null ? sheet.Book.DefaultFont : SystemFonts.DefaultFont;
            using (Bitmap bitmap = new Bitmap(1, 1))
            using (Graphics graphics = Graphics.FromImage(bitmap))
            {
                int columns = sheet.Columns.Count;
                int rows = sheet.Rows.Count;
                for (int c = Math.Max(0, firstColumn); c < columns; c++)
                {
                    int widest = 0;
                    for (int r = Math.Max(0, firstRow); r < rows; r++)
                    {
                        object value = sheet[r, c].Value;
                        string text = value == null ? null : value.ToString();
                        if (string.IsNullOrEmpty(text))
                        {
                            continue;
                        }
                        widest = Math.Max(widest, (int)Math.Ceiling(graphics.MeasureString(text, font).Width));
                    }
                    if (widest > 0)
                    {
                        sheet.Columns[c].Width = C1XLBook.PixelsToTwips(widest + 10);
                    }
                }
            }
        }
    }
}
