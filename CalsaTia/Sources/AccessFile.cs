/*
 * Holds a database path and the tables read from it. The list is created on first read, so callers
 * can add to it without a null check, and assigning null makes the next read start a new empty
 * list.
 */
using System.Collections.Generic;

namespace CalsaTia.Sources
{
    public class AccessFile
    {
        public string Path { get; set; }
        private List<AccessTable> _AccessTables;
        public List<AccessTable> AccessTables
        {
            get
            {
                if (_AccessTables == null)
                {
                    _AccessTables = new List<AccessTable>();
                }

                return _AccessTables;
            }
            set
            {
                _AccessTables = value;
            }
        }
    }
}
