// Stand-in for ComponentOne Excel (C1.C1Excel, not served): a sheet of a C1XLBook; cell values live in the EPPlus
// worksheet, while styles, merged ranges, row heights and column widths are written to it when the book is saved.
using System;
using System.Collections.Generic;
using System.Linq;
using OfficeOpenXml;

namespace C1.C1Excel
{
    public class XLSheet
    {
        private readonly Dictionary<long, XLCell> cells = new Dictionary<long, XLCell>();

        internal XLSheet(C1XLBook book, ExcelWorksheet worksheet, int position)
        {
            Book = book;
            Position = position;
            Worksheet = worksheet;
            MergedCells = new List<XLCellRange>();
            DefaultRowHeight = 300;
            Rows = new XLRowCollection(this);
            Columns = new XLColumnCollection();
            if (worksheet.Dimension != null)
            {
                Rows.EnsureCount(worksheet.Dimension.End.Row);
                Columns.EnsureCount(worksheet.Dimension.End.Column);
            }
        }

        public C1XLBook Book { get; private set; }

        public string Name
        {
            get { return Worksheet.Name; }
            set { Worksheet.Name = value; }
        }

        /// <summary>
        /// Row height, in twips, of rows whose height is not set.
        /// </summary>
        public int DefaultRowHeight { get; set; }

        public XLRowCollection Rows { get; private set; }

        public XLColumnCollection Columns { get; private set; }

        public List<XLCellRange> MergedCells { get; private set; }

        internal int Position { get; private set; }

        internal ExcelWorksheet Worksheet { get; private set; }

        /// <summary>
        /// The cell at the zero-based row and column; the sheet grows to hold it.
        /// </summary>
        public XLCell this[int row, int col]
        {
            get
            {
                Rows.EnsureCount(row + 1);
                Columns.EnsureCount(col + 1);
                return Cell(row, col);
            }
        }

        /// <summary>
        /// The cell at the zero-based row and column, or null when it lies outside the sheet or holds nothing.
        /// </summary>
        public XLCell GetCell(int row, int col)
        {
            if (row < 0 || col < 0 || row >= Rows.Count || col >= Columns.Count)
            {
                return null;
            }
            if (!cells.ContainsKey(Key(row, col)) && Worksheet.Cells[row + 1, col + 1].Value == null)
            {
                return null;
            }
            return Cell(row, col);
        }

        private XLCell Cell(int row, int col)
        {
            XLCell cell;
            if (!cells.TryGetValue(Key(row, col), out cell))
            {
                cell = new XLCell(this, row, col);
                cells[Key(row, col)] = cell;
            }
            return cell;
        }

        private static long Key(int row, int col)
        {
            return ((long)row << 20) | (uint)col;
        }

        internal void Rebind(ExcelWorksheet worksheet)
        {
            Worksheet = worksheet;
        }

        /// <summary>
        /// Puts the column, row and cell styles (a cell's own style over its row's over its column's), the
        /// merged ranges, row heights and column widths into the worksheet.
        /// </summary>
        internal void WriteLayout()
        {
            for (int c = 0; c < Columns.Count; c++)
            {
                XLColumn column = Columns[c];
                if (column.Width >= 0)
                {
                    Worksheet.Column(c + 1).Width = column.Width / 15.0 / 7.0;
                }
                if (column.Style != null)
                {
                    column.Style.WriteTo(Worksheet.Column(c + 1).Style);
                    for (int r = 0; r < Rows.Count; r++)
                    {
                        column.Style.WriteTo(Worksheet.Cells[r + 1, c + 1].Style);
                    }
                }
            }
            for (int r = 0; r < Rows.Count; r++)
            {
                XLRow row = Rows[r];
                if (row.Height >= 0)
                {
                    Worksheet.Row(r + 1).Height = row.Height / 20.0;
                }
                if (row.Style != null)
                {
                    row.Style.WriteTo(Worksheet.Row(r + 1).Style);
                    for (int c = 0; c < Columns.Count; c++)
                    {
                        row.Style.WriteTo(Worksheet.Cells[r + 1, c + 1].Style);
                    }
                }
            }
            foreach (XLCell cell in cells.Values)
            {
                ExcelRange range = Worksheet.Cells[cell.Row + 1, cell.Col + 1];
                if (cell.Style != null)
                {
                    cell.Style.WriteTo(range.Style);
                }
                if (range.Value is DateTime && string.IsNullOrEmpty(range.Style.Numberformat.Format.Replace("General", "")))
                {
                    range.Style.Numberformat.Format = XLStyle.FormatDotNetToXL("d");
                }
            }
            foreach (XLCellRange merged in MergedCells)
            {
                ExcelRange range = Worksheet.Cells[merged.RowFrom + 1, merged.ColFrom + 1, merged.RowTo + 1, merged.ColTo + 1];
                if (!range.Merge)
                {
                    range.Merge = true;
                }
            }
        }
    }

    /// <summary>
    /// A block of cells, from row and column to row and column (zero-based, both ends included).
    /// </summary>
    public class XLCellRange
    {
        public XLCellRange(int rowFrom, int rowTo, int colFrom, int colTo)
        {
            RowFrom = rowFrom;
            RowTo = rowTo;
            ColFrom = colFrom;
            ColTo = colTo;
        }

        public int RowFrom { get; set; }

        public int RowTo { get; set; }

        public int ColFrom { get; set; }

        public int ColTo { get; set; }
    }

    public class XLRow
    {
        private readonly XLSheet sheet;
        private readonly int index;
        private readonly Dictionary<int, Tuple<object, XLStyle>> copiedCells;

        internal XLRow(XLSheet sheet, int index)
        {
            this.sheet = sheet;
            this.index = index;
            Height = -1;
        }

        private XLRow(Dictionary<int, Tuple<object, XLStyle>> copiedCells)
        {
            this.copiedCells = copiedCells;
            Height = -1;
        }

        /// <summary>
        /// Height in twips; -1 for the sheet's default.
        /// </summary>
        public int Height { get; set; }

        public XLStyle Style { get; set; }

        /// <summary>
        /// A copy of the row with its cells' values and styles, to be added to a sheet with Rows.Add.
        /// </summary>
        public XLRow Clone()
        {
            var cellsCopy = new Dictionary<int, Tuple<object, XLStyle>>();
            for (int c = 0; c < CellCount; c++)
            {
                Tuple<object, XLStyle> cell = CellAt(c);
                if (cell != null)
                {
                    cellsCopy[c] = cell;
                }
            }
            return new XLRow(cellsCopy) { Height = Height, Style = Style };
        }

        internal int CellCount
        {
            get { return sheet != null ? sheet.Columns.Count : (copiedCells.Count == 0 ? 0 : copiedCells.Keys.Max() + 1); }
        }

        internal Tuple<object, XLStyle> CellAt(int col)
        {
            if (sheet == null)
            {
                Tuple<object, XLStyle> copied;
                return copiedCells.TryGetValue(col, out copied) ? copied : null;
            }
            XLCell cell = sheet.GetCell(index, col);
            return cell == null ? null : Tuple.Create(cell.Value, cell.Style);
        }
    }

    public class XLColumn
    {
        public XLColumn()
        {
            Width = -1;
        }

        /// <summary>
        /// Width in twips; -1 for the default.
        /// </summary>
        public int Width { get; set; }

        public XLStyle Style { get; set; }
    }

    public class XLRowCollection
    {
        private readonly XLSheet sheet;
        private readonly List<XLRow> rows = new List<XLRow>();

        internal XLRowCollection(XLSheet sheet)
        {
            this.sheet = sheet;
        }

        public int Count
        {
            get { return rows.Count; }
        }

        /// <summary>
        /// The row at the zero-based index; the sheet grows to hold it.
        /// </summary>
        public XLRow this[int index]
        {
            get
            {
                EnsureCount(index + 1);
                return rows[index];
            }
        }

        /// <summary>
        /// Appends a row (a Clone of another sheet's row) below the last one, with its cells.
        /// </summary>
        public void Add(XLRow row)
        {
            int index = rows.Count;
            EnsureCount(index + 1);
            rows[index].Height = row.Height;
            rows[index].Style = row.Style;
            for (int c = 0; c < row.CellCount; c++)
            {
                Tuple<object, XLStyle> cell = row.CellAt(c);
                if (cell != null)
                {
                    XLCell target = sheet[index, c];
                    target.Value = cell.Item1;
                    target.Style = cell.Item2;
                }
            }
        }

        internal void EnsureCount(int count)
        {
            while (rows.Count < count)
            {
                rows.Add(new XLRow(sheet, rows.Count));
            }
        }
    }

    public class XLColumnCollection
    {
        private readonly List<XLColumn> columns = new List<XLColumn>();

        public int Count
        {
            get { return columns.Count; }
        }

        /// <summary>
        /// The column at the zero-based index; the sheet grows to hold it.
        /// </summary>
        public XLColumn this[int index]
        {
            get
            {
                EnsureCount(index + 1);
                return columns[index];
            }
        }

        internal void EnsureCount(int count)
        {
            while (columns.Count < count)
            {
                columns.Add(new XLColumn());
            }
        }
    }
}
