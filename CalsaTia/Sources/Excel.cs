/*
 * Moves data between Excel workbooks and DataTables through OLE DB, and between DataTables and
 * lists of objects by reflection. GetSchema lists each sheet with its column names, and Import
 * then loads every listed sheet in full. For export, CreateFileForExport builds a table whose
 * columns are titled by a template object's string property values, and Export writes that table
 * to a new sheet. CreateListForImport does the reverse, filling each property whose template value
 * matches a column header with the cell text.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.IO;
using System.Linq;

namespace CalsaTia.Sources
{
    public class Excel
    {
        #region Check Versions Of Excel File
        /// <summary>
        /// Every method here uses this string, with the path in place of {0}. HDR is not set, so
        /// the provider's default applies and the first row is read as column headers.
        /// </summary>
        private const string connectionString2007 = "Provider=Microsoft.ACE.OLEDB.12.0;" +
                                                    "Data Source={0};" +
                                                    "Extended Properties=Excel 12.0;";

        private const string connectionString2003 = "Provider=Microsoft.Jet.OLEDB.4.0;" +
                                                     "Data Source={0};" +
                                                     "Extended Properties='Excel 8.0;HDR=Yes'";
        #endregion

        #region Methods
        /// <summary>
        /// Sheet names end in "$", quoted when they hold a space ("'My Sales$'"); without the quotes
        /// and the "$" the bare sheet name is bracketed and suffixed again when queried, e.g.
        /// "Sales$" is stored as "Sales" and read as "[Sales$]". Names without the "$" are defined
        /// names, not sheets, and are skipped. Any exception, not just a missing file, returns
        /// FileNotFound, and sheets added before the failure stay in the list.
        /// </summary>
        public static RertunValues GetSchema(ref ExcelFile excelFile)
        {
            try
            {
                if (!File.Exists(excelFile.Path))
                    return RertunValues.FileNotFound;

                using OleDbConnection conn = new OleDbConnection(string.Format(connectionString2007, excelFile.Path));
                conn.Open();

                foreach (DataRow ExcelSheets in conn.GetOleDbSchemaTable(OleDbSchemaGuid.Tables, null).Rows)
                {
                    var tableName = ExcelSheets["table_name"].ToString().Trim('\'');
                    if (!tableName.EndsWith("$"))
                        continue;
                    var TheExcelSheet = new ExcelSheet()
                    {
                        Name = tableName.Replace("$", string.Empty),
                    };

                    // The whole sheet is read, but only its column names are kept here; Content
                    // stays unset until Import.
                    OleDbCommand cmd = new OleDbCommand(string.Format("select * from [{0}$]", TheExcelSheet.Name), conn);
                    DataTable dt = new DataTable();
                    dt.Load(cmd.ExecuteReader());
                    TheExcelSheet.Columns = CreateExcelColumns(dt.Columns, false);

                    excelFile.ExcelSheets.Add(TheExcelSheet);
                }

                return RertunValues.Successfully;
            }
            catch (Exception)
            {
                return RertunValues.FileNotFound;
            }
        }

        /// <summary>
        /// Each sheet must already be listed, normally by GetSchema, and its Content is replaced
        /// with all of its rows. Errors are not caught here.
        /// </summary>
        public static RertunValues Import(ref ExcelFile excelFile)
        {
            using OleDbConnection conn = new OleDbConnection(string.Format(connectionString2007, excelFile.Path));
            conn.Open();

            foreach (ExcelSheet ExcelSheets in excelFile.ExcelSheets)
            {
                OleDbCommand cmd = new OleDbCommand(string.Format("select * from [{0}$]", ExcelSheets.Name), conn);
                ExcelSheets.Content = new DataTable();
                ExcelSheets.Content.Load(cmd.ExecuteReader());
            }
            conn.Close();

            return RertunValues.ImportSuccessfully;
        }

        /// <summary>
        /// The template obj decides the columns. Each string property whose value is non-null and
        /// not "0" adds a column titled with that value, and the same property on each list item
        /// then supplies the cell values. For example, a template with Name="Full name" and
        /// Code="0" gives one column, "Full name", filled from each item's Name.
        /// </summary>
        public static string CreateFileForExport<TEntity>(TEntity obj, List<TEntity> objList, string GridName, Guid userID) where TEntity : class
        {
            var TheObj = Activator.CreateInstance(obj.GetType());
            DataTable dt = new DataTable("ExportList");
            // TheObj is a new instance of the same type and is used only for its property list;
            // the values are always read from obj.
            for (int i = 0; i < TheObj.GetType().GetProperties().Count(); i++)
            {
                var item = TheObj.GetType().GetProperties()[i];

                // Only properties declared as string pass, and a template value of "0" also marks
                // a property to be left out; a header already added is not added again.
                if (item.GetValue(obj, null) != null && !item.PropertyType.IsGenericType && item.PropertyType.BaseType?.IsGenericType != true && item.PropertyType.FullName == "System.String" && item.GetValue(obj, null).ToString() != "0" && !dt.Columns.Contains(item.GetValue(obj, null).ToString()))
                {
                    dt.Columns.Add(item.GetValue(obj, null).ToString());
                }
            }

            for (int i = 0; i < objList.Count; i++)
            {
                var entity = objList[i];
                DataRow row = dt.NewRow();

                // Each column is filled from the template property whose value equals the column
                // name. If two properties hold the same header, the later one in property order
                // sets the cell.
                foreach (DataColumn col in dt.Columns)
                {
                    for (int j = 0; j < TheObj.GetType().GetProperties().Count(); j++)
                    {
                        var item = TheObj.GetType().GetProperties()[j];
                        if (item.GetValue(obj, null) != null && item.GetValue(obj, null).ToString() == col.ColumnName)
                        {
                            row[col] = entity.GetType().GetProperty(item.Name).GetValue(objList[i], null);
                        }
                    }
                }
                dt.Rows.Add(row);
            }

            var excelFile = new ExcelFile();

            // The file name joins GridName, the first five characters of a new GUID, and the
            // unpadded year, month and day, followed by ".xls"; its folder is under the program's.
            var fileName = Guid.NewGuid().ToString().Substring(0, 5);
            var exportFolder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "UserFolders", userID.ToString(), "export");
            excelFile.Path = Path.Combine(exportFolder, GridName + fileName + DateTime.Now.Year + DateTime.Now.Month + DateTime.Now.Day + ".xls");
            if (!Directory.Exists(exportFolder))
            {
                Directory.CreateDirectory(exportFolder);
            }

            var ModelSheet = new ExcelSheet()
            {
                Name = "sheet",
                Content = dt
            };
            excelFile.ExcelSheets.Add(ModelSheet);

            // On success the caller gets the written file's path; otherwise it gets fixed message
            // text, so callers tell the cases apart by comparing strings.
            if (Export(excelFile) == RertunValues.ExportSuccessfully)
                return excelFile.Path;
            else
                return "this file not export";
        }

        /// <summary>
        /// Builds one TEntity per row. A property is set when its template value, with square
        /// brackets removed, equals a column name; e.g. "[Full name]" matches the column "Full
        /// name". The value assigned is always the cell's ToString text, so matched properties must
        /// be strings, and a DBNull cell becomes an empty string. Unmatched columns are ignored,
        /// and unmatched properties keep their defaults.
        /// </summary>
        public static List<TEntity> CreateListForImport<TEntity>(TEntity obj, DataTable _dataTable) where TEntity : new()
        {
            List<TEntity> list = new List<TEntity>();
            var TheObj = Activator.CreateInstance(obj.GetType());

            foreach (DataRow row in _dataTable.Rows)
            {
                var newObj = new TEntity();
                foreach (DataColumn col in _dataTable.Columns)
                {
                    for (int i = 0; i < TheObj.GetType().GetProperties().Count(); i++)
                    {
                        var item = TheObj.GetType().GetProperties()[i];
                        if (item.GetValue(obj, null) != null && item.GetValue(obj, null).ToString().Replace("[", "").Replace("]", "") == col.ColumnName)
                        {
                            newObj.GetType().GetProperty(item.Name).SetValue(newObj, row[col.ColumnName].ToString(), null);
                        }
                    }
                }

                list.Add(newObj);
            }

            return list;
        }

        /// <summary>
        /// For each sheet, this creates a table whose columns are all text and then inserts the
        /// rows one at a time. Nothing is caught: a failure throws, and a normal return always
        /// gives ExportSuccessfully.
        /// </summary>
        public static RertunValues Export(ExcelFile excelFile)
        {
            using OleDbConnection conn = new OleDbConnection(string.Format(connectionString2007, excelFile.Path));
            conn.Open();

            foreach (ExcelSheet ExcelSheets in excelFile.ExcelSheets)
            {
                // Two columns A and B give "Create table [sheet]([A] string,[B] string)".
                OleDbCommand cmd = new OleDbCommand(string.Format("Create table [{0}]({1}) ", ExcelSheets.Name, CreateExcelColumns(ExcelSheets.Content.Columns, true)), conn);
                cmd.ExecuteNonQuery();

                foreach (DataRow row in ExcelSheets.Content.Rows)
                {
                    // OLE DB binds "?" markers by position, so the "@p" names have no effect and
                    // values match columns in the order they are added, e.g. two columns give
                    // "values(?,?)".
                    OleDbCommand addCmd = new OleDbCommand("insert into [" + ExcelSheets.Name + "$](" + CreateExcelColumns(ExcelSheets.Content.Columns, false) + ") values(" + CreateValue(row) + ")", conn);
                    for (int i = 0; i < row.Table.Columns.Count; i++)
                    {
                        // Every cell is passed as its ToString text, so numbers and dates are
                        // written as text and null cells become empty strings.
                        addCmd.Parameters.AddWithValue("@p" + i, row[i].ToString());
                    }
                    addCmd.ExecuteNonQuery();
                }
            }
            conn.Close();

            return RertunValues.ExportSuccessfully;
        }

        /// <summary>
        /// With WithType set, each bracketed name is followed by " string" for CREATE TABLE;
        /// without it, the output is the plain bracketed column list used by INSERT.
        /// </summary>
        private static string CreateExcelColumns(DataColumnCollection columns, bool WithType)
        {
            List<string> cols = new List<string>();

            if (WithType)
            {
                foreach (DataColumn col in columns)
                {
                    cols.Add(string.Format("[{0}] string", col.ColumnName));
                }
            }
            else
            {
                foreach (DataColumn col in columns)
                {
                    cols.Add(string.Format("[{0}]", col.ColumnName));
                }
            }

            return string.Join(",", cols.ToArray());
        }

        /// <summary>
        /// Produces one "?" per column of the row's table, joined by commas; the row's values are
        /// not read here.
        /// </summary>
        private static string CreateValue(DataRow row)
        {
            List<string> values = new List<string>();
            for (int i = 0; i < row.Table.Columns.Count; i++)
            {
                values.Add("?");
            }

            return string.Join(",", values);
        }
        #endregion

        public enum RertunValues
        {
            ImportSuccessfully,
            ExportSuccessfully,
            FileNotFound,
            Successfully
        }
    }
}
