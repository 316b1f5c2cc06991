/*
 * Loads and saves the single application settings row. AppColorBrush turns the stored color text
 * into a brush and back for the user interface.
 */
using System.Linq;
using System.Windows.Media;

namespace CalsaTia.Model
{
    public class Settings_Tbl
    {
        public int ID { get; set; }
        public int DatabaseVersion { get; set; }
        public string AppVersion { get; set; }
        public string AppColor { get; set; }
        public string AppUsername { get; set; }
        public string AppPassword { get; set; }
        public string DatabaseBackupDate { get; set; }
        public string ExpairDate { get; set; }
        public string TitleBarColor { get; set; }

        public SolidColorBrush AppColorBrush
        {
            get
            {
                // Builds a new brush on every read. ColorConverter accepts named colors and hex
                // forms such as #FF3366CC.
                return new SolidColorBrush((Color)ColorConverter.ConvertFromString(AppColor));
            }
            set
            {
                // A SolidColorBrush prints as #AARRGGBB text, which the getter can parse back.
                AppColor = value.ToString();
            }
        }

        public static Settings_Tbl Select()
        {
            // Only the row with ID 1 is read; FirstOrDefault returns null if that row is absent.
            return MeltaTor.AccessDB.ExecuteCommand<Settings_Tbl>("SELECT * FROM Settings_Tbl WHERE ID=1;").FirstOrDefault();
        }

        public static bool Update(Settings_Tbl obj)
        {
            return MeltaTor.AccessDB.UpdateCommand(obj);
        }
    }
}
