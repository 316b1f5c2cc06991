/*
 * Pairs a column's system name with its display name and adds a numeric type and a text value. The
 * two-argument constructor sets only the names.
 */
namespace CalsaTia.Sources
{
    public class Column
    {
        public Column()
        {
        }

        public Column(string sysname, string disname)
        {
            SystemName = sysname;
            DisplayName = disname;
        }
        public string SystemName { get; set; }
        public string DisplayName { get; set; }
        public int ColumnType { get; set; }
        public string ColumnValue { get; set; }
    }
}
