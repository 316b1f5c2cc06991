/*
 * Stand-in for the Jet and ACE OLE DB providers behind System.Data.OleDb, which exist only on
 * Windows. It has only the members that MeltaTor.AccessDB and CalsaTia's Sources/Access and
 * Sources/Excel call. A database's Data Source is a SQLite file (Microsoft.Data.Sqlite), to which
 * the Jet SQL those callers send is passed after OleDbSql translates it; a connection string whose
 * Extended Properties name Excel opens an .xlsx workbook instead (ClosedXML), read into memory at
 * Open and written back at Close when it changed. Provider, password, mode and system database
 * settings are accepted and have no effect.
 */
using System.Data.Common;
using System.IO;
using System.Text.RegularExpressions;
using ClosedXML.Excel;
using Microsoft.Data.Sqlite;

namespace System.Data.OleDb
{
    public sealed class OleDbConnection : IDisposable
    {
        internal SqliteConnection Sqlite;
        internal XLWorkbook Workbook;
        internal bool WorkbookChanged;

        public OleDbConnection() { }

        public OleDbConnection(string connectionString)
        {
            ConnectionString = connectionString;
        }

        public string ConnectionString { get; set; } = "";

        public ConnectionState State { get; private set; } = ConnectionState.Closed;

        internal bool IsExcel => ExtendedProperties.IndexOf("Excel", StringComparison.OrdinalIgnoreCase) >= 0;

        string DataSource => Value("Data Source");

        string ExtendedProperties => Value("Extended Properties");

        string Value(string key)
        {
            var builder = new DbConnectionStringBuilder { ConnectionString = ConnectionString };
            return builder.TryGetValue(key, out var value) ? value.ToString() : "";
        }

        public void Open()
        {
            if (State == ConnectionState.Open)
                throw new InvalidOperationException("The connection is already open.");
            if (IsExcel)
            {
                if (File.Exists(DataSource))
                    using (var stream = File.OpenRead(DataSource))
                        Workbook = new XLWorkbook(stream);
                else
                    Workbook = new XLWorkbook();
                WorkbookChanged = false;
            }
            else
            {
                Sqlite = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = DataSource, Pooling = false }.ToString());
                Sqlite.Open();
            }
            State = ConnectionState.Open;
        }

        public void Close()
        {
            if (State != ConnectionState.Open)
                return;
            if (Workbook != null)
            {
                if (WorkbookChanged)
                    using (var stream = File.Create(DataSource))
                        Workbook.SaveAs(stream);
                Workbook.Dispose();
                Workbook = null;
            }
            Sqlite?.Dispose();
            Sqlite = null;
            State = ConnectionState.Closed;
        }

        public void Dispose() => Close();

        internal void CheckOpen()
        {
            if (State != ConnectionState.Open)
                throw new InvalidOperationException("The connection is not open.");
        }

        /// <summary>
        /// Tables (TABLE_NAME, TABLE_TYPE "TABLE"; a worksheet is named after its sheet and "$", in
        /// single quotes when the name has other than letters, digits and underscores),
        /// Views (TABLE_NAME) and Columns (TABLE_NAME, COLUMN_NAME, ORDINAL_POSITION, DATA_TYPE in
        /// column order), the last narrowed by the table name in the third restriction.
        /// </summary>
        public DataTable GetOleDbSchemaTable(Guid schema, object[] restrictions)
        {
            CheckOpen();
            if (schema == OleDbSchemaGuid.Columns)
            {
                var table = new DataTable("Columns");
                table.Columns.Add("TABLE_NAME");
                table.Columns.Add("COLUMN_NAME");
                table.Columns.Add("ORDINAL_POSITION", typeof(long));
                table.Columns.Add("DATA_TYPE");
                var name = restrictions != null && restrictions.Length > 2 ? restrictions[2] as string : null;
                foreach (DataRow t in Tables("table").Rows)
                {
                    var tableName = t["TABLE_NAME"].ToString();
                    if (name != null && !string.Equals(name, tableName, StringComparison.OrdinalIgnoreCase))
                        continue;
                    var columns = OleDbSql.Query(this, "PRAGMA table_info(\"" + tableName.Replace("\"", "\"\"") + "\")", null);
                    foreach (DataRow c in columns.Rows)
                        table.Rows.Add(tableName, c["name"], Convert.ToInt64(c["cid"]) + 1, c["type"]);
                }
                return table;
            }
            if (schema == OleDbSchemaGuid.Views)
                return Tables("view");
            if (schema == OleDbSchemaGuid.Tables)
                return Tables("table");
            throw new NotSupportedException("Schema " + schema + " is not supported.");
        }

        public DataTable GetSchema(string collectionName)
        {
            if (!string.Equals(collectionName, "Tables", StringComparison.OrdinalIgnoreCase))
                throw new NotSupportedException("Collection " + collectionName + " is not supported.");
            return GetOleDbSchemaTable(OleDbSchemaGuid.Tables, null);
        }

        DataTable Tables(string type)
        {
            var table = new DataTable("Tables");
            table.Columns.Add("TABLE_NAME");
            table.Columns.Add("TABLE_TYPE");
            if (Workbook != null)
            {
                if (type == "table")
                    foreach (var sheet in Workbook.Worksheets)
                        table.Rows.Add(Regex.IsMatch(sheet.Name, @"^\w+$") ? sheet.Name + "$" : "'" + sheet.Name.Replace("'", "''") + "$'", "TABLE");
                return table;
            }
            var names = OleDbSql.Query(this, "SELECT name FROM sqlite_master WHERE type = '" + type + "' AND name NOT LIKE 'sqlite_%' ORDER BY name", null);
            foreach (DataRow row in names.Rows)
                table.Rows.Add(row[0], type.ToUpperInvariant());
            return table;
        }
    }

    public static class OleDbSchemaGuid
    {
        public static readonly Guid Tables = new Guid("c8b52229-5cf3-11ce-ade5-00aa0044773d");
        public static readonly Guid Columns = new Guid("c8b52214-5cf3-11ce-ade5-00aa0044773d");
        public static readonly Guid Views = new Guid("c8b5222c-5cf3-11ce-ade5-00aa0044773d");
    }
}
