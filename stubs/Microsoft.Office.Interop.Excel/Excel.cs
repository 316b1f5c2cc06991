/*
 * Stand-in for the Office Excel interop assembly, which is not served and needs Excel over COM.
 * It holds only the types and members that MeltaTor.ExportToExcel calls: an application with its
 * workbooks, a workbook's worksheets, and ranges that keep their cell values in memory. Nothing is
 * shown and no file is written; Visible only records the request.
 */
using System.Collections.Generic;

namespace Microsoft.Office.Interop.Excel
{
    public class Application
    {
        public bool Visible { get; set; }
        public Workbooks Workbooks { get; } = new Workbooks();
    }

    public class Workbooks : List<_Workbook>
    {
        public _Workbook Add(object template)
        {
            var book = new _Workbook();
            base.Add(book);
            return book;
        }
    }

    public class _Workbook
    {
        public Sheets Worksheets { get; } = new Sheets { new _Worksheet() };
    }

    public class Sheets : List<_Worksheet>
    {
        /// <summary>One-based, as in Excel.</summary>
        public object get_Item(object index) => this[(int)index - 1];
    }

    public class _Worksheet
    {
        public Dictionary<(int Row, int Column), object> Cells { get; } = new Dictionary<(int, int), object>();
        public Dictionary<int, double> ColumnWidths { get; } = new Dictionary<int, double>();

        /// <summary>A cell name such as "B3" gives row 3, column 2; the second argument is unused.</summary>
        public Range get_Range(object cell, object unused)
        {
            var name = cell.ToString();
            int i = 0, column = 0;
            for (; i < name.Length && char.IsLetter(name[i]); i++)
                column = column * 26 + char.ToUpperInvariant(name[i]) - 'A' + 1;
            return new Range(this, int.Parse(name.Substring(i)), column, 1, 1);
        }
    }

    public class Range
    {
        readonly _Worksheet sheet;
        public int Row { get; }
        public int Column { get; }
        public int RowCount { get; }
        public int ColumnCount { get; }
        public Font Font { get; } = new Font();
        public Range Columns => this;

        public Range(_Worksheet sheet, int row, int column, int rows, int columns)
        {
            this.sheet = sheet;
            Row = row;
            Column = column;
            RowCount = rows;
            ColumnCount = columns;
        }

        public Range get_Resize(object rows, object columns) => new Range(sheet, Row, Column, (int)rows, (int)columns);

        /// <summary>Takes a one- or two-dimensional array and writes it from the range's top left cell.</summary>
        public void set_Value(object unused, object values)
        {
            var array = (System.Array)values;
            for (var r = 0; r < RowCount; r++)
                for (var c = 0; c < ColumnCount; c++)
                    sheet.Cells[(Row + r, Column + c)] = array.Rank == 1 ? array.GetValue(c) : array.GetValue(r, c);
        }

        /// <summary>Sets each column's width to its longest text.</summary>
        public void AutoFit()
        {
            for (var c = Column; c < Column + ColumnCount; c++)
            {
                var width = 0;
                foreach (var cell in sheet.Cells)
                    if (cell.Key.Column == c)
                        width = System.Math.Max(width, cell.Value?.ToString().Length ?? 0);
                sheet.ColumnWidths[c] = width;
            }
        }
    }

    public class Font
    {
        public bool Bold { get; set; }
    }
}
