/*
 * Makes a new database from the schema that ships in the program (Model/Database.sql): its tables
 * and the rows a new database needs, the settings row and the common units. AccessDB's connection
 * string must already name the file. Where ADOX is installed (Windows), it first makes the empty
 * Jet file, which Jet itself does not do on open, and the workgroup file that the connection
 * string names (system.mdw, which Jet resolves against the working folder), when it is missing.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;

namespace CalsaTia.Model
{
    public static class Database
    {
        public static bool Create(string path, string password)
        {
            if (OperatingSystem.IsWindows() && !File.Exists(path))
                AdoxCreate("Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + path + ";Jet OLEDB:Database Password=" + password);
            string schema;
            using (var stream = typeof(Database).Assembly.GetManifestResourceStream("CalsaTia.Model.Database.sql"))
            using (var reader = new StreamReader(stream))
                schema = reader.ReadToEnd();
            return schema.Split(';').Select(s => s.Trim()).Where(s => s.Length > 0).All(MeltaTor.AccessDB.ExecuteCommand);
        }

        public static void CreateWorkgroup()
        {
            var file = Path.GetFullPath("system.mdw");
            if (OperatingSystem.IsWindows() && !File.Exists(file))
                AdoxCreate("Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + file + ";Jet OLEDB:Create System Database=true");
        }

        static void AdoxCreate(string connectionString)
        {
            var catalog = Type.GetTypeFromProgID("ADOX.Catalog");
            catalog?.InvokeMember("Create", BindingFlags.InvokeMethod, null, Activator.CreateInstance(catalog), new object[] { connectionString });
        }
    }
}
