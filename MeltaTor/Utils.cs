/*
 * Gathers stateless helpers for WPF screens. They cover cleanup of numeric text, searches of the
 * visual and logical trees, scroll positioning for ListBox and DataGrid, reflection-based
 * conversion between object lists, DataTables and dynamic rows, registry and ACL changes, and
 * small conversions for hashes, images and times. No method keeps state between calls. Each works
 * only on its arguments and on process-wide objects: the current Application dispatcher, keyboard
 * focus, the registry and the file system. The tree and scroll helpers depend on the controls'
 * templates having been applied, because they walk the visual children those templates create.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Security.Cryptography;
using System.Text;
using System.Reflection;
using System.Xml.Serialization;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Media.Imaging;
using System.Drawing;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Windows.Input;
using System.Windows.Threading;
using System.Globalization;
using System.Threading;
using System.Dynamic;
using Microsoft.CSharp.RuntimeBinder;
using System.Runtime.CompilerServices;
using Binder = Microsoft.CSharp.RuntimeBinder.Binder;
using CSharpArgumentInfo = Microsoft.CSharp.RuntimeBinder.CSharpArgumentInfo;


namespace MeltaTor
{
    /// <summary>
    /// Declared static so that ToDynamic, ToObjectList and Reverse can be called as extension
    /// methods.
    /// </summary>
    public static class Utils
    {
        /// <summary>
        /// Only the empty string is mapped to "0"; null and whitespace-only strings are returned
        /// unchanged.
        /// </summary>
        public static string CheckNull(string txt)
        {
            if (txt != "")
                return txt;
            else
                return "0";
        }
        /// <summary>
        /// Strips every non-digit, so signs and separators are lost: "abc-12x3" gives "123". Empty
        /// input or input with no digits gives "0", while null input reaches Regex.Replace and
        /// throws.
        /// </summary>
        public static string GetIntegerNumber(string txt)
        {
            if (txt != "")
            {
                string strno = System.Text.RegularExpressions.Regex.Replace(txt, "[^0-9]+", "");
                if (strno != "")
                    return strno;
            }
            return "0";
        }
        /// <summary>
        /// Keeps digits, dots and slashes, then turns each slash into a dot, so "12/5 kg" gives
        /// "12.5". Every separator survives, so "1/2/3" gives "1.2.3". Empty or digit-free input
        /// gives "0.0", and null throws in Regex.Replace.
        /// </summary>
        public static string GetDoubleNumber(string txt)
        {
            if (txt != "")
            {
                string strno = System.Text.RegularExpressions.Regex.Replace(txt, "[^0-9/.]+", "");
                strno = strno.Replace('/', '.');
                if (strno != "")
                    return strno;
            }
            return "0.0";
        }

        /// <summary>
        /// Returns null when the cell's row is not realized, since GetCellContent then yields no
        /// element; otherwise the content's parent is taken as the DataGridCell.
        /// </summary>
        public static DataGridCell GetDataGridCell(DataGridCellInfo cellinfo)
        {
            var cellContent = cellinfo.Column.GetCellContent(cellinfo.Item);
            if (cellContent == null) return null;
            return cellContent.Parent as DataGridCell;
        }
        /// <summary>
        /// Splits the value into four bytes, most significant first: 258 gives {0, 0, 1, 2} and -1
        /// gives four 0xFF bytes.
        /// </summary>
        public static byte[] IntToByte(int value)
        {
            return new[]{
               (byte)(value >> 24),
               (byte)(value >> 16),
               (byte)(value >> 8),
               (byte)value};
        }

        /// <summary>
        /// Scrolls in proportion to the selected position: with ScrollableHeight 200, 10 items and
        /// SelectedIndex 4, the offset is 200 / 10 * 5 = 100. Nothing happens when there is no
        /// selection or the list is empty. It also does nothing when the first visual child is not
        /// a Decorator wrapping a ScrollViewer.
        /// </summary>
        public static void ChangeListScrollBySelectedIndex(ListBox lst)
        {
            if (lst.SelectedIndex != -1)
            {
                Decorator border = VisualTreeHelper.GetChild(lst, 0) as Decorator;
                if (border != null)
                {
                    if (lst.Items != null && lst.Items.Count > 0)
                    {
                        ScrollViewer scrollViewer = border.Child as ScrollViewer;
                        if (scrollViewer != null)
                        {
                            scrollViewer.ScrollToVerticalOffset((scrollViewer.ScrollableHeight / lst.Items.Count) * (lst.SelectedIndex + 1));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Relies on a template whose first visual child is a Decorator holding the ScrollViewer.
        /// Null comes back when no ItemsSource is set or the template has not been applied yet,
        /// since the grid then has no visual children.
        /// </summary>
        public static ScrollViewer GetDataGridScrollViewer(DataGrid dg)
        {
            if (dg.ItemsSource != null)
            {
                if (VisualTreeHelper.GetChildrenCount(dg) == 0)
                {
                    return null;
                }
                Decorator border = VisualTreeHelper.GetChild(dg, 0) as Decorator;
                if (border != null)
                {
                    return border.Child as ScrollViewer;
                }
            }
            return null;
        }
        /// <summary>
        /// Walks up the visual tree starting with dp itself, so an element that is already a T is
        /// returned as is; reaching the root without a match returns null.
        /// </summary>
        public static T FindParent<T>(DependencyObject dp) where T : DependencyObject
        {
            while (!(dp is T))
            {
                if (dp == null)
                    return null;
                dp = VisualTreeHelper.GetParent(dp);
            }

            if (dp is T)
                return dp as T;
            return null;
        }
        /// <summary>
        /// Depth-first search of the visual tree. A child that is not a T is searched recursively.
        /// A child that is a T is returned when childName is null or empty or equals its Name;
        /// otherwise its own descendants are not searched. A null parent or no match returns null.
        /// </summary>
        public static T FindChild<T>(DependencyObject parent, string childName)
    where T : DependencyObject
        {

            if (parent == null) return null;

            T foundChild = null;

            int childrenCount = VisualTreeHelper.GetChildrenCount(parent);

            for (int i = 0; i < childrenCount; i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);

                if (!(child is T))
                {
                    foundChild = FindChild<T>(child, childName);
                    if (foundChild != null) break;
                    continue;
                }


                if (!string.IsNullOrEmpty(childName))
                {
                    var frameworkElement = child as FrameworkElement;
                    if (frameworkElement != null && frameworkElement.Name == childName)
                    {
                        foundChild = (T)child;
                        break;
                    }
                }
                else
                {

                    foundChild = (T)child;
                    break;
                }
            }
            return foundChild;
        }
        /// <summary>
        /// Only the first logical child that is a DependencyObject is searched, and the search
        /// below it runs over the visual tree through FindChild. That result is returned even when
        /// null, so later logical children are never tried.
        /// </summary>
        public static T FindLogicalChild<T>(DependencyObject parent, string childName)
            where T : DependencyObject
        {

            foreach (object child in LogicalTreeHelper.GetChildren(parent))
            {
                if (child is DependencyObject)
                {
                    return FindChild<T>(child as DependencyObject, childName);
                }
            }
            return null;
        }

        /// <summary>
        /// Yields matches lazily in pre-order, each element before its descendants. Logical
        /// children that are not DependencyObjects, such as plain strings, are not descended into,
        /// because the recursive call receives null and yields nothing.
        /// </summary>
        public static IEnumerable<T> FindLogicalChildren<T>(DependencyObject depObj) where T : DependencyObject
        {
            if (depObj != null)
            {
                foreach (object child in LogicalTreeHelper.GetChildren(depObj))
                {
                    if (child != null && child is T)
                    {
                        yield return (T)child;
                    }

                    foreach (T childOfChild in FindLogicalChildren<T>(child as DependencyObject))
                    {
                        yield return childOfChild;
                    }
                }
            }
        }

        /// <summary>
        /// Any failure returns default(T): a null item, a missing property, or a cast that does not
        /// match the boxed type. For example, reading an int property as long gives 0.
        /// </summary>
        public static T GetValue<T>(object item, string property)
        {
            try
            {
                return (T)item.GetType().GetProperty(property).GetValue(item);
            }
            catch
            {
                return default(T);
            }
        }
        /// <summary>
        /// Both bounds are inclusive: "5" with min 1 and max 5 gives 0, and "6" gives 1. Null,
        /// empty and out-of-Int32-range text all fail in int.Parse and give -2.
        /// </summary>
        public static int CheckRange(string str, int min, int max)
        {
            try
            {
                var i = int.Parse(str);
                if (i < min)
                    return -1;           //the value is less than min
                if (i > max)
                    return 1;            //the value is greater than max
                return 0;                //the value is between min and max
            }
            catch { }
            return -2; //the string is not a number
        }
        /// <summary>
        /// Builds one column per public instance property, named and typed after the property, and
        /// one row per item with values in the same order as the columns.
        /// </summary>
        public static DataTable ToDataTable<T>(List<T> items)
        {
            try
            {
                var tb = new DataTable(typeof(T).Name);

                PropertyInfo[] props = typeof(T).GetProperties(BindingFlags.Public | BindingFlags.Instance);

                foreach (var prop in props)
                {
                    // DataColumn cannot take a Nullable type, so an int? property becomes an int
                    // column.
                    Type propType = prop.PropertyType.IsGenericType && prop.PropertyType.GetGenericTypeDefinition() == typeof(Nullable<>) ? Nullable.GetUnderlyingType(prop.PropertyType) : prop.PropertyType;
                    tb.Columns.Add(prop.Name, propType);
                }

                foreach (var item in items)
                {
                    var values = new object[props.Length];
                    for (var i = 0; i < props.Length; i++)
                    {
                        values[i] = props[i].GetValue(item, null);
                    }

                    tb.Rows.Add(values);
                }
                return tb;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Creates string-typed columns named by col and fills them by position from the properties
        /// named in prop, so col[0] receives the value of prop[0]. Every name in prop must be a
        /// public property of T; otherwise GetProperty returns null and the call throws.
        /// </summary>
        public static DataTable ToDataTable<T>(List<T> items, List<string> prop, List<string> col)
        {
            var tb = new DataTable(typeof(T).Name);
            foreach (string s in col) tb.Columns.Add(s);

            foreach (var item in items)
            {
                int i = 0;
                var values = new object[prop.Count];
                foreach (string s in prop)
                    values[i++] = typeof(T).GetProperty(s).GetValue(item);

                tb.Rows.Add(values);
            }
            return tb;
        }
        /// <summary>
        /// One T per row, each public property whose name is a column set to the row's value; a
        /// database null leaves the property at its default.
        /// </summary>
        public static List<T> ToList<T>(DataTable dt)
        {
            var lst = new List<T>();
            var props = typeof(T).GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(p => p.CanWrite && dt.Columns.Contains(p.Name)).ToList();
            foreach (DataRow row in dt.Rows)
            {
                var item = Activator.CreateInstance<T>();
                foreach (var prop in props)
                {
                    if (row[prop.Name] != DBNull.Value)
                    {
                        var type = Nullable.GetUnderlyingType(prop.PropertyType) ?? prop.PropertyType;
                        prop.SetValue(item, Convert.ChangeType(row[prop.Name], type));
                    }
                }
                lst.Add(item);
            }
            return lst;
        }

        /// <summary>
        /// Invokes an empty delegate synchronously at Render priority. The caller therefore waits
        /// until the dispatcher has run pending work of that priority or higher, so queued layout
        /// and rendering appear before the caller continues. Needs a running Application.
        /// </summary>
        public static void UpdateUI()
        {

            Action EmptyDelegate = delegate () { };
            System.Windows.Application.Current.Dispatcher.Invoke(DispatcherPriority.Render, EmptyDelegate);
        }
        /// <summary>
        /// Reads the HTTP Date header from a fixed web address with a 30-second timeout and parses
        /// it as GMT. AssumeUniversal without AdjustToUniversal yields local time, matching the
        /// DateTime.Now fallback used when the request or the parse fails.
        /// </summary>
        public async static Task<DateTime> GetNistTime()
        {
            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create("http://www.microsoft.com");
                request.Timeout = 30 * 1000;
                using WebResponse response = await request.GetResponseAsync();

                return response != null ? DateTime.ParseExact(response.Headers["date"], "ddd, dd MMM yyyy HH:mm:ss 'GMT'", CultureInfo.InvariantCulture.DateTimeFormat, DateTimeStyles.AssumeUniversal) : DateTime.Now;
            }
            catch
            {

                return DateTime.Now;
            }
        }
        /// <summary>
        /// Decides by whether a SysWOW64 folder exists beside the system folder, built from the
        /// system folder's parent directory plus \SysWOW64\.
        /// </summary>
        public static bool Is64BitOS
        {
            get { return Directory.Exists(Path.GetDirectoryName(Environment.GetFolderPath(Environment.SpecialFolder.System)) + "\\SysWOW64\\"); }
        }
        /// <summary>
        /// Moves keyboard focus to the next element in tab order; does nothing when nothing has
        /// focus or the focused element is not a UIElement.
        /// </summary>
        public static void GoToNextControl()
        {
            TraversalRequest tRequest = new TraversalRequest(FocusNavigationDirection.Next);
            UIElement keyboardFocus = Keyboard.FocusedElement as UIElement;
            if (keyboardFocus != null)
            {
                keyboardFocus.MoveFocus(tRequest);
            }
        }
        /// <summary>
        /// Grants the Users account full control with two rules. The first Set replaces the Users
        /// rules on the folder itself without inheritance; the second adds an inherit-only rule
        /// passed down to subfolders and files. Nothing is written until SetAccessControl, so a
        /// failed modification returns false before the folder's ACL changes.
        /// </summary>
        public static bool SetFullControlToFolder(string fullPath)
        {
            try
            {
                FileSystemRights Rights = new FileSystemRights();
                Rights = FileSystemRights.FullControl;
                FileSystemAccessRule accessRule1 = new FileSystemAccessRule("Users",
                Rights, InheritanceFlags.None, PropagationFlags.NoPropagateInherit, AccessControlType.Allow);
                DirectoryInfo info = new DirectoryInfo(fullPath);
                DirectorySecurity security = info.GetAccessControl(AccessControlSections.Access);
                bool success = false;
                security.ModifyAccessRule(AccessControlModification.Set, accessRule1, out success);
                if (!success) return false;
                InheritanceFlags Inheritancflg = InheritanceFlags.ObjectInherit;
                Inheritancflg = InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit;

                accessRule1 = new FileSystemAccessRule("Users", Rights, Inheritancflg, PropagationFlags.InheritOnly, AccessControlType.Allow);
                success = false;
                security.ModifyAccessRule(AccessControlModification.Add, accessRule1, out success);
                if (!success) return false;
                info.SetAccessControl(security);
                return true;
            }
            catch (Exception ex)
            {
                throw ex;
            }

        }
        /// <summary>
        /// Performs the same two-rule grant as SetFullControlToFolder, but names the built-in Users
        /// group by its well-known SID instead of by account name.
        /// </summary>
        public static bool SetFullControlPermissionsToEveryone(string path)
        {
            try
            {
                SecurityIdentifier identity = new SecurityIdentifier(WellKnownSidType.BuiltinUsersSid, null);
                FileSystemAccessRule rule = new FileSystemAccessRule(
                    identity,
                    FileSystemRights.FullControl,
                    InheritanceFlags.None,
                    PropagationFlags.NoPropagateInherit,
                    AccessControlType.Allow
                    );

                DirectoryInfo info = new DirectoryInfo(path);
                DirectorySecurity security = info.GetAccessControl(AccessControlSections.Access);
                bool success = false;
                security.ModifyAccessRule(AccessControlModification.Set, rule, out success);
                if (!success) return false;

                FileSystemAccessRule rule2 = new FileSystemAccessRule(
                   identity,
                   FileSystemRights.FullControl,
                   InheritanceFlags.ObjectInherit | InheritanceFlags.ContainerInherit,
                   PropagationFlags.InheritOnly,
                   AccessControlType.Allow
                   );
                success = false;
                security.ModifyAccessRule(AccessControlModification.Add, rule2, out success);
                if (!success) return false;


                info.SetAccessControl(security);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return true;
        }

        /// <summary>
        /// Reads Version from the v4 Full key and falls back to the Client key. A missing key or
        /// value throws a NullReferenceException inside the try, so the next step is tried, and ""
        /// is returned when both fail.
        /// </summary>
        public static string GetDotNetFreamWorkVersion()
        {
            try
            {
                using (Microsoft.Win32.RegistryKey ndpKey = Microsoft.Win32.Registry.LocalMachine.
                OpenSubKey("SOFTWARE\\Microsoft\\NET Framework Setup\\NDP\\v4\\Full\\", false))
                {
                    return ndpKey.GetValue("Version").ToString();
                }
            }
            catch
            {
            }
            try
            {
                using (Microsoft.Win32.RegistryKey ndpKey = Microsoft.Win32.Registry.LocalMachine.
                    OpenSubKey("SOFTWARE\\Microsoft\\NET Framework Setup\\NDP\\v4\\Client\\", false))
                {
                    return ndpKey.GetValue("Version").ToString();
                }
            }
            catch
            {
            }
            return "";

        }

        /// <summary>
        /// Returns true at once when server starts with "." or contains "localhost", or when server
        /// is empty, dbname is given and instance is null. Otherwise, a given instance is matched
        /// case-insensitively against the value names under the instance-names key, then against
        /// the subkey names of the SQL Server key. For example, server "db01" with instance
        /// "sqlexpress" is compared as "SQLEXPRESS"; no match returns false.
        /// </summary>
        public static bool CheckIsServerVersion(string instance, string server, string dbname, string info = "")
        {
            try
            {
                if (!string.IsNullOrEmpty(server))
                {
                    server = server.Trim();
                    if (server.StartsWith(".") || (server.Contains("localhost")
                        ))
                        return true;
                }
                else if (!string.IsNullOrEmpty(dbname) && instance == null)
                {
                    return true;
                }

                if (instance != null)
                {
                    instance = instance.ToUpper();
                    // The view follows the OS bitness, not the process, so a 32-bit process on a
                    // 64-bit system reads the 64-bit registry view rather than the redirected one.
                    Microsoft.Win32.RegistryView win = Environment.Is64BitOperatingSystem == true ? Microsoft.Win32.RegistryView.Registry64 : Microsoft.Win32.RegistryView.Registry32;

                    using (Microsoft.Win32.RegistryKey rKey = Microsoft.Win32.RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.LocalMachine, win))
                    {


                        Microsoft.Win32.RegistryKey insKey = rKey.OpenSubKey(@"SOFTWARE\Microsoft\Microsoft SQL Server\Instance Names\SQL", false);
                        if (insKey != null)
                        {
                            foreach (var item in insKey.GetValueNames())
                            {
                                if (item.ToUpper() == instance)
                                {
                                    return true;
                                }
                            }
                        }

                        insKey = rKey.OpenSubKey(@"SOFTWARE\Microsoft\Microsoft SQL Server\", false);
                        if (insKey != null)
                        {
                            foreach (var item in insKey.GetSubKeyNames())
                            {
                                if (item.ToUpper() == instance)
                                {
                                    return true;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return false;
        }

        /// <summary>
        /// Writes Start = 4 to the service's registry key, trying the name as given and then with
        /// ".exe" appended. When neither key exists, nothing changes and no error is raised. Needs
        /// write access to HKLM, and any failure is rethrown carrying only its message.
        /// </summary>
        public static void DisableService(string ServiceName)
        {
            try
            {
                Microsoft.Win32.RegistryKey key =
               Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Services\" + ServiceName, true);

                if (key != null)
                {
                    key.SetValue("Start", 4);
                    key.Close();
                    return;
                }
                else
                {
                    key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Services\" + ServiceName + ".exe", true);
                    if (key != null)
                    {
                        key.SetValue("Start", 4);
                        key.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Could not disable the service, error: " + ex.Message);
            }

        }
        /// <summary>
        /// Mirrors DisableService but writes Start = 2, with the same ".exe" fallback, the same
        /// silent no-op on a missing key and the same error wrapping.
        /// </summary>
        public static void EnableService(string ServiceName)
        {
            try
            {
                Microsoft.Win32.RegistryKey key =
               Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Services\" + ServiceName, true);

                if (key != null)
                {
                    key.SetValue("Start", 2);
                    key.Close();
                    return;
                }
                else
                {
                    key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Services\" + ServiceName + ".exe", true);
                    if (key != null)
                    {
                        key.SetValue("Start", 2);
                        key.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Could not enabke the service, error: " + ex.Message);
            }
        }

        public static void SetScrollToHorizontalOffset(UIElement item, ScrollViewer scrollViewer)
        {
            ItemsPresenter items = (ItemsPresenter)scrollViewer.Content;
            scrollViewer.ScrollToHorizontalOffset(50);
        }
        /// <summary>
        /// Copies every public property of source onto the dest property of the same name,
        /// converting with Convert.ChangeType in the current culture; a string "12" copied into an
        /// int property gives 12. dest must declare every source property name, otherwise des is
        /// null and the call throws. Null values are copied as null.
        /// </summary>
        public static void InitObjectByStringPropertyObject(object dest, object source)
        {

            Type destType = dest.GetType();
            PropertyInfo[] sourceProp = source.GetType().GetProperties();
            foreach (PropertyInfo item in sourceProp)
            {

                PropertyInfo des = destType.GetProperty(item.Name);
                object value = item.GetValue(source);
                des.SetValue(dest, value != null ? Convert.ChangeType(value, des.PropertyType) : null);
            }
        }
        /// <summary>
        /// Hashes the UTF-8 bytes with MD5 and writes each of the 16 bytes as two uppercase hex
        /// digits, giving a 32-character string; byte 0x0A becomes "0A".
        /// </summary>
        public static string MD5Encryption(string input)
        {
            byte[] inputBytes = System.Text.Encoding.UTF8.GetBytes(input);
            byte[] hash = MD5.Create().ComputeHash(inputBytes);
            string encryptdata = "";
            for (int i = 0; i < hash.Length; i++)
            {
                encryptdata += hash[i].ToString("X2");
            }
            return encryptdata;
        }

        /// <summary>
        /// Any failure, including a missing file or an invalid path, returns the fixed value
        /// 9999999999 instead of throwing.
        /// </summary>
        public static long GetFileSize(string path)
        {
            try
            {
                return new FileInfo(path).Length;
            }
            catch
            {

            }
            return 9999999999;
        }

        /// <summary>
        /// Decodes the file with System.Drawing; when it cannot be loaded, both outputs are set to
        /// 99999 instead of throwing.
        /// </summary>
        public static void GetImageWidthAndHeight(string path, out int width, out int height)
        {
            try
            {
                using var bitmap = new Bitmap(path);
                width = bitmap.Width;
                height = bitmap.Height;
            }
            catch
            {
                width = 99999;
                height = 99999;

            }
        }

        /// <summary>
        /// Turns each row into an ExpandoObject whose keys are the column names, so values read as
        /// dyn.ColumnName. Values are stored as they are, so database nulls stay DBNull.Value.
        /// </summary>
        public static List<dynamic> ToDynamic(this DataTable dt)
        {
            var dynamicDt = new List<dynamic>();
            foreach (DataRow row in dt.Rows)
            {
                dynamic dyn = new ExpandoObject();
                dynamicDt.Add(dyn);
                foreach (DataColumn column in dt.Columns)
                {
                    var dic = (IDictionary<string, object>)dyn;
                    dic[column.ColumnName] = row[column];
                }
            }
            return dynamicDt;
        }

        /// <summary>
        /// For each row, an object is taken from cb.CreateObject with the given names and the
        /// string type, and each named property is set to the row's value as text. DBNull becomes
        /// an empty string because ?. only skips real nulls. A name that is not a column of dt
        /// makes the row indexer throw.
        /// </summary>
        public static List<object> ToObjectList(this DataTable dt, string ClassName, string[] Properties)
        {
            List<object> lst = new List<object>();
            ClassBuilder cb = new ClassBuilder(ClassName);
            foreach (DataRow row in dt.Rows)
            {
                var obj = cb.CreateObject(Properties, typeof(string));
                lst.Add(obj);
                foreach (var property in Properties)
                {
                    obj.GetType().GetProperty(property).SetValue(obj, row[property]?.ToString());
                }
            }
            return lst;
        }

        /// <summary>
        /// Reverses the UTF-16 code units, so "abc" gives "cba"; null input throws.
        /// </summary>
        public static string Reverse(this string s)
        {
            char[] charArray = s.ToCharArray();
            Array.Reverse(charArray);
            return new string(charArray);
        }
        /// <summary>
        /// Null or empty data gives null. OnLoad caching decodes the whole image during EndInit,
        /// which lets the stream be disposed right after. Freeze then makes the image read-only and
        /// usable from other threads.
        /// </summary>
        public static System.Windows.Media.Imaging.BitmapImage LoadImage(byte[] imageData)
        {
            if (imageData == null || imageData.Length == 0) return null;
            var image = new System.Windows.Media.Imaging.BitmapImage();
            using (var mem = new MemoryStream(imageData))
            {
                mem.Position = 0;
                image.BeginInit();
                image.CreateOptions = System.Windows.Media.Imaging.BitmapCreateOptions.PreservePixelFormat;
                image.CacheOption = System.Windows.Media.Imaging.BitmapCacheOption.OnLoad;
                image.UriSource = null;
                image.StreamSource = mem;
                image.EndInit();
            }
            image.Freeze();
            return image;
        }
        /// <summary>
        /// Rewrites each UTF-16 code unit from 1776 to 1785 by subtracting 1728, so 1777 becomes
        /// 49, the code of '1'. All other units are copied unchanged as bytes and decoded back with
        /// Encoding.Unicode. Any exception, such as on null input, returns the input as given.
        /// </summary>
        public static string CheckNonstandardDigits(string input)
        {
            try
            {
                byte[] data = new byte[input.Length * 2];
                // The cast to short keeps the bit pattern, so units above 32767 turn negative,
                // fail the range test and come out unchanged.
                short[] chars = input.Select(p => (short)Convert.ToUInt16(p)).ToArray();

                for (var i = 0; i < chars.Length; i++)
                {
                    if ((chars[i] >= 1776) && (chars[i] <= 1785))
                        chars[i] = (short)(chars[i] - 1728);

                    // BitConverter puts the low byte first on little-endian machines, which is the
                    // byte order Encoding.Unicode decodes.
                    var d = BitConverter.GetBytes(chars[i]);
                    var j = i * 2;
                    data[j] = d[0];
                    data[j + 1] = d[1];
                }
                return Encoding.Unicode.GetString(data);
            }
            catch { }
            return input;
        }
        /// <summary>
        /// "2:30" gives 150. Text without a colon throws IndexOutOfRangeException, non-numeric
        /// parts throw FormatException, and anything after a second colon is ignored.
        /// </summary>
        public static int HoursMinutesToMinutes(string hourmin)
        {
            string[] thm = hourmin.Split(':');
            int hours = int.Parse(thm[0]);
            int minutes = int.Parse(thm[1]);
            return (hours * 60) + (minutes);
        }
        /// <summary>
        /// True only when the reported OS version is exactly major 6, minor 1.
        /// </summary>
        public static bool IsWindows7()
        {
            return (Environment.OSVersion.Version.Major == 6 && Environment.OSVersion.Version.Minor == 1);
        }
    }
}
