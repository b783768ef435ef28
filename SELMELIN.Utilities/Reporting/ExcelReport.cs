using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Dynamic;
using System.IO;
using System.Linq;
using System.Reflection;
using OfficeOpenXml;
using OfficeOpenXml.Style;

namespace SELMELIN.Utilities.Reporting
{
    /// <summary>
    /// Writes lists of objects to an xlsx workbook. The columns of a row type are its public
    /// properties: ExcelReportIgnore leaves a property out, ExcelReportColumn gives its header and
    /// its place (position, from 0); properties with neither follow the placed ones under their own
    /// names, in declaration order. A workbook loaded with LoadExistingExcelFile is written into
    /// instead of a new one: its first sheet gets the data from the given row on, under the
    /// template's own header rows. Rows and columns given to the members count from 0.
    /// </summary>
    public partial class ExcelReport<T>
    {
        private readonly List<Tuple<object, int, int>> specificCells = new List<Tuple<object, int, int>>();
        private ExcelPackage template;
        private int templateStartRow;

        /// <summary>
        /// Keeps a value to be written at the given row and column of the first sheet when the
        /// workbook is exported, over whatever the data put there.
        /// </summary>
        public void WriteValueToSpecificCell(object value, int row, int column)
        {
            specificCells.Add(new Tuple<object, int, int>(value, row, column));
        }

        /// <summary>
        /// Opens an xlsx file as the template of the export: the data of the next export goes into
        /// its first sheet from row startRow on, with no header of its own.
        /// </summary>
        public void LoadExistingExcelFile(string path, int startRow)
        {
            if (template != null)
            {
                template.Dispose();
            }
            template = new ExcelPackage(new FileInfo(path));
            if (template.Workbook.Worksheets.Count == 0)
            {
                template.Workbook.Worksheets.Add("Sheet1");
            }
            templateStartRow = startRow;
        }

        /// <summary>
        /// Writes the totals row under the data: the target, the achieved visits and the achieved
        /// share, in three cells from the given column on.
        /// </summary>
        public void ConstructDataFooterCustom(int column, int row, decimal sumTarget, decimal sumActual, string sumActualPercentage)
        {
            ExcelWorksheet sheet = TemplateSheet();
            SetCell(sheet.Cells[row + 1, column + 1], sumTarget);
            SetCell(sheet.Cells[row + 1, column + 2], sumActual);
            SetCell(sheet.Cells[row + 1, column + 3], sumActualPercentage);
            sheet.Cells[row + 1, column + 1, row + 1, column + 3].Style.Font.Bold = true;
        }

        /// <summary>
        /// Writes the per-day columns of the visit rows from startColumn on: for each date a group
        /// of four columns (comment, check-in, check-out and a link to the supporting material),
        /// read from the row keys "comments_", "in_", "out_" and "url_" followed by the date as
        /// "dd_mmmm_yyyy". The date heads its group on the row above startRow (the template's
        /// last header row) and the row under the data gets the visits of the day and their share
        /// of the target.
        /// </summary>
        public void WriteDynamicPropToExcelCustom(List<dynamic> data, List<DateTime> dates, decimal sumVisitTarget, int startColumn, int startRow)
        {
            ExcelWorksheet sheet = TemplateSheet();
            List<IDictionary<string, object>> rows = data.Cast<object>().Select(x => (IDictionary<string, object>)x).ToList();
            string[] parts = { "comments_", "in_", "out_", "url_" };
            for (int d = 0; d < dates.Count; d++)
            {
                string suffix = dates[d].ToString("dd - MMMM - yyyy", CultureInfo.InvariantCulture).Replace(" - ", "_").ToLower();
                int firstColumn = startColumn + d * parts.Length + 1;
                if (startRow > 0)
                {
                    ExcelRange head = sheet.Cells[startRow, firstColumn, startRow, firstColumn + parts.Length - 1];
                    head.Merge = true;
                    head.Value = dates[d].ToString("dd/MM/yyyy", CultureInfo.InvariantCulture);
                    head.Style.Font.Bold = true;
                    head.Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;
                }
                int visits = 0;
                for (int r = 0; r < rows.Count; r++)
                {
                    bool visited = false;
                    for (int p = 0; p < parts.Length; p++)
                    {
                        object value;
                        if (!rows[r].TryGetValue(parts[p] + suffix, out value) || value == null || value.ToString() == string.Empty)
                        {
                            continue;
                        }
                        ExcelRange cell = sheet.Cells[startRow + r + 1, firstColumn + p];
                        if (parts[p] == "url_")
                        {
                            cell.Hyperlink = new Uri(value.ToString(), UriKind.RelativeOrAbsolute);
                            cell.Value = value.ToString();
                        }
                        else
                        {
                            SetCell(cell, value);
                        }
                        visited |= parts[p] == "in_";
                    }
                    if (visited)
                    {
                        visits++;
                    }
                }
                int footerRow = startRow + rows.Count + 1;
                SetCell(sheet.Cells[footerRow, firstColumn + 1], visits);
                if (sumVisitTarget != 0)
                {
                    SetCell(sheet.Cells[footerRow, firstColumn + 2], Math.Round(visits / sumVisitTarget * 100, 2).ToString(CultureInfo.InvariantCulture) + "%");
                }
            }
        }

        /// <summary>
        /// One sheet named sheetName with a row per item; excludedColumns names properties to
        /// leave out besides those marked ExcelReportIgnore.
        /// </summary>
        public byte[] ExportExcel(IEnumerable<T> data, string sheetName, bool showHeader = true, List<string> excludedColumns = null)
        {
            using (ExcelPackage package = template ?? new ExcelPackage())
            {
                ExcelWorksheet sheet = DataSheet(package, sheetName);
                WriteSheet(sheet, data, typeof(T), excludedColumns, showHeader && template == null, template != null ? templateStartRow : 0);
                WriteSpecificCells(sheet);
                template = null;
                return package.GetAsByteArray();
            }
        }

        /// <summary>
        /// One sheet per entry: the key is the sheet name, Item1 the list of rows, Item2 the
        /// properties to leave out and Item3 the row type whose properties give the columns.
        /// </summary>
        public byte[] ExportExcelWithMultipleSheets(Dictionary<string, Tuple<object, List<string>, Type>> sheets, bool showHeader = true)
        {
            using (ExcelPackage package = new ExcelPackage())
            {
                foreach (KeyValuePair<string, Tuple<object, List<string>, Type>> entry in sheets)
                {
                    ExcelWorksheet sheet = package.Workbook.Worksheets.Add(SheetName(entry.Key, package));
                    WriteSheet(sheet, entry.Value.Item1 as IEnumerable, entry.Value.Item3, entry.Value.Item2, showHeader, 0);
                }
                if (package.Workbook.Worksheets.Count == 0)
                {
                    package.Workbook.Worksheets.Add("Sheet1");
                }
                WriteSpecificCells(package.Workbook.Worksheets[1]);
                return package.GetAsByteArray();
            }
        }

        /// <summary>
        /// One sheet from rows whose columns are the keys of each row (ExpandoObject or any
        /// IDictionary&lt;string, object&gt;), in the order of the rows' keys. headers, when given,
        /// are written in place of the keys. A cell whose text is a key of valuesWithCellStyles gets
        /// that style: "BackColor" and "SetBorderColor" as "r,g,b", "BorderTop", "BorderRight",
        /// "BorderBottom" and "BorderLeft" as Excel line style codes (1 thin, 2 medium, 3 dashed,
        /// 4 dotted, 5 thick, 6 double, 7 hair ...).
        /// </summary>
        public byte[] ExportExcelWithDynamicProperties(List<dynamic> data, string sheetName, List<string> headers = null, Dictionary<string, Dictionary<string, string>> valuesWithCellStyles = null, bool showHeader = true, bool autoFitColumns = true, bool boldHeader = true)
        {
            using (ExcelPackage package = template ?? new ExcelPackage())
            {
                bool fromTemplate = template != null;
                ExcelWorksheet sheet = DataSheet(package, sheetName);
                List<IDictionary<string, object>> rows = data.Cast<object>().Select(x => (IDictionary<string, object>)x).ToList();
                List<string> keys = new List<string>();
                foreach (IDictionary<string, object> row in rows)
                {
                    foreach (string key in row.Keys)
                    {
                        if (!keys.Contains(key))
                        {
                            keys.Add(key);
                        }
                    }
                }

                int rowIndex = fromTemplate ? templateStartRow + 1 : 1;
                if (showHeader && !fromTemplate)
                {
                    for (int c = 0; c < keys.Count; c++)
                    {
                        sheet.Cells[1, c + 1].Value = headers != null && c < headers.Count ? headers[c] : keys[c];
                    }
                    if (boldHeader && keys.Count > 0)
                    {
                        sheet.Cells[1, 1, 1, keys.Count].Style.Font.Bold = true;
                    }
                    rowIndex++;
                }
                foreach (IDictionary<string, object> row in rows)
                {
                    for (int c = 0; c < keys.Count; c++)
                    {
                        object value;
                        if (row.TryGetValue(keys[c], out value))
                        {
                            ExcelRange cell = sheet.Cells[rowIndex, c + 1];
                            SetCell(cell, value);
                            Dictionary<string, string> style;
                            if (value != null && valuesWithCellStyles != null && valuesWithCellStyles.TryGetValue(value.ToString(), out style))
                            {
                                ApplyStyle(cell, style);
                            }
                        }
                    }
                    rowIndex++;
                }
                if (autoFitColumns && sheet.Dimension != null)
                {
                    sheet.Cells[sheet.Dimension.Address].AutoFitColumns();
                }
                WriteSpecificCells(sheet);
                template = null;
                return package.GetAsByteArray();
            }
        }

        /// <summary>
        /// The columns of a row type: its public properties less the ignored and excluded ones,
        /// placed ones first by position, then the rest in declaration order.
        /// </summary>
        private static List<Tuple<PropertyInfo, string>> GetColumns(Type rowType, List<string> excludedColumns = null)
        {
            List<Tuple<PropertyInfo, string, int>> columns = new List<Tuple<PropertyInfo, string, int>>();
            if (rowType == null || rowType.IsPrimitive || rowType == typeof(string) || rowType == typeof(object))
            {
                return new List<Tuple<PropertyInfo, string>>();
            }
            int unplaced = 0;
            foreach (PropertyInfo property in rowType.GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (property.GetIndexParameters().Length > 0 || !property.CanRead)
                {
                    continue;
                }
                if (property.GetCustomAttributes(typeof(ExcelReportIgnoreAttribute), true).Length > 0)
                {
                    continue;
                }
                if (excludedColumns != null && excludedColumns.Contains(property.Name))
                {
                    continue;
                }
                ExcelReportColumnAttribute column = (ExcelReportColumnAttribute)property.GetCustomAttributes(typeof(ExcelReportColumnAttribute), true).FirstOrDefault();
                if (column != null)
                {
                    columns.Add(new Tuple<PropertyInfo, string, int>(property, column.columnName ?? property.Name, column.position));
                }
                else
                {
                    columns.Add(new Tuple<PropertyInfo, string, int>(property, property.Name, int.MaxValue - 100000 + unplaced++));
                }
            }
            return columns.OrderBy(x => x.Item3).Select(x => new Tuple<PropertyInfo, string>(x.Item1, x.Item2)).ToList();
        }

        private static void WriteSheet(ExcelWorksheet sheet, IEnumerable data, Type rowType, List<string> excludedColumns, bool showHeader, int startRow)
        {
            List<Tuple<PropertyInfo, string>> columns = GetColumns(rowType, excludedColumns);
            int rowIndex = startRow + 1;
            if (showHeader && columns.Count > 0)
            {
                for (int c = 0; c < columns.Count; c++)
                {
                    sheet.Cells[1, c + 1].Value = columns[c].Item2;
                }
                sheet.Cells[1, 1, 1, columns.Count].Style.Font.Bold = true;
                rowIndex++;
            }
            if (data != null)
            {
                foreach (object item in data)
                {
                    if (item == null)
                    {
                        continue;
                    }
                    for (int c = 0; c < columns.Count; c++)
                    {
                        SetCell(sheet.Cells[rowIndex, c + 1], columns[c].Item1.GetValue(item, null));
                    }
                    rowIndex++;
                }
            }
            if (sheet.Dimension != null)
            {
                sheet.Cells[sheet.Dimension.Address].AutoFitColumns();
            }
        }

        private static void SetCell(ExcelRange cell, object value)
        {
            if (value == null)
            {
                return;
            }
            if (value is DateTime)
            {
                cell.Value = (DateTime)value;
                cell.Style.Numberformat.Format = ((DateTime)value).TimeOfDay == TimeSpan.Zero ? "dd/MM/yyyy" : "dd/MM/yyyy HH:mm";
            }
            else if (value is Enum)
            {
                cell.Value = value.ToString();
            }
            else if (value is string || value.GetType().IsPrimitive || value is decimal)
            {
                cell.Value = value;
            }
            else
            {
                cell.Value = Convert.ToString(value);
            }
        }

        private static void ApplyStyle(ExcelRange cell, Dictionary<string, string> style)
        {
            string value;
            if (style.TryGetValue("BackColor", out value))
            {
                cell.Style.Fill.PatternType = ExcelFillStyle.Solid;
                cell.Style.Fill.BackgroundColor.SetColor(ParseColor(value));
            }
            if (style.TryGetValue("BorderTop", out value))
            {
                cell.Style.Border.Top.Style = BorderStyle(value);
            }
            if (style.TryGetValue("BorderRight", out value))
            {
                cell.Style.Border.Right.Style = BorderStyle(value);
            }
            if (style.TryGetValue("BorderBottom", out value))
            {
                cell.Style.Border.Bottom.Style = BorderStyle(value);
            }
            if (style.TryGetValue("BorderLeft", out value))
            {
                cell.Style.Border.Left.Style = BorderStyle(value);
            }
            if (style.TryGetValue("SetBorderColor", out value))
            {
                Color color = ParseColor(value);
                cell.Style.Border.Top.Color.SetColor(color);
                cell.Style.Border.Right.Color.SetColor(color);
                cell.Style.Border.Bottom.Color.SetColor(color);
                cell.Style.Border.Left.Color.SetColor(color);
            }
        }

        private static Color ParseColor(string rgb)
        {
            int[] parts = rgb.Split(',').Select(p => int.Parse(p.Trim(), CultureInfo.InvariantCulture)).ToArray();
            return Color.FromArgb(parts[0], parts[1], parts[2]);
        }

        /// <summary>Excel's line style codes as EPPlus border styles.</summary>
        private static ExcelBorderStyle BorderStyle(string code)
        {
            switch (int.Parse(code, CultureInfo.InvariantCulture))
            {
                case 0: return ExcelBorderStyle.None;
                case 1: return ExcelBorderStyle.Thin;
                case 2: return ExcelBorderStyle.Medium;
                case 3: return ExcelBorderStyle.Dashed;
                case 4: return ExcelBorderStyle.Dotted;
                case 5: return ExcelBorderStyle.Thick;
                case 6: return ExcelBorderStyle.Double;
                case 7: return ExcelBorderStyle.Hair;
                case 8: return ExcelBorderStyle.MediumDashed;
                case 9: return ExcelBorderStyle.DashDot;
                case 10: return ExcelBorderStyle.MediumDashDot;
                case 11: return ExcelBorderStyle.DashDotDot;
                default: return ExcelBorderStyle.MediumDashDotDot;
            }
        }

        private ExcelWorksheet TemplateSheet()
        {
            if (template == null)
            {
                template = new ExcelPackage();
                template.Workbook.Worksheets.Add("Sheet1");
            }
            return template.Workbook.Worksheets[1];
        }

        private ExcelWorksheet DataSheet(ExcelPackage package, string sheetName)
        {
            if (package == template)
            {
                ExcelWorksheet sheet = package.Workbook.Worksheets[1];
                string name = SheetName(sheetName, package, sheet);
                if (!sheet.Name.Equals(name, StringComparison.OrdinalIgnoreCase))
                {
                    sheet.Name = name;
                }
                return sheet;
            }
            return package.Workbook.Worksheets.Add(SheetName(sheetName, package));
        }

        private void WriteSpecificCells(ExcelWorksheet sheet)
        {
            foreach (Tuple<object, int, int> cell in specificCells)
            {
                SetCell(sheet.Cells[cell.Item2 + 1, cell.Item3 + 1], cell.Item1);
            }
        }

        private static string SheetName(string name, ExcelPackage package, ExcelWorksheet renamed = null)
        {
            string result = string.IsNullOrWhiteSpace(name) ? "Sheet" : name;
            foreach (char c in new[] { ':', '\\', '/', '?', '*', '[', ']' })
            {
                result = result.Replace(c, '_');
            }
            if (result.Length > 31)
            {
                result = result.Substring(0, 31);
            }
            string unique = result;
            int n = 1;
            while (package.Workbook.Worksheets.Any(s => s != renamed && s.Name.Equals(unique, StringComparison.OrdinalIgnoreCase)))
            {
                string suffix = "_" + n++;
                unique = (result.Length + suffix.Length > 31 ? result.Substring(0, 31 - suffix.Length) : result) + suffix;
            }
            return unique;
        }
    }
}
