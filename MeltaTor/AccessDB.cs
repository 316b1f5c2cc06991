/*
 * Wraps one shared OleDb connection to a password-protected Jet database and maps tables to
 * classes by name: a type T stands for the table named typeof(T).Name, and each column is matched
 * to the property of the same name. SetConnectionString must run first, because every other method
 * opens and closes the same static connection around its own work. The Cmd methods run SQL text,
 * the Insert and Update methods build parameterised statements from the table's schema, and backup
 * and restore copy the database file itself. Errors are logged through ErrorHandle and turned into
 * null, zero, -1 or false.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.Linq;
using System.Reflection;
using System.IO;
using MeltaTor;
namespace MeltaTor
{
    public static class AccessDB
    {
        /// <summary>
        /// نتیجه آخرین عملیات
        /// </summary>
        static bool Result = false;
        /// <summary>
        /// مسیر فایل دیتابیس 
        /// </summary>
        static string DBPath = "";
        /// <summary>
        /// نام فایل دیتابیس
        /// </summary>
        static string DBName = "";
        /// <summary>
        /// رمز دیتابیس
        /// </summary>
        static string Password = "";
        /// <summary>
        /// رشته ارتباطی
        /// </summary>
        static OleDbConnection connection = new OleDbConnection();
        /// <summary>
        /// مسیر جاری
        /// </summary>
        public static readonly string CurrentPath = Path.GetDirectoryName(System.Reflection.Assembly.GetEntryAssembly().Location);

        #region General
        /// <summary>
        /// Only stores the settings and builds the string; nothing is opened or checked here, so a
        /// wrong name or password shows up at the first later call, which logs it and returns its
        /// failure value.
        /// </summary>
        public static void SetConnectionString(string Pass, string Name, bool UseCurPath = true, string Path = "")
        {
            DBName = Name;
            Password = Pass;

            if (UseCurPath)
            {
                DBPath = CurrentPath;
            }
            else
            {
                DBPath = Path;
            }

            // Folder and name are joined with the system's separator, so DBPath D:\Data with DBName
            // shop.mdb gives the source 'D:\Data\shop.mdb'; Share Exclusive mode keeps other
            // processes out of the file while the connection is open.
            connection.ConnectionString = "Provider=Microsoft.Jet.OLEDB.4.0; Data Source='" + System.IO.Path.Combine(DBPath, DBName) + "'; Jet OLEDB:Database Password=" + Password +
            ";Persist Security Info=True; Mode= Share Exclusive; Jet OLEDB:System Database=system.mdw;";
        }
        /// <summary>
        /// مسیر پیش فرض نسخه پشتیبان
        /// </summary>
        /// <returns></returns>
        public static string GetDefaultBackupAddress()
        {
            // Points to a .bac file in a Backup folder beside the executable, matching the only
            // extension DatabaseRestore accepts.
            return Path.Combine(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location), "Backup", "DBBackup.bac");
        }
        /// <summary>
        /// گرفتن نام ستون های جدول
        /// </summary>
        /// <param name="tblName"></param>
        /// <returns></returns>
        public static List<string> GetTableColumnNames(string tblName)
        {
            try
            {
                if (connection != null)
                {
                    connection.Open();

                    // The restriction array follows the OLE DB column-schema order of catalog,
                    // schema and table; the null entries leave the first two unfiltered, so only
                    // tblName narrows the result to one row per column.
                    var Column = connection.GetOleDbSchemaTable(OleDbSchemaGuid.Columns, new object[] { null, null, tblName });

                    connection.Close();
                    if (Column != null)
                    {
                        var nameColumn = Column.Columns["COLUMN_NAME"];
                        // Names are read by the ordinal of COLUMN_NAME, so a table with columns
                        // ID, Name and Age yields ID, Name, Age in the order the provider returns
                        // its rows.
                        var columnOrdinalForName = nameColumn.Ordinal;
                        var list = Column.Rows.Cast<DataRow>()
                                          .Select(r => r.ItemArray[columnOrdinalForName].ToString())
                                          .ToList();
                        return list;
                    }
                    else
                        return null;
                }


            }
            catch (Exception ex)
            {
                ex.ErrorHandle(false);

            }

            // Reached after a logged error or when connection is null; InsertCommand and
            // UpdateCommand loop over the result directly, so a null here becomes an exception
            // that their catch blocks handle.
            return null;

        }
        /// <summary>
        /// گرفتن ستون های جدول
        /// </summary>
        /// <param name="tblName"></param>
        /// <returns></returns>
        public static DataTable GetTableColumns(string tblName)
        {
            try
            {
                if (connection != null)
                {
                    connection.Open();

                    // Returns the full schema rows, with fields such as COLUMN_NAME and DATA_TYPE,
                    // instead of only the names.
                    var Column = connection.GetOleDbSchemaTable(OleDbSchemaGuid.Columns, new object[] { null, null, tblName });

                    connection.Close();

                    return Column;

                }


            }
            catch (Exception ex)
            {
                ex.ErrorHandle(false);

            }

            return null;

        }
        /// <summary>
        /// گرفتن اسکمای جداول
        /// </summary>
        /// <returns></returns>
        public static DataTable GetTables()
        {
            try
            {
                if (connection != null)
                {
                    connection.Open();

                    // Gives one row per table the provider reports, which can include system
                    // tables next to user tables.
                    var tables = connection.GetSchema("Tables");

                    connection.Close();

                    return tables;

                }
            }
            catch (Exception ex)
            {
                ex.ErrorHandle(false);

            }

            return null;

        }
        /// <summary>
        /// گرفتن تعداد ستون های جدول
        /// </summary>
        /// <param name="tblName"></param>
        /// <returns></returns>
        public static int GetTableColumnCount(string tblName)
        {
            if (connection != null)
            {
                try
                {
                    connection.Open();

                    var Column = connection.GetOleDbSchemaTable(OleDbSchemaGuid.Columns, new object[] { null, null, tblName });

                    connection.Close();
                    // Zero covers both an unknown table, which has no schema rows, and a failure
                    // logged below; the two cases are not told apart.
                    if (Column != null)
                        return Column.Rows.Count;
                    else
                        return 0;
                }
                catch (Exception ex)
                {
                    ex.ErrorHandle(false);

                }

            }

            return 0;
        }
        /// <summary>
        /// گرفتن تعداد سطر های جدول
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        public static int GetTableRowsCount<T>()
        {
            var Count = 0;

            if (connection != null)
            {
                try
                {

                    var cmd = new OleDbCommand();
                    cmd.Connection = connection;
                    // The table is named after the type, so GetTableRowsCount<Person>() counts the
                    // rows of table Person; a failure leaves Count at 0.
                    cmd.CommandText = "SELECT COUNT(*) FROM " + typeof(T).Name;

                    connection.Open();

                    Count = (int)cmd.ExecuteScalar();
                }
                catch (Exception ex)
                {
                    ex.ErrorHandle(false);

                }
                connection.Close();
            }

            return Count;
        }
        #endregion

        #region DatabaseManage
        /// <summary>
        /// گرفتن نسخه پشتیبان دیتابیس
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public static bool CreateDatabaseBackup(string fileName)
        {
            try
            {
                // Copies the database file and overwrites any file already at fileName; the
                // extension is not checked here, so the copy can be restored later only if it ends
                // in .bac.
                File.Copy(Path.Combine(DBPath, DBName), fileName, true);

                return true;
            }
            catch (Exception ex)
            {
                ex.ErrorHandle(false);

            }
            return false;


        }
        /// <summary>
        /// بازیابی نسخه پشتیبان دیتابیس
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public static bool DatabaseRestore(string fileName)
        {
            try
            {
                var ex = Path.GetExtension(fileName);

                // The comparison is exact and case-sensitive, so backup.BAC or a name with no
                // extension returns false and leaves the database untouched.
                if (ex != ".bac")
                {
                    return false;
                }

                var dbPath = Path.Combine(DBPath, DBName);

                // The copy overwrites the current file only once the back-up has been opened, so a
                // missing or unreadable back-up leaves the database as it was.
                File.Copy(fileName, dbPath, true);

                return true;
            }
            catch (Exception ex)
            {
                ex.ErrorHandle(false);

            }
            return false;
        }
        #endregion

        #region Cmd
        /// <summary>
        /// اجرای دستور عمومی با کنترل خطا
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="cmdstr"></param>
        /// <returns></returns>
        public static List<T> ExecuteCommand<T>(string cmdstr)
        {
            Result = true;
            var LS = new List<T>();
            if (connection != null)
            {
                try
                {
                    var cmd = new OleDbCommand();
                    cmd.Connection = connection;
                    cmd.CommandText = cmdstr;
                    connection.Open();

                    // Each row becomes a new T, so T needs a public parameterless constructor and
                    // a writable property for every returned column; a column with no matching
                    // property makes GetProperty return null, and the catch turns the whole result
                    // into null.
                    var SR = cmd.ExecuteReader();
                    if (SR.HasRows)
                    {
                        // HasRows guarantees at least one row, so one Read before the do-while
                        // works like a plain while (SR.Read()) loop.
                        SR.Read();
                        do
                        {
                            var Object = (T)Activator.CreateInstance(typeof(T));
                            if (Object != null)
                            {
                                for (var i = 0; i < SR.FieldCount; i++)
                                {
                                    var ok = true;
                                    var Name = SR.GetName(i);
                                    // A database null reads as an empty string, so in a non-string
                                    // column empty text means no value and the property is set to
                                    // null; string columns keep the empty string.
                                    if (SR.GetFieldType(i) != typeof(string) && string.IsNullOrEmpty(SR[i].ToString()))
                                    {
                                        ok = false;
                                    }
                                    if (ok)
                                    {
                                        // Each value goes through its text form and back: an Int32
                                        // column holding 42 becomes "42" and then 42 again, so
                                        // dates and decimals are parsed with the current culture.
                                        typeof(T).GetProperty(SR.GetName(i))
                                            .SetValue(Object, Convert.ChangeType(SR[i].ToString(), SR.GetFieldType(i)));
                                    }
                                    else
                                    {
                                        typeof(T).GetProperty(SR.GetName(i)).SetValue(Object, null);
                                    }
                                }

                                LS.Add(Object);
                            }

                        } while (SR.Read());
                    }
                    SR.Close();
                }
                catch (Exception ex)
                {
                    // A failure discards rows already read, so callers get null rather than a
                    // partial list; an empty list means the query returned no rows.
                    LS = null;
                    Result = false;
                    ex.ErrorHandle(false);
                }
                connection.Close();

            }

            return LS;
        }
        /// <summary>
        /// اجرای دستور عمومی با کنترل خطا
        /// </summary>
        /// <param name="cmdstr"></param>
        /// <returns></returns>
        public static bool ExecuteCommand(string cmdstr)
        {
            Result = true;
            if (connection != null)
            {
                try
                {
                    var cmd = new OleDbCommand();
                    cmd.Connection = connection;
                    cmd.CommandText = cmdstr;
                    connection.Open();

                    // The statement runs through ExecuteReader and any rows are left unread; the
                    // method returns true unless an exception is thrown, including when connection
                    // is null.
                    cmd.ExecuteReader();

                }
                catch (Exception ex)
                {
                    Result = false;
                    ex.ErrorHandle(false);
                }
                connection.Close();

            }

            return Result;
        }
        /// <summary>
        /// اجرای دستور با پارامتر با کنترل خطا
        /// </summary>
        /// <param name="cmdstr"></param>
        /// <param name="values"></param>
        static void ExecuteParameterCommand(string cmdstr, List<object> values)
        {
            // Returns nothing; its outcome is visible only through Result, which InsertCommand and
            // UpdateCommand read right after calling it.
            Result = true;
            if (connection != null)
            {
                try
                {
                    var cmd = new OleDbCommand();
                    cmd.Connection = connection;
                    cmd.CommandText = cmdstr;
                    // OleDb binds parameters by position, not by name, so each "?" in cmdstr takes
                    // the next entry of values in order; a null entry is sent as DBNull.Value so
                    // the column gets a database null.
                    foreach (var value in values)
                        cmd.Parameters.AddWithValue("?", value ?? DBNull.Value);
                    connection.Open();

                    cmd.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    Result = false;
                    ex.ErrorHandle(false);
                }
                connection.Close();
            }
        }
        /// <summary>
        /// اجرای دستور با پارامتر با کنترل خطا، each "?" taking the next value; true unless it failed.
        /// </summary>
        public static bool ExecuteParameterCommand(string cmdstr, params object[] values)
        {
            ExecuteParameterCommand(cmdstr, values.ToList());
            return Result;
        }
        /// <summary>
        /// اجرای دستور عمومی با کنترل خطا و گرفتن مقدار خروجی دستور
        /// </summary>
        /// <param name="cmdstr"></param>
        /// <returns></returns>
        public static object ExecuteCommandScalar(string cmdstr)
        {
            object result = null;
            if (connection != null)
            {
                try
                {
                    var cmd = new OleDbCommand();
                    cmd.Connection = connection;
                    cmd.CommandText = cmdstr;
                    connection.Open();

                    // ExecuteScalar returns the first column of the first row, or null when the
                    // query returns no rows, which is also the result after an error.
                    result = cmd.ExecuteScalar();
                }
                catch (Exception ex)
                {
                    Result = false;
                    ex.ErrorHandle(false);
                }
                connection.Close();
            }

            return result;
        }
        #endregion

        #region Select
        /// <summary>
        /// گرفتن تمام سطر ها جدول
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        public static List<T> SelectAll<T>()
        {
            Result = true;
            var LS = new List<T>();
            if (connection != null)
            {
                try
                {
                    var cmd = new OleDbCommand();
                    cmd.Connection = connection;
                    // As in ExecuteCommand<T>, a database null in a non-string column reads as empty
                    // text and sets the property to null.
                    cmd.CommandText = "select * from " + typeof(T).Name;
                    connection.Open();

                    var SR = cmd.ExecuteReader();
                    if (SR.HasRows)
                    {
                        SR.Read();
                        do
                        {
                            var Object = (T)Activator.CreateInstance(typeof(T));
                            if (Object != null)
                            {
                                for (var i = 0; i < SR.FieldCount; i++)
                                {

                                    typeof(T).GetProperty(SR.GetName(i))
                                        .SetValue(Object, SR.GetFieldType(i) != typeof(string) && string.IsNullOrEmpty(SR[i].ToString()) ? null : Convert.ChangeType(SR[i].ToString(), SR.GetFieldType(i)));

                                }

                                LS.Add(Object);
                            }

                        } while (SR.Read());
                    }
                    SR.Close();
                }
                catch (Exception ex)
                {
                    LS = null;
                    Result = false;
                    ex.ErrorHandle(false);

                }
                connection.Close();

            }

            return LS;


        }
        #endregion

        #region Insert
        /// <summary>
        /// درج سطر جدید
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static bool InsertCommand<T>(T obj)
        {
            Result = true;
            try
            {
                var table = typeof(T).Name;
                var cmd = "INSERT INTO " + table + " (";

                // Column names come from the database schema, not from T, so properties with no
                // matching column are ignored.
                var cols = GetTableColumnNames(table);
                var props = typeof(T).GetProperties();
                var values = new List<object>();

                foreach (var col in cols)
                {
                    // The column named ID is left out of both the column list and the value list,
                    // so the new row takes no ID from obj; so is a column that T has no property
                    // for, which keeps its default.
                    if (col != "ID" && props.Any(p => p.Name == col))
                        cmd += col + ",";
                }

                cmd = cmd.TrimEnd(',');
                cmd += ") VALUES(";
                foreach (var col in cols)
                {
                    if (col != "ID")
                    {
                        // Both loops keep the same columns, so each named column gets one
                        // placeholder.
                        var prop = props.Where(p => p.Name == col).FirstOrDefault();

                        if (prop != null)
                        {
                            cmd += "?,";
                            values.Add(prop.GetValue(obj));
                        }
                    }
                }
                cmd = cmd.TrimEnd(',');
                // For a type Person with columns ID, Name and Age this builds INSERT INTO Person
                // (Name,Age) VALUES(?,?); with the values obj.Name and obj.Age.
                cmd += ");";

                ExecuteParameterCommand(cmd, values);
            }
            catch (Exception ex)
            {
                Result = false;
                ex.ErrorHandle(false);

            }
            return Result;
        }
        /// <summary>
        /// درج سطر های جدید
        /// </summary>
        /// <param name="table"></param>
        /// <returns></returns>
        public static bool InsertDataTable(DataTable table)
        {
            if (connection != null)
            {

                try
                {
                    // schema for the table below
                    var adapter = new OleDbDataAdapter()
                    {
                        SelectCommand = new OleDbCommand("SELECT * FROM " + table.TableName, connection)
                    };
                    // The builder derives the insert command from the schema of the SELECT; the
                    // brackets let table and column names with spaces or reserved words through.
                    var builder = new OleDbCommandBuilder(adapter)
                    {
                        QuotePrefix = "[",
                        QuoteSuffix = "]"
                    };

                    builder.GetInsertCommand(true);

                    // Update acts on each row's RowState, so rows in the Added state become
                    // inserts; table.TableName must name the database table, and the adapter opens
                    // and closes the connection itself when it is closed.
                    adapter.Update(table);

                    return true;
                }
                catch (Exception ex)
                {
                    ex.ErrorHandle(false);

                }

            }

            return false;
        }
        #endregion

        #region Update
        /// <summary>
        /// بروز رسانی سطر
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static bool UpdateCommand<T>(T obj)
        {
            Result = true;
            try
            {
                var table = typeof(T).Name;
                var cmd = "UPDATE " + table + " SET ";

                var cols = GetTableColumnNames(table);
                var props = typeof(T).GetProperties();
                var values = new List<object>();

                foreach (var col in cols)
                {
                    if (col != "ID")
                    {
                        var prop = props.Where(p => p.Name == col).FirstOrDefault();

                        if (prop != null)
                        {
                            // Each property that matches a non-ID column adds Name=? and its
                            // value, so the values stay in placeholder order.
                            cmd += prop.Name + "=";

                            cmd += "?,";
                            values.Add(prop.GetValue(obj));
                        }
                    }
                }

                var id = "0";
                // If T has no ID property, id stays "0" and the WHERE clause targets ID 0; a null
                // ID value throws below and the call returns false.
                var idprop = props.Where(p => p.Name == "ID").FirstOrDefault();
                if (idprop != null)
                {
                    id = idprop.GetValue(obj).ToString();
                }

                cmd = cmd.TrimEnd(',');
                // For Person with ID 5 and columns ID, Name and Age this gives UPDATE Person SET
                // Name=?,Age=? WHERE ID=5;
                cmd = cmd + " WHERE ID=" + id + ";";

                ExecuteParameterCommand(cmd, values);
            }
            catch (Exception ex)
            {
                Result = false;
                ex.ErrorHandle(false);

            }
            return Result;
        }
        #endregion

        #region Delete
        /// <summary>
        /// حذف سطر
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="ID"></param>
        /// <returns></returns>
        public static bool DeleteCommand<T>(int ID)
        {
            Result = true;
            try
            {

                // ExecuteCommand<T> catches its own errors, so the outcome arrives through the
                // Result it sets rather than through this catch; the list it returns is empty for
                // a DELETE and is discarded.
                ExecuteCommand<T>("DELETE FROM " + typeof(T).Name + " WHERE ID=" + ID + ";");
            }
            catch (Exception ex)
            {
                Result = false;
                ex.ErrorHandle(false);

            }
            return Result;
        }
        /// <summary>
        /// گرفتن آخرین شماره آیدی
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        public static int GetLastID<T>()
        {
            var ID = -1;
            try
            {
                // On an empty table ExecuteCommandScalar returns null, the int cast throws, and
                // the method returns -1, the same value as for any other error.
                ID = (int)ExecuteCommandScalar("SELECT TOP 1 ID FROM " + typeof(T).Name + " ORDER BY ID DESC;");
            }
            catch (Exception ex)
            {
                ex.ErrorHandle(false);

            }

            return ID;
        }

        /// <summary>
        /// حذف تمام سطر های جدول
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        public static bool DeleteAllCommand<T>()
        {
            Result = true;
            try
            {

                // Removes every row but keeps the table; success is read from Result, as in
                // DeleteCommand.
                ExecuteCommand<T>("DELETE FROM " + typeof(T).Name + ";");
            }
            catch (Exception ex)
            {
                Result = false;
                ex.ErrorHandle(false);

            }
            return Result;
        }
        #endregion
    }

}
