/*
 * Writes a database backup to a file the user picks. BtnPath fills the read-only path box from a
 * save dialog, and Save or the Enter key runs CreateBackup, which needs that path. Escape or
 * Cancel closes without saving.
 */
using System;
using System.Windows;
using System.Windows.Input;
using CalsaTia.Sources;

namespace CalsaTia.Windows
{
    /// <summary>
    /// Interaction logic for BackupFrm.xaml
    /// </summary>
    public partial class BackupFrm : MehrWindow
    {
        #region ctor
        public BackupFrm()
        {
            InitializeComponent();
        }
        #endregion
        #region events
        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
                this.Close();
            // Enter acts like Save from anywhere in the window. With no path chosen, it only shows
            // a reminder.
            if (e.Key == Key.Return)
                this.CreateBackup();
        }

        private void BtnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
        private void BtnSave_Click(object sender, RoutedEventArgs e)
        {
            this.CreateBackup();
        }
        private void BtnPath_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                System.Windows.Forms.SaveFileDialog saveFileDialog = new System.Windows.Forms.SaveFileDialog();
                saveFileDialog.CheckPathExists = true;
                saveFileDialog.RestoreDirectory = true;
                // App.GetBackupFileName supplies the suggested name. The chosen path only fills
                // the text box, and nothing is written until CreateBackup runs.
                saveFileDialog.FileName = App.GetBackupFileName();
                saveFileDialog.Filter = "Backup Files|*.bac|All Files|*.*";
                if (saveFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    tbxFileName.Text = saveFileDialog.FileName;
                }
            }
            catch (Exception ex)
            {
                MeltaTor.ErrorHandler.ErrorHandleCustomMessage(ex, "انتخاب مسیر فایل پشتیبان با خطا مواجه شد.");
            }
        }
        #endregion
        #region methods
        /// <summary>
        /// With a path set, the settings row is first rewritten with TitleBarColor, ExpairDate and
        /// DatabaseBackupDate blank and the other fields from App.Settings. The backup is then
        /// taken, and App.Settings is written back afterward whether the backup succeeded or not.
        /// The window closes only on success, so after a failure the user can pick another path.
        /// </summary>
        private void CreateBackup()
        {
            if (!string.IsNullOrEmpty(tbxFileName.Text))
            {
                Model.Settings_Tbl.Update(new Model.Settings_Tbl
                {
                    ID = App.Settings.ID,
                    TitleBarColor = "",
                    ExpairDate = "",
                    AppColor = App.Settings.AppColor,
                    AppPassword = App.Settings.AppPassword,
                    AppUsername = App.Settings.AppUsername,
                    AppVersion = App.Settings.AppVersion,
                    DatabaseBackupDate = "",
                    DatabaseVersion = App.Settings.DatabaseVersion
                });

                if (MeltaTor.AccessDB.CreateDatabaseBackup(tbxFileName.Text))
                {
                    new PersianMessageBox().Show("فایل پشتیبان با موفقیت ذخیره شد.", "پیام", PMBButtons.OK, PMBIcons.Notification);
                    this.Close();
                }
                else
                {
                    new PersianMessageBox().Show("ذخیره فایل پشتیبان با خطا مواجه شد.", "خطا", PMBButtons.OK, PMBIcons.Error);
                }

                Model.Settings_Tbl.Update(App.Settings);
            }
            else
            {
                new PersianMessageBox().Show("لطفا مسیر فایل پشتیبان را انتخاب نمایید.", "یادآوری", PMBButtons.OK, PMBIcons.Warning);
            }
        }
        #endregion
    }
}
