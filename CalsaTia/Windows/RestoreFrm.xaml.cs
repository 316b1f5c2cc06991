/*
 * Restores a chosen backup file into the database; the Restore button and the Enter key both run
 * RestoreBackup. When a login username and password are set, the current data is auto-backed up
 * first. After a successful restore, App.Settings is written back through Settings_Tbl.
 */
using System;
using System.Windows;
using System.Windows.Input;
using MeltaTor;
using CalsaTia.Model;

namespace CalsaTia.Windows
{
    public partial class RestoreFrm
    {
        public RestoreFrm()
        {
            InitializeComponent();
        }

        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
                Close();
            else if (e.Key == Key.Return)
                RestoreBackup();
        }

        private void BtnCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void BtnSave_Click(object sender, RoutedEventArgs e)
        {
            RestoreBackup();
        }

        /// <summary>
        /// RestoreDirectory puts the current directory back after the dialog closes. Cancelling
        /// keeps the previously chosen path.
        /// </summary>
        private void BtnPath_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                System.Windows.Forms.OpenFileDialog backupFile = new System.Windows.Forms.OpenFileDialog
                {
                    CheckPathExists = true,
                    RestoreDirectory = true,
                    Filter = "Backup Files|*.bac|" +
                             "All Files|*.*"
                };
                if (backupFile.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    tbxFileName.Text = backupFile.FileName;
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorHandleCustomMessage(ex, "انتخاب فایل پشتیبان با خطا مواجه شد.");
            }
        }

        /// <summary>
        /// An empty path only shows a reminder.
        /// </summary>
        private void RestoreBackup()
        {
            if (!string.IsNullOrEmpty(tbxFileName.Text))
            {
                // The automatic backup runs before the restore, and only when both a username and
                // a password are set.
                if (!string.IsNullOrEmpty(App.Settings.AppPassword) && !string.IsNullOrEmpty(App.Settings.AppUsername))
                {
                    App.CreateAutoBackup();
                }

                if (AccessDB.DatabaseRestore(tbxFileName.Text))
                {
                    try
                    {
                        // A failure in Select, Update or the message after a successful restore
                        // shows the same error as a failed restore and keeps the window open.
                        Settings_Tbl.Select();
                        if (!string.IsNullOrEmpty(App.Settings.AppPassword) && !string.IsNullOrEmpty(App.Settings.AppUsername))
                        {
                            Settings_Tbl.Update(App.Settings);
                        }

                        PersianMessageBox Msgbox = new PersianMessageBox();
                        Msgbox.Show("فایل پشتیبان با موفقیت بازیابی شد.", "پیام", PMBButtons.OK, PMBIcons.Notification);
                        Close();
                    }
                    catch (Exception)
                    {
                        PersianMessageBox Msgbox = new PersianMessageBox();
                        Msgbox.Show("بازیابی فایل پشتیبان با خطا مواجه شد.", "خطا", PMBButtons.OK, PMBIcons.Error);
                    }
                }
                else
                {
                    PersianMessageBox Msgbox = new PersianMessageBox();
                    Msgbox.Show("بازیابی فایل پشتیبان با خطا مواجه شد.", "خطا", PMBButtons.OK, PMBIcons.Error);
                }
            }
            else
            {
                PersianMessageBox Msgbox = new PersianMessageBox();
                Msgbox.Show("لطفا فایل پشتیبان را انتخاب نمایید.", "یادآوری", PMBButtons.OK, PMBIcons.Warning);
            }
        }
    }
}
