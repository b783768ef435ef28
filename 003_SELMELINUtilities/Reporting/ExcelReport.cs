using System;
using System.Collections;
using System.Collections.Generic;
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
    /// names, in declaration order.
    /// </summary>
    public class ExcelReport<T>
    {
        private readonly List<Tuple<object, int, int>> specificCells = new List<Tuple<object, int, int>>();

        /// <summary>
        /// Keeps a value to be written at the given zero-based row and column of the first sheet
        /// when the workbook is exported, over whatever the data put there.
        /// </summary>
        public void WriteValueToSpecificCell(object value, int row, int column)
        {
            specificCells.Add(new Tuple<object, int, int>(value, row, column));
        }

        /// <summary>
        /// One sheet named sheetName with a row per item; excludedColumns names properties to
        /// leave out besides those marked ExcelReportIgnore.
        /// </summary>
        public byte[] ExportExcel(IEnumerable<T> data, string sheetName, bool showHeader = true, List<string> excludedColumns = null)
        {
            using (ExcelPackage package = new ExcelPackage())
            {
                ExcelWorksheet sheet = package.Workbook.Worksheets.Add(SheetName(sheetName, package));
                WriteSheet(sheet, data, typeof(T), excludedColumns, showHeader);
                WriteSpecificCells(sheet);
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
                    WriteSheet(sheet, entry.Value.Item1 as IEnumerable, entry.Value.Item3, entry.Value.Item2, showHeader);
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
        /// IDictionary&lt;string, object&gt;), in the order of the first row's keys. headers, when
        /// given, are written in place of the keys; excludedColumns names keys to leave out.
        /// </summary>
        public byte[] ExportExcelWithDynamicProperties(List<dynamic> data, string sheetName, List<string> headers, List<string> excludedColumns, bool showHeader, bool autoFitColumns, bool boldHeader)
        {
            using (ExcelPackage package = new ExcelPackage())
            {
                ExcelWorksheet sheet = package.Workbook.Worksheets.Add(SheetName(sheetName, package));
                List<IDictionary<string, object>> rows = data.Cast<object>().Select(x => (IDictionary<string, object>)x).ToList();
                List<string> keys = new List<string>();
                foreach (IDictionary<string, object> row in rows)
                {
                    foreach (string key in row.Keys)
                    {
                        if (!keys.Contains(key) && (excludedColumns == null || !excludedColumns.Contains(key)))
                        {
                            keys.Add(key);
                        }
                    }
                }

                int rowIndex = 1;
                if (showHeader)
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
                            SetCell(sheet.Cells[rowIndex, c + 1], value);
                        }
                    }
                    rowIndex++;
                }
                if (autoFitColumns && sheet.Dimension != null)
                {
                    sheet.Cells[sheet.Dimension.Address].AutoFitColumns();
                }
                WriteSpecificCells(sheet);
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

        private static void WriteSheet(ExcelWorksheet sheet, IEnumerable data, Type rowType, List<string> excludedColumns, bool showHeader)
        {
            List<Tuple<PropertyInfo, string>> columns = GetColumns(rowType, excludedColumns);
            int rowIndex = 1;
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

        private void WriteSpecificCells(ExcelWorksheet sheet)
        {
            foreach (Tuple<object, int, int> cell in specificCells)
            {
                SetCell(sheet.Cells[cell.Item2 + 1, cell.Item3 + 1], cell.Item1);
            }
        }

        private static string SheetName(string name, ExcelPackage package)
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
            while (package.Workbook.Worksheets.Any(s => s.Name.Equals(unique, StringComparison.OrdinalIgnoreCase)))
            {
                string suffix = "_" + n++;
                unique = (result.Length + suffix.Length > 31 ? result.Substring(0, 31 - suffix.Length) : result) + suffix;
            }
            return unique;
        }
    }
}
