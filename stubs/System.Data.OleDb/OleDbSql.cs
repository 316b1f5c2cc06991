/*
 * The work behind the OLE DB stand-in's commands (see OleDbConnection.cs). For a database it
 * turns Jet SQL into SQLite's (SELECT TOP n, "?" markers, the COUNTER auto-number and Memo in DDL)
 * and reads results into DataTables typed as Jet reports its fields. For a workbook it serves the
 * three statements CalsaTia sends: select every row of [Sheet$], CREATE TABLE [Sheet](...) and
 * INSERT INTO [Sheet$](...) VALUES(...); the first row of a sheet holds the column names.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using ClosedXML.Excel;
using Microsoft.Data.Sqlite;

namespace System.Data.OleDb
{
    static class OleDbSql
    {
        internal static DataTable Query(OleDbConnection connection, string text, List<object> values)
        {
            Check(connection);
            if (connection.Workbook != null)
                return SelectSheet(connection, text);
            using (var command = SqliteCommand(connection, text, values))
            using (var reader = command.ExecuteReader())
            {
                var table = new DataTable();
                var rows = new List<object[]>();
                string[] declared = null;
                while (reader.Read())
                {
                    // SQLite names a column's declared type, or for an expression the type of
                    // the value in the current row, so the names are taken at the first row.
                    declared = declared ?? Enumerable.Range(0, reader.FieldCount).Select(reader.GetDataTypeName).ToArray();
                    var row = new object[reader.FieldCount];
                    reader.GetValues(row);
                    rows.Add(row);
                }
                // When the result has no rows, declared stays null and every column is typed as
                // text, whereas Jet reports each column's own type even for an empty result.
                for (var i = 0; i < reader.FieldCount; i++)
                    table.Columns.Add(UniqueName(table, reader.GetName(i)), JetType(declared?[i]));
                foreach (var row in rows)
                    table.Rows.Add(row.Select((v, i) => ToType(v, table.Columns[i].DataType)).ToArray());
                table.AcceptChanges();
                return table;
            }
        }

        internal static int Execute(OleDbConnection connection, string text, List<object> values)
        {
            Check(connection);
            if (connection.Workbook != null)
                return ExecuteOnSheet(connection, text, values);
            using (var command = SqliteCommand(connection, text, values))
                return command.ExecuteNonQuery();
        }

        static void Check(OleDbConnection connection)
        {
            if (connection == null)
                throw new InvalidOperationException("The command has no connection.");
            connection.CheckOpen();
        }

        static SqliteCommand SqliteCommand(OleDbConnection connection, string text, List<object> values)
        {
            var command = connection.Sqlite.CreateCommand();
            command.CommandText = Translate(text);
            for (var i = 0; values != null && i < values.Count; i++)
                command.Parameters.AddWithValue("@p" + i, values[i] ?? DBNull.Value);
            return command;
        }

        /// <summary>
        /// Jet SQL to SQLite's: TOP n becomes LIMIT n, each "?" outside quotes the next numbered
        /// parameter, and in DDL COUNTER an auto-number key and Memo text.
        /// </summary>
        internal static string Translate(string text)
        {
            var sql = new StringBuilder();
            char quote = '\0';
            var index = 0;
            foreach (var c in text)
            {
                if (quote != '\0')
                {
                    if (c == quote)
                        quote = '\0';
                }
                else if (c == '\'' || c == '"')
                    quote = c;
                else if (c == '[')
                    quote = ']';
                else if (c == '?')
                {
                    sql.Append("@p" + index++);
                    continue;
                }
                sql.Append(c);
            }
            var result = sql.ToString().Trim().TrimEnd(';');
            var top = Regex.Match(result, @"^SELECT\s+(DISTINCT\s+)?TOP\s+(\d+)\s+", RegexOptions.IgnoreCase);
            if (top.Success)
                result = "SELECT " + top.Groups[1].Value + result.Substring(top.Length) + " LIMIT " + top.Groups[2].Value;
            if (Regex.IsMatch(result, @"^(CREATE|ALTER)\s", RegexOptions.IgnoreCase))
            {
                // A COUNTER column always becomes the table's primary key here, whereas in Jet an
                // auto-number column is a key only when it is declared as one.
                result = Regex.Replace(result, @"\bCOUNTER\b(\s+PRIMARY\s+KEY)?", "INTEGER PRIMARY KEY AUTOINCREMENT", RegexOptions.IgnoreCase);
                result = Regex.Replace(result, @"\bMEMO\b", "TEXT", RegexOptions.IgnoreCase);
            }
            return result;
        }

        /// <summary>
        /// The .NET type that Jet reports for a declared column type; with no row to tell, text.
        /// </summary>
        static Type JetType(string declared)
        {
            var name = Regex.Replace(declared ?? "", @"\(.*$", "").Trim().ToUpperInvariant();
            switch (name)
            {
                case "COUNTER": case "AUTOINCREMENT": case "LONG": case "INTEGER": case "INT": case "SHORT": case "SMALLINT": case "BYTE":
                    return typeof(int);
                case "CURRENCY": case "MONEY": case "DECIMAL": case "NUMERIC":
                    return typeof(decimal);
                case "DOUBLE": case "FLOAT": case "REAL": case "SINGLE":
                    return typeof(double);
                case "YESNO": case "BIT": case "BOOLEAN": case "LOGICAL":
                    return typeof(bool);
                case "DATETIME": case "DATE": case "TIME":
                    return typeof(DateTime);
                case "BINARY": case "BLOB": case "OLEOBJECT": case "IMAGE":
                    return typeof(byte[]);
                default:
                    return typeof(string);
            }
        }

        static object ToType(object value, Type type)
        {
            if (value == DBNull.Value || value == null)
                return DBNull.Value;
            if (type == typeof(byte[]))
                return value;
            if (type == typeof(DateTime) && value is string s)
                return DateTime.Parse(s, CultureInfo.InvariantCulture);
            if (type == typeof(bool) && value is string b)
                return b == "1" || b.Equals("true", StringComparison.OrdinalIgnoreCase);
            return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }

        static string UniqueName(DataTable table, string name)
        {
            var unique = name;
            for (var i = 1; table.Columns.Contains(unique); i++)
                unique = name + i;
            return unique;
        }

        /// <summary>
        /// The table named by "SELECT * FROM name", brackets removed.
        /// </summary>
        internal static string TableOfSelect(string text)
        {
            var match = Regex.Match(text, @"\bFROM\s+(\[[^\]]+\]|\S+)", RegexOptions.IgnoreCase);
            if (!match.Success)
                throw new InvalidOperationException("The select command names no table.");
            return match.Groups[1].Value.Trim('[', ']');
        }

        /// <summary>
        /// The table's columns in order, less the auto-number key.
        /// </summary>
        internal static List<string> InsertableColumns(OleDbConnection connection, string table)
        {
            var info = Query(connection, "PRAGMA table_info(\"" + table.Replace("\"", "\"\"") + "\")", null);
            if (info.Rows.Count == 0)
                throw new InvalidOperationException("The table " + table + " does not exist.");
            return info.Rows.Cast<DataRow>()
                .Where(r => !(Convert.ToInt64(r["pk"]) > 0 && r["type"].ToString().Equals("INTEGER", StringComparison.OrdinalIgnoreCase)))
                .Select(r => r["name"].ToString()).ToList();
        }

        static readonly Regex SelectSheetPattern = new Regex(@"^\s*select\s+(top\s+(\d+)\s+)?\*\s+from\s+\[([^\]]+?)\$?\]\s*;?\s*$", RegexOptions.IgnoreCase);
        static readonly Regex CreateSheetPattern = new Regex(@"^\s*create\s+table\s+\[([^\]]+)\]\s*\((.*)\)\s*;?\s*$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
        static readonly Regex InsertSheetPattern = new Regex(@"^\s*insert\s+into\s+\[([^\]]+?)\$?\]\s*\((.*?)\)\s*values\s*\((.*)\)\s*;?\s*$", RegexOptions.IgnoreCase | RegexOptions.Singleline);

        static IXLWorksheet Sheet(OleDbConnection connection, string name)
        {
            if (!connection.Workbook.TryGetWorksheet(name, out var sheet))
                throw new InvalidOperationException("The sheet " + name + " does not exist.");
            return sheet;
        }

        static List<string> Names(string list) => Regex.Matches(list, @"\[([^\]]+)\]").Cast<Match>().Select(m => m.Groups[1].Value).ToList();

        /// <summary>
        /// Every row under the header row, each cell as its text; a column without a header is
        /// named F and its number.
        /// </summary>
        static DataTable SelectSheet(OleDbConnection connection, string text)
        {
            var match = SelectSheetPattern.Match(text);
            if (!match.Success)
                throw new NotSupportedException("A workbook takes only SELECT * FROM [Sheet$]: " + text);
            var sheet = Sheet(connection, match.Groups[3].Value);
            var table = new DataTable(sheet.Name);
            var lastColumn = sheet.LastColumnUsed()?.ColumnNumber() ?? 0;
            var lastRow = sheet.LastRowUsed()?.RowNumber() ?? 0;
            for (var c = 1; c <= lastColumn; c++)
            {
                var header = sheet.Cell(1, c).GetString();
                // Every sheet column is typed as string and filled with each cell's formatted
                // text, whereas the ACE Excel provider guesses a type for each column from its
                // first rows and returns numbers and dates as typed values.
                table.Columns.Add(UniqueName(table, string.IsNullOrEmpty(header) ? "F" + c : header), typeof(string));
            }
            var limit = match.Groups[2].Success ? int.Parse(match.Groups[2].Value) : int.MaxValue;
            for (var r = 2; r <= lastRow && table.Rows.Count < limit; r++)
            {
                var row = table.NewRow();
                for (var c = 1; c <= lastColumn; c++)
                {
                    var cell = sheet.Cell(r, c);
                    row[c - 1] = cell.IsEmpty() ? DBNull.Value : cell.GetFormattedString();
                }
                table.Rows.Add(row);
            }
            table.AcceptChanges();
            return table;
        }

        static int ExecuteOnSheet(OleDbConnection connection, string text, List<object> values)
        {
            var create = CreateSheetPattern.Match(text);
            if (create.Success)
            {
                var sheet = connection.Workbook.Worksheets.Add(create.Groups[1].Value);
                var columns = Names(create.Groups[2].Value);
                for (var c = 0; c < columns.Count; c++)
                    sheet.Cell(1, c + 1).Value = columns[c];
                connection.WorkbookChanged = true;
                return 0;
            }
            var insert = InsertSheetPattern.Match(text);
            if (insert.Success)
            {
                var sheet = Sheet(connection, insert.Groups[1].Value);
                var headers = sheet.Row(1).CellsUsed().ToDictionary(c => c.GetString(), c => c.Address.ColumnNumber);
                var row = (sheet.LastRowUsed()?.RowNumber() ?? 1) + 1;
                var columns = Names(insert.Groups[2].Value);
                for (var i = 0; i < columns.Count; i++)
                {
                    if (!headers.TryGetValue(columns[i], out var column))
                        throw new InvalidOperationException("The sheet has no column " + columns[i] + ".");
                    var value = values != null && i < values.Count ? values[i] : null;
                    sheet.Cell(row, column).Value = value == null || value == DBNull.Value ? "" : Convert.ToString(value, CultureInfo.InvariantCulture);
                }
                connection.WorkbookChanged = true;
                return 1;
            }
            throw new NotSupportedException("A workbook takes only CREATE TABLE and INSERT INTO: " + text);
        }
    }
}
