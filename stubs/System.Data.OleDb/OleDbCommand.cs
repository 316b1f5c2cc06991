/*
 * Stand-in for System.Data.OleDb's command, parameters, reader, data adapter and command builder,
 * part of the OLE DB stand-in described in OleDbConnection.cs. Parameters are positional, as in
 * OLE DB: each "?" takes the next value and the names given are ignored. A reader serves rows that
 * were read in full when it was made.
 */
using System.Collections;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;

namespace System.Data.OleDb
{
    public sealed class OleDbCommand : IDisposable
    {
        public OleDbCommand() { }

        public OleDbCommand(string commandText, OleDbConnection connection)
        {
            CommandText = commandText;
            Connection = connection;
        }

        public OleDbConnection Connection { get; set; }
        public string CommandText { get; set; }
        public OleDbParameterCollection Parameters { get; } = new OleDbParameterCollection();

        List<object> Values => Parameters.Select(p => p.Value).ToList();

        public OleDbDataReader ExecuteReader() => new OleDbDataReader(OleDbSql.Query(Connection, CommandText, Values));

        public int ExecuteNonQuery() => OleDbSql.Execute(Connection, CommandText, Values);

        public object ExecuteScalar()
        {
            var table = OleDbSql.Query(Connection, CommandText, Values);
            return table.Rows.Count > 0 && table.Columns.Count > 0 ? table.Rows[0][0] : null;
        }

        /// <summary>
        /// Does nothing in this stub, unlike System.Data.OleDb, where disposing the command
        /// releases the command's provider resources.
        /// </summary>
        public void Dispose() { }
    }

    public sealed class OleDbParameter
    {
        public string ParameterName { get; set; }
        public object Value { get; set; }
    }

    public sealed class OleDbParameterCollection : List<OleDbParameter>
    {
        public OleDbParameter AddWithValue(string parameterName, object value)
        {
            var parameter = new OleDbParameter { ParameterName = parameterName, Value = value };
            Add(parameter);
            return parameter;
        }
    }

    /// <summary>
    /// Reads the rows of a result held in a DataTable whose column types are the Jet field types.
    /// </summary>
    public sealed class OleDbDataReader : DbDataReader
    {
        readonly DataTableReader reader;

        internal OleDbDataReader(DataTable table)
        {
            reader = table.CreateDataReader();
        }

        public override object this[int ordinal] => reader[ordinal];
        public override object this[string name] => reader[name];
        public override int Depth => reader.Depth;
        public override int FieldCount => reader.FieldCount;
        public override bool HasRows => reader.HasRows;
        public override bool IsClosed => reader.IsClosed;
        public override int RecordsAffected => reader.RecordsAffected;
        public override bool GetBoolean(int ordinal) => reader.GetBoolean(ordinal);
        public override byte GetByte(int ordinal) => reader.GetByte(ordinal);
        public override long GetBytes(int ordinal, long dataOffset, byte[] buffer, int bufferOffset, int length) => reader.GetBytes(ordinal, dataOffset, buffer, bufferOffset, length);
        public override char GetChar(int ordinal) => reader.GetChar(ordinal);
        public override long GetChars(int ordinal, long dataOffset, char[] buffer, int bufferOffset, int length) => reader.GetChars(ordinal, dataOffset, buffer, bufferOffset, length);
        public override string GetDataTypeName(int ordinal) => reader.GetDataTypeName(ordinal);
        public override DateTime GetDateTime(int ordinal) => reader.GetDateTime(ordinal);
        public override decimal GetDecimal(int ordinal) => reader.GetDecimal(ordinal);
        public override double GetDouble(int ordinal) => reader.GetDouble(ordinal);
        public override IEnumerator GetEnumerator() => reader.GetEnumerator();
        public override Type GetFieldType(int ordinal) => reader.GetFieldType(ordinal);
        public override float GetFloat(int ordinal) => reader.GetFloat(ordinal);
        public override Guid GetGuid(int ordinal) => reader.GetGuid(ordinal);
        public override short GetInt16(int ordinal) => reader.GetInt16(ordinal);
        public override int GetInt32(int ordinal) => reader.GetInt32(ordinal);
        public override long GetInt64(int ordinal) => reader.GetInt64(ordinal);
        public override string GetName(int ordinal) => reader.GetName(ordinal);
        public override int GetOrdinal(string name) => reader.GetOrdinal(name);
        public override DataTable GetSchemaTable() => reader.GetSchemaTable();
        public override string GetString(int ordinal) => reader.GetString(ordinal);
        public override object GetValue(int ordinal) => reader.GetValue(ordinal);
        public override int GetValues(object[] values) => reader.GetValues(values);
        public override bool IsDBNull(int ordinal) => reader.IsDBNull(ordinal);
        public override bool NextResult() => reader.NextResult();
        public override bool Read() => reader.Read();
        public override void Close() => reader.Close();
    }

    public sealed class OleDbDataAdapter
    {
        internal OleDbCommandBuilder Builder;

        public OleDbCommand SelectCommand { get; set; }

        /// <summary>
        /// Inserts the table's Added rows through the command builder's insert command, opening
        /// and closing the connection when it was closed, and accepts them; returns their count.
        /// </summary>
        public int Update(DataTable dataTable)
        {
            // This stub throws without a command builder even when no rows were added, and it
            // skips Modified and Deleted rows; the System.Data.OleDb adapter also runs update and
            // delete commands for those rows and needs an insert command only when there are added
            // rows.
            if (Builder == null)
                throw new InvalidOperationException("Update requires a command builder for its insert command.");
            var insert = Builder.GetInsertCommand(true);
            var connection = SelectCommand.Connection;
            var opened = connection.State != ConnectionState.Open;
            if (opened)
                connection.Open();
            try
            {
                var count = 0;
                foreach (var row in dataTable.Rows.Cast<DataRow>().Where(r => r.RowState == DataRowState.Added).ToList())
                {
                    insert.Parameters.Clear();
                    foreach (var column in Builder.InsertColumns)
                        insert.Parameters.AddWithValue("?", dataTable.Columns.Contains(column) ? row[column] : DBNull.Value);
                    insert.ExecuteNonQuery();
                    row.AcceptChanges();
                    count++;
                }
                return count;
            }
            finally
            {
                if (opened)
                    connection.Close();
            }
        }
    }

    /// <summary>
    /// Builds the insert for the table that the adapter's SELECT names, over the table's columns
    /// less its auto-number key.
    /// </summary>
    public sealed class OleDbCommandBuilder
    {
        readonly OleDbDataAdapter adapter;
        internal List<string> InsertColumns;

        public OleDbCommandBuilder(OleDbDataAdapter adapter)
        {
            this.adapter = adapter;
            adapter.Builder = this;
        }

        public string QuotePrefix { get; set; } = "";
        public string QuoteSuffix { get; set; } = "";

        /// <summary>
        /// This stub ignores useColumnsForParameterNames, while System.Data.OleDb then names the
        /// parameters after the columns.
        /// </summary>
        public OleDbCommand GetInsertCommand(bool useColumnsForParameterNames)
        {
            var select = adapter.SelectCommand;
            var table = OleDbSql.TableOfSelect(select.CommandText);
            var connection = select.Connection;
            var opened = connection.State != ConnectionState.Open;
            if (opened)
                connection.Open();
            try
            {
                InsertColumns = OleDbSql.InsertableColumns(connection, table);
            }
            finally
            {
                if (opened)
                    connection.Close();
            }
            var text = "INSERT INTO " + QuotePrefix + table + QuoteSuffix + " (" +
                string.Join(", ", InsertColumns.Select(c => QuotePrefix + c + QuoteSuffix)) + ") VALUES (" +
                string.Join(", ", InsertColumns.Select(c => "?")) + ")";
            return new OleDbCommand(text, connection);
        }
    }
}
