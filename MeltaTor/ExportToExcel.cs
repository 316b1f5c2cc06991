/*
 * Exports a list of objects to a new Excel workbook through Office interop, using the visible
 * columns of a WPF DataGrid for both the header texts and the property shown in each column.
 * GenerateReport sets the order: CreateExcelRef sets up the Excel objects, FillSheet writes a bold
 * header row at A1 and the data from A2, OpenReport shows Excel, and the COM references are
 * released last. Result reports a failed export or a failed release.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using System.Windows;
using System.Windows.Controls;

namespace MeltaTor
{
    public partial class ExportToExcel<T, U>
where T : class
where U : System.Collections.Generic.List<T>
    {
        object _optionalValue = Missing.Value;
        System.Collections.Generic.List<T> dataToPrint;
        Microsoft.Office.Interop.Excel.Application _excelApp;
        Microsoft.Office.Interop.Excel.Workbooks _books;
        Microsoft.Office.Interop.Excel._Workbook _book;
        Microsoft.Office.Interop.Excel.Sheets _sheets;
        Microsoft.Office.Interop.Excel._Worksheet _sheet;
        Microsoft.Office.Interop.Excel.Range _range;
        Microsoft.Office.Interop.Excel.Font _font;
        public bool Result = true;

        ObservableCollection<DataGridColumn> colums;
        public ExportToExcel(System.Collections.Generic.List<T> data, ObservableCollection<DataGridColumn> col)
        {
            this.Result = true;
            // Template columns are dropped, so they never reach the header or the data; the kept
            // column objects are the grid's own, so their Visibility is read when the report is
            // built.
            this.colums = new ObservableCollection<DataGridColumn>(col.Where(p => p.GetType() != typeof(DataGridTemplateColumn)).ToList());
            this.dataToPrint = data;
        }


        /// <summary>
        /// ساخت خروجی اکسل
        /// </summary>
        public void GenerateReport()
        {
            try
            {
                // A null or empty list skips the export, leaving Result true and Excel unopened.
                if (dataToPrint != null && dataToPrint.Count > 0)
                {
                    System.Windows.Input.Mouse.SetCursor(System.Windows.Input.Cursors.Wait);
                    CreateExcelRef();
                    FillSheet();
                    OpenReport();
                    System.Windows.Input.Mouse.SetCursor(System.Windows.Input.Cursors.Arrow);
                }
            }
            catch (Exception)
            {
                this.Result = false;
                // Result turns false and the exception still reaches the caller, after the finally
                // block releases whatever COM objects were created.
                throw;
            }
            finally
            {
                ReleaseObject(_font);
                ReleaseObject(_range);
                ReleaseObject(_sheet);
                ReleaseObject(_sheets);
                ReleaseObject(_book);
                ReleaseObject(_books);
                ReleaseObject(_excelApp);
            }



        }
        /// <summary>
        /// باز کردن فایل اکسل
        /// </summary>
        private void OpenReport()
        {
            _excelApp.Visible = true;
        }
        /// <summary>
        /// پر کردن شیت
        /// </summary>
        private void FillSheet()
        {
            var header = CreateHeader();
            WriteData(header);
        }
        /// <summary>
        /// پر کردن داده
        /// </summary>
        /// <param name="header"></param>
        private void WriteData(object[] header)
        {
            var x = 0;
            var dataToExcel = new object[dataToPrint.Count, header.Length];
            for (var i = 0; i < dataToPrint.Count; i++)
            {
                // x is the next free cell in the row and counts only visible columns, so cells
                // follow the header's index order.
                x = 0;
                var data = dataToPrint[i];
                for (var j = 0; j < this.colums.Count; j++)
                {
                    if (colums[j].Visibility == Visibility.Visible)
                    {
                        // The cell holds the property named by the column's SortMemberPath, and a
                        // missing property or null value leaves it empty; with visible Name and
                        // City columns around a hidden Age, cells 0 and 1 get Name and City.
                        var item = data.GetType().GetProperty(this.colums[j].SortMemberPath)?.GetValue(data)?.ToString();

                        dataToExcel[i, x++] = item == null ? "" : item;
                    }
                }
            }

            this.AddExcelRows("A2", dataToPrint.Count, header.Length, dataToExcel);
            this.AutoFitColumns("A1", x, header.Length);
        }



        /// <summary>
        /// ساخت عنوان
        /// </summary>
        /// <returns></returns>
        private string[] CreateHeader()
        {
            var darr = new System.Collections.Generic.List<string>();
            foreach (var col in colums)
            {
                if (col.Visibility == Visibility.Visible)
                {
                    darr.Add(col.Header.ToString());
                }
            }

            var header = darr.ToArray();
            this.AddExcelRows("A1", 1, header.Length, header);
            this.SetHeaderStyle();
            return header;
        }
        /// <summary>
        /// تنظیم استایل عنوان
        /// </summary>
        private void SetHeaderStyle()
        {
            // Bolds the range held in _range, which is read right after AddExcelRows has written
            // the header row.
            _font = _range.Font;
            _font.Bold = true;
        }
        /// <summary>
        /// از بین بردن
        /// </summary>
        /// <param name="obj"></param>
        private void ReleaseObject(object obj)
        {
            try
            {
                if (obj != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(obj);
                obj = null;
            }
            catch
            {
                obj = null;
                this.Result = false;
            }
            finally
            {
                GC.Collect();
            }
        }
    }
}
