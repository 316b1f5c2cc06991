/*
 * Describes one table or view by its name, its comma-joined column names, its loaded rows and an
 * optional filter. When the filter holds non-blank text, the filter getter puts " where " in front
 * of it, so the result can follow the table name directly in a query.
 */
using System.Data;

namespace CalsaTia.Sources
{
    public class AccessTable
    {
        private string _Condition = string.Empty;
        public string Condition
        {
            get
            {
                if (!string.IsNullOrWhiteSpace(_Condition))
                    return " where " + _Condition;
                else
                    return _Condition;
            }
            set
            {
                _Condition = value;
            }
        }
        public string Name { get; set; }
        public DataTable Content { get; set; }
        public string Columns { get; set; }
    }
}
