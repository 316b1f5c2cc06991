/*
 * Reads the structure and contents of an Access database into AccessFile and AccessTable objects
 * through the ACE OLE DB provider. GetSchema fills the file's table list with each user table and
 * view, taking its column names from a one-row read. Import then loads every listed entry in full,
 * adding each entry's Condition as a where clause. Each method opens its own connection from the
 * stored path, but Import relies on the list already being filled, normally by GetSchema.
 */
using System;
using System.Collections.Generic;
using System.Data.OleDb;
using System.IO;
using System.Linq;

namespace CalsaTia.Sources
{
    public class Access
    {
        #region Check Versions Of Access File
        /// <summary>
        /// string.Format puts the database path in place of {0}.
        /// </summary>
        private const string connectionString2007 = "Provider=Microsoft.ACE.OLEDB.12.0;" +
                                                    "Data Source={0};";
        #endregion

        #region Methods
        /// <summary>
        /// New entries are appended to the existing list rather than replacing it, so calling this
        /// twice on one AccessFile lists every table twice. A missing path returns FileNotFound
        /// before any connection is opened. Errors while opening or reading are not caught and
        /// reach the caller as exceptions.
        /// </summary>
        public static RertunValues GetSchema(ref AccessFile accessFile)
        {
            if (!File.Exists(accessFile.Path))
                return RertunValues.FileNotFound;

            using OleDbConnection conn = new OleDbConnection(string.Format(connectionString2007, accessFile.Path));
            conn.Open();

            foreach (System.Data.DataRow AccessTables in conn.GetOleDbSchemaTable(OleDbSchemaGuid.Tables, null).Rows)
            {
                // The Tables schema collection also returns system and other table types, so only
                // rows whose lowercased type is "table" are kept.
                if (AccessTables["table_type"].ToString().ToLower() == "table")
                {
                    // "top 1" reads at most one row; only the result's column names are used, so
                    // an empty table still yields its columns.
                    OleDbCommand cmd = new OleDbCommand("select top 1 * from [" + AccessTables["table_name"].ToString() + "]", conn);
                    System.Data.DataTable dt = new System.Data.DataTable();
                    dt.Load(cmd.ExecuteReader());
                    accessFile.AccessTables.Add(new AccessTable()
                    {
                        Name = AccessTables["table_name"].ToString(),
                        Columns = string.Join(",",GetStringColumns(dt.Columns).ToArray())
                    });
                }
            }

            // Views are added in the same shape as tables and without a type filter, so callers
            // see both kinds in one list.
            foreach (System.Data.DataRow AccessTables in conn.GetOleDbSchemaTable(OleDbSchemaGuid.Views, null).Rows)
            {
                OleDbCommand cmd = new OleDbCommand("select top 1 * from [" + AccessTables["table_name"].ToString() + "]", conn);
                System.Data.DataTable dt = new System.Data.DataTable();
                dt.Load(cmd.ExecuteReader());
                accessFile.AccessTables.Add(new AccessTable()
                {
                    Name = AccessTables["table_name"].ToString(),
                    Columns = string.Join(",", GetStringColumns(dt.Columns).ToArray())
                });
            }

            conn.Close();

            return RertunValues.Successfully;
        }

        /// <summary>
        /// Replaces each listed entry's Content with all rows that match its Condition. Any
        /// exception returns ReadingError, and that includes a missing file. Entries loaded before
        /// the failure keep their new content, and later entries keep whatever content they had
        /// before.
        /// </summary>
        public static RertunValues Import(ref AccessFile accessFile)
        {
            try
            {
                using OleDbConnection conn = new OleDbConnection(string.Format(connectionString2007, accessFile.Path));
                conn.Open();

                foreach (AccessTable AccessTables in accessFile.AccessTables)
                {
                    // Condition is either empty or starts with " where ", e.g. Name "Orders" with
                    // condition "Id > 5" gives "select * from [Orders]  where Id > 5".
                    OleDbCommand cmd = new OleDbCommand(string.Format("select * from [{0}] {1}", AccessTables.Name , AccessTables.Condition), conn);
                    AccessTables.Content = new System.Data.DataTable();
                    AccessTables.Content.Load(cmd.ExecuteReader());
                }
                conn.Close();

                return RertunValues.Successfully;
            }
            catch (Exception)
            {
                return RertunValues.ReadingError;
            }
        }

        /// <summary>
        /// Keeps the column names in the order the result set returns them, and that order becomes
        /// the order of the comma-joined Columns text.
        /// </summary>
        private static List<string> GetStringColumns(System.Data.DataColumnCollection dataColumnCollection)
        {
            List<string> col = new List<string>();
            foreach (System.Data.DataColumn dc in dataColumnCollection)
            {
                col.Add(dc.ColumnName);
            }

            return col;
        }
        #endregion

        public enum RertunValues
        {
            ImportSuccessfully,
            ExportSuccessfully,
            FileNotFound,
            Successfully,
            ReadingError
        }
    }
}
