/*
 * Reuses AccessTable's name, column list and content fields for a workbook sheet.
 */
namespace CalsaTia.Sources
{
    public class ExcelSheet : AccessTable
    { }
}
