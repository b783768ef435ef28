// Stand-in for ComponentOne Excel (C1.C1Excel, not served): a workbook, kept in and written by EPPlus 4.5.3.3, so that
// what is saved is a real .xlsx workbook; Excel 97-2003 (.xls) files are read through ExcelDataReader 3.6.0.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using ExcelDataReader;
using OfficeOpenXml;

namespace C1.C1Excel
{
    /// <summary>
    /// The file formats a book reads and writes: OpenXml and Xlsx stand for an Open XML (.xlsx) workbook, Biff8 for an
    /// Excel 97-2003 (.xls) one. A book is read as what its first bytes show, whatever format is named.
    /// </summary>
    public enum FileFormat
    {
        OpenXml = 0,
        Xlsx = 0,
        Biff8 = 1
    }

    public class C1XLBook : IDisposable
    {
        private ExcelPackage package;

        /// <summary>
        /// A new book holds one empty sheet, "Sheet1".
        /// </summary>
        public C1XLBook()
        {
            DefaultFont = new Font("Calibri", 11);
            package = new ExcelPackage();
            package.Workbook.Worksheets.Add("Sheet1");
            Sheets = new XLSheetCollection(this);
        }

        public XLSheetCollection Sheets { get; private set; }

        /// <summary>
        /// The font of cells that have no style of their own, and of new styles.
        /// </summary>
        public Font DefaultFont { get; set; }

        internal ExcelPackage Package
        {
            get { return package; }
        }

        /// <summary>
        /// Screen pixels (96 a inch) in twips (1440 a inch), the unit of row heights and column widths.
        /// </summary>
        public static int PixelsToTwips(int pixels)
        {
            return pixels * 15;
        }

        public void Load(string fileName)
        {
            Load(fileName, FileFormat.OpenXml);
        }

        public void Load(string fileName, FileFormat format)
        {
            using (FileStream stream = File.OpenRead(fileName))
            {
                Load(stream, format);
            }
        }

        /// <summary>
        /// Reads a workbook from the stream.
        /// </summary>
        public void Load(Stream stream)
        {
            Load(stream, FileFormat.OpenXml);
        }

        /// <summary>
        /// Reads a workbook, an .xlsx one or an Excel 97-2003 (.xls) one (its values only); which of the two it
        /// is, is read from the file's first bytes.
        /// </summary>
        public void Load(Stream stream, FileFormat format)
        {
            var copy = new MemoryStream();
            stream.CopyTo(copy);
            byte[] bytes = copy.ToArray();
            copy.Position = 0;
            if (bytes.Length >= 4 && bytes[0] == 0xD0 && bytes[1] == 0xCF && bytes[2] == 0x11 && bytes[3] == 0xE0)
            {
                package = ReadBiff(copy);
            }
            else if (bytes.Length >= 2 && bytes[0] == (byte)'P' && bytes[1] == (byte)'K')
            {
                package = new ExcelPackage(copy);
            }
            else
            {
                throw new NotSupportedException("The file is not an Excel workbook.");
            }
            Sheets = new XLSheetCollection(this);
        }

        private static ExcelPackage ReadBiff(Stream stream)
        {
            var result = new ExcelPackage();
            using (IExcelDataReader reader = ExcelReaderFactory.CreateBinaryReader(stream))
            {
                do
                {
                    ExcelWorksheet worksheet = result.Workbook.Worksheets.Add(reader.Name);
                    int row = 1;
                    while (reader.Read())
                    {
                        for (int col = 0; col < reader.FieldCount; col++)
                        {
                            worksheet.Cells[row, col + 1].Value = reader.GetValue(col);
                        }
                        row++;
                    }
                }
                while (reader.NextResult());
            }
            return result;
        }

        public void Save(string fileName)
        {
            Save(fileName, FileFormat.OpenXml);
        }

        public void Save(string fileName, FileFormat format)
        {
            using (FileStream stream = File.Create(fileName))
            {
                Save(stream, format);
            }
        }

        public void Save(Stream stream)
        {
            Save(stream, FileFormat.OpenXml);
        }

        /// <summary>
        /// Writes the book as an .xlsx workbook, with its styles, merged ranges, row heights and column widths.
        /// The book stays usable afterwards.
        /// </summary>
        public void Save(Stream stream, FileFormat format)
        {
            foreach (XLSheet sheet in Sheets)
            {
                sheet.WriteLayout();
            }
            byte[] bytes = package.GetAsByteArray();
            stream.Write(bytes, 0, bytes.Length);
            package = new ExcelPackage(new MemoryStream(bytes));
            foreach (XLSheet sheet in Sheets)
            {
                sheet.Rebind(package.Workbook.Worksheets[sheet.Position + 1]);
            }
        }

        public void Dispose()
        {
            package.Dispose();
        }
    }

    public class XLSheetCollection : IEnumerable<XLSheet>
    {
        private readonly C1XLBook book;
        private readonly List<XLSheet> sheets;

        internal XLSheetCollection(C1XLBook book)
        {
            this.book = book;
            sheets = book.Package.Workbook.Worksheets.Select((w, i) => new XLSheet(book, w, i)).ToList();
        }

        public int Count
        {
            get { return sheets.Count; }
        }

        public XLSheet this[int index]
        {
            get { return sheets[index]; }
        }

        /// <summary>
        /// The sheet of that name (without regard to case), or null.
        /// </summary>
        public XLSheet this[string name]
        {
            get { return sheets.FirstOrDefault(s => string.Equals(s.Name, name, StringComparison.OrdinalIgnoreCase)); }
        }

        /// <summary>
        /// Appends an empty sheet, named "Sheet" and the first number not yet taken.
        /// </summary>
        public XLSheet Add()
        {
            int number = sheets.Count + 1;
            while (this["Sheet" + number] != null)
            {
                number++;
            }
            var sheet = new XLSheet(book, book.Package.Workbook.Worksheets.Add("Sheet" + number), sheets.Count);
            sheets.Add(sheet);
            return sheet;
        }

        /// <summary>
        /// The position of the sheet of that name (without regard to case), or -1.
        /// </summary>
        public int IndexOf(string name)
        {
            return sheets.FindIndex(s => string.Equals(s.Name, name, StringComparison.OrdinalIgnoreCase));
        }

        public IEnumerator<XLSheet> GetEnumerator()
        {
            return sheets.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
