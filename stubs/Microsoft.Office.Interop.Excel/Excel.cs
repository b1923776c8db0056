// Stand-in for Excel (Microsoft.Office.Interop.Excel), which this machine has neither as a
// package nor as a program. It holds only the members FuncContextMenu.ExportXls and
// ExportXlsSwap call. It keeps the values written into the sheet, and SaveAs writes them to the
// file as text: one line per sheet row, cells separated by tabs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Microsoft.Office.Interop.Excel
{
    public enum XlLineStyle { xlContinuous = 1 }

    public enum XlSaveAsAccessMode { xlNoChange = 1 }

    public enum XlFileFormat { xlExcel8 = 56 }

    /// <summary>Stand-in for Excel's application: one sheet, shared by its workbook.</summary>
    public class Application
    {
        internal readonly Dictionary<long, object> Sheet = new Dictionary<long, object>();

        public Application()
        {
            Workbooks = new Workbooks(this);
        }

        public Workbooks Workbooks { get; private set; }

        /// <summary>The whole sheet; Cells[row, column] is one cell (1-based).</summary>
        public Range Cells
        {
            get { return new Range(this, 1, 1, int.MaxValue, int.MaxValue); }
        }

        public bool Visible { get; set; }

        public bool DisplayAlerts { get; set; }

        public string Version
        {
            get { return "12"; }
        }

        public Range get_Range(object cell1, object cell2)
        {
            Range a = (Range)cell1, b = (Range)cell2;
            return new Range(this, Math.Min(a.Row, b.Row), Math.Min(a.Column, b.Column),
                Math.Max(a.Row, b.Row), Math.Max(a.Column, b.Column));
        }

        public void Quit()
        {
        }

        internal static long Key(int row, int column)
        {
            return ((long)row << 32) | (uint)column;
        }
    }

    /// <summary>Stand-in for Excel's workbook list.</summary>
    public class Workbooks
    {
        private readonly Application _app;

        internal Workbooks(Application app)
        {
            _app = app;
        }

        public Workbook Add(object template)
        {
            return new Workbook(_app);
        }
    }

    /// <summary>Stand-in for Excel's workbook: saves the sheet as tab-separated text.</summary>
    public class Workbook
    {
        private readonly Application _app;

        internal Workbook(Application app)
        {
            _app = app;
        }

        public void SaveAs(object Filename, object FileFormat, object Password, object WriteResPassword,
            object ReadOnlyRecommended, object CreateBackup, XlSaveAsAccessMode AccessMode,
            object ConflictResolution, object AddToMru, object TextCodepage, object TextVisualLayout,
            object Local)
        {
            int rows = 0, columns = 0;
            foreach (long key in _app.Sheet.Keys)
            {
                rows = Math.Max(rows, (int)(key >> 32));
                columns = Math.Max(columns, (int)(key & 0xFFFFFFFF));
            }
            StringBuilder sb = new StringBuilder();
            for (int r = 1; r <= rows; r++)
            {
                for (int c = 1; c <= columns; c++)
                {
                    object value;
                    if (c > 1) sb.Append('\t');
                    if (_app.Sheet.TryGetValue(Application.Key(r, c), out value) && value != null)
                        sb.Append(value);
                }
                sb.Append("\r\n");
            }
            File.WriteAllText(Filename.ToString(), sb.ToString(), Encoding.UTF8);
        }

        public void Close(object SaveChanges, object Filename, object RouteWorkbook)
        {
        }
    }

    /// <summary>Stand-in for Excel's range: a block of cells, from Row/Column to its far corner.</summary>
    public class Range
    {
        private readonly Application _app;
        private readonly int _lastRow, _lastColumn;

        internal Range(Application app, int row, int column, int lastRow, int lastColumn)
        {
            _app = app;
            Row = row;
            Column = column;
            _lastRow = lastRow;
            _lastColumn = lastColumn;
            Borders = new Borders();
        }

        internal int Row { get; private set; }

        internal int Column { get; private set; }

        /// <summary>The cell at (row, column), counted from this range's first cell.</summary>
        public object this[object RowIndex, object ColumnIndex]
        {
            get
            {
                int r = Row + Convert.ToInt32(RowIndex) - 1, c = Column + Convert.ToInt32(ColumnIndex) - 1;
                return new Range(_app, r, c, r, c);
            }
            set
            {
                _app.Sheet[Application.Key(Row + Convert.ToInt32(RowIndex) - 1, Column + Convert.ToInt32(ColumnIndex) - 1)] = value;
            }
        }

        public object ColumnWidth { get; set; }

        public Borders Borders { get; private set; }

        /// <summary>Writes a value, or a 2-D array of values, into the range from its first cell.</summary>
        public void set_Value(object RangeValueDataType, object value)
        {
            object[,] values = value as object[,];
            if (values == null)
            {
                _app.Sheet[Application.Key(Row, Column)] = value;
                return;
            }
            for (int r = 0; r < values.GetLength(0) && Row + r <= _lastRow; r++)
                for (int c = 0; c < values.GetLength(1) && Column + c <= _lastColumn; c++)
                {
                    // An empty element leaves an empty cell.
                    if (values[r, c] == null) _app.Sheet.Remove(Application.Key(Row + r, Column + c));
                    else _app.Sheet[Application.Key(Row + r, Column + c)] = values[r, c];
                }
        }
    }

    /// <summary>Stand-in for a range's borders: only the line style is kept.</summary>
    public class Borders
    {
        public object LineStyle { get; set; }
    }
}
