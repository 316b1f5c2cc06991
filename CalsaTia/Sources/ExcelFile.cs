/*
 * Holds a workbook path and its sheets. The list is created on first read, so callers can add
 * sheets without a null check, and setting it to null starts a new empty list on the next read.
 */
using System.Collections.Generic;

namespace CalsaTia.Sources
{
    public class ExcelFile
    {
        public string Path { get; set; }
        private List<ExcelSheet> _ExcelSheets;
        public List<ExcelSheet> ExcelSheets
        {
            get
            {
                if (_ExcelSheets == null)
                {
                    _ExcelSheets = new List<ExcelSheet>();
                }

                return _ExcelSheets;
            }
            set
            {
                _ExcelSheets = value;
            }
        }
    }
}
