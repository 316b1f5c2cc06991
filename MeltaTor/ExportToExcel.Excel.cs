/*
 * The Excel side of ExportToExcel: it opens a workbook, writes a block of values from a start cell
 * and fits the columns to what was written.
 */
namespace MeltaTor
{
    public partial class ExportToExcel<T, U>
    {
        /// <summary>
        /// ساخت اشیاء اکسل
        /// </summary>
        private void CreateExcelRef()
        {
            _excelApp = new Microsoft.Office.Interop.Excel.Application();
            _books = _excelApp.Workbooks;
            _book = _books.Add(_optionalValue);
            _sheets = _book.Worksheets;
            _sheet = (Microsoft.Office.Interop.Excel._Worksheet)_sheets.get_Item(1);
        }

        /// <summary>
        /// Writes values into rows by columns cells from startCell and keeps that range in _range.
        /// </summary>
        private void AddExcelRows(string startCell, int rows, int columns, object values)
        {
            _range = _sheet.get_Range(startCell, _optionalValue);
            _range = _range.get_Resize(rows, columns);
            _range.set_Value(_optionalValue, values);
        }

        /// <summary>
        /// تنظیم عرض ستون ها
        /// </summary>
        private void AutoFitColumns(string startCell, int rows, int columns)
        {
            _range = _sheet.get_Range(startCell, _optionalValue);
            _range = _range.get_Resize(rows, columns);
            _range.Columns.AutoFit();
        }
    }
}
