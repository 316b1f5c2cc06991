/*
 * The start of the program. It opens the database beside the program (making it from the schema
 * when the file is missing, and on Windows the workgroup file too), loads the settings row,
 * applies the program's colour, and shows Login, whose constructor runs the licence check. It also
 * keeps what the windows share: the licence result, the settings, the program's name and version,
 * and the back-up and expiry helpers.
 */
using System;
using System.Globalization;
using System.IO;
using System.Windows;
using CalsaTia.Model;
using CalsaTia.Windows;
using MehrControls;
using MeltaTor;

namespace CalsaTia
{
    public partial class App : Application
    {
        const string DatabaseName = "CalsaTia.mdb";
        const string DatabasePassword = "CalsaTia";

        /// <summary>
        /// The licence server's answer; null until the licence check grants one.
        /// </summary>
        public static ActiveSerial.ReturnTheResult ActiveResult;
        public static Settings_Tbl Settings;
        public static string SoftwareName = "CalsaTia.exe";
        public static string Version = "1.0.0";
        public static string SoftCode = "CalsaTia";
        /// <summary>
        /// The program's folder, ending in a separator.
        /// </summary>
        public static string CurPath = AppDomain.CurrentDomain.BaseDirectory;
        public static string UpdaterVersion = "Updater_V1.exe";

        private void Application_Startup(object sender, StartupEventArgs e)
        {
            AccessDB.SetConnectionString(DatabasePassword, DatabaseName);
            var path = Path.Combine(AccessDB.CurrentPath, DatabaseName);
            Database.CreateWorkgroup();
            if (!File.Exists(path))
                Database.Create(path, DatabasePassword);
            Settings = Settings_Tbl.Select();
            Resources["DASCB08"] = Settings.AppColorBrush;
            MehrControls.Source.ControlBrush.SetBrush(Settings.AppColorBrush);
            new Login().Show();
        }

        /// <summary>
        /// Copies the database to the default back-up file, making its folder when needed.
        /// </summary>
        public static bool Backup()
        {
            var file = AccessDB.GetDefaultBackupAddress();
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            return AccessDB.CreateDatabaseBackup(file);
        }

        /// <summary>
        /// Copies the database into the back-up folder under a name of this moment.
        /// </summary>
        public static bool CreateAutoBackup()
        {
            var folder = Path.GetDirectoryName(AccessDB.GetDefaultBackupAddress());
            Directory.CreateDirectory(folder);
            return AccessDB.CreateDatabaseBackup(Path.Combine(folder, GetBackupFileName()));
        }

        /// <summary>
        /// A back-up file name with the Shamsi date and the time, e.g. Backup 1403.01.06 14-05-00.bac.
        /// </summary>
        public static string GetBackupFileName()
        {
            var now = DateTime.Now;
            return $"Backup {PersianDate.MiladyToShamsiDot(now)} {now:HH-mm-ss}.bac";
        }

        /// <summary>
        /// True, after a message, when no licence is held or it expires before the date in the box
        /// (today when the box is empty); the caller then stops.
        /// </summary>
        public static bool ExpairCheck(PersianDatePicker date)
        {
            DateTime? expire = null;
            try
            {
                expire = DateTime.Parse(ActiveResult.headerSerialResult.ExpireDate, new CultureInfo("en-US", false).DateTimeFormat);
            }
            catch (Exception)
            {
            }
            var day = date?.Date ?? DateTime.Now;
            if (expire == null || expire.Value.Date < day.Date)
            {
                new PersianMessageBox().Show("اعتبار نرم افزار به پایان رسیده است. لطفا برای تمدید با پشتیبانی تماس بگیرید.", "اخطار", PMBButtons.OK, PMBIcons.Warning);
                return true;
            }
            return false;
        }
    }
}
