/*
 * Checks the program's activation when the window is built, opening the registration form if the
 * program is inactive. It then compares the entered credentials with the stored settings. A match
 * opens MainWindow and sets login before closing, so the Closing handler runs App.Backup only when
 * the window closes without a successful login. A reset pair from the application settings
 * rewrites the stored credentials instead.
 */
using MeltaTor;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;

using CalsaTia.Model;
using CalsaTia.Sources;
using CalsaTia.Windows;

namespace CalsaTia.Windows
{
    /// <summary>
    /// Interaction logic for Login.xaml
    /// </summary>
    public partial class Login : MehrWindow
    {
        #region Data Members
        private bool login = false;
        #endregion
        public Login()
        {
            InitializeComponent();
            // If the activation check throws, the error is reported and the application shuts
            // down.
            try
            {
                CheckActive();
            }
            catch(Exception ex)
            {
                ErrorHandler.ErrorHandleCustomMessage(ex, "در هنگام بارگذاری فایل ها، نرم افزار با مشکل مواجه شده است.\n لطفا با پشتیبانی تماس بگیرید.");
                Application.Current.Shutdown();
            }

            // With a debugger attached, the fields are filled and a login is tried at once.
            if (System.Diagnostics.Debugger.IsAttached)
            {
                tbxUsername.Text = "admin";

                pbxPassword.Password = "1";
                CheckLogin();
            }
            if (tbxUsername != null)
            {
                tbxUsername.Focus();
            }
            if (btnEnter != null)
            {
                btnEnter.IsEnabled = true;
            }
        }

        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                this.Close();
                return;
            }
            // Enter submits the form the same way as the enter button.
            if (e.Key == Key.Return)
            {
                CheckLogin();
            }
        }

        private void BtnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void BtnEnter_Click(object sender, RoutedEventArgs e)
        {
            CheckLogin();
        }

        private void CheckLogin()
        {
            try
            {
                // With no settings row, nothing happens and no message is shown.
                Settings_Tbl setting = Settings_Tbl.Select();
                if (setting != null)
                {
                    // The support reset takes the user name and password set in the program's
                    // settings, and there is none while that password is empty.
                    var reset = Properties.Settings.Default;
                    if(!string.IsNullOrEmpty(reset.ResetPassword) && tbxUsername.Text == reset.ResetUsername && pbxPassword.Password == reset.ResetPassword)
                    {
                        setting.AppUsername = "admin";
                        setting.AppPassword = "1";
                        // If the update fails no message is shown. On success the fields are
                        // filled with the new credentials, so the next submit logs in.
                        if(Settings_Tbl.Update(setting))
                        {
                            tbxUsername.Text = "admin";
                            pbxPassword.Password = "1";
                            PersianMessageBox pmb = new PersianMessageBox();
                            pmb.Show(" نام کاربری شما به Admin و رمز عبور به 1 تغییر یافت.", "پیام", PMBButtons.OK, PMBIcons.Notification);
                        }
                    }
                    else if (setting.AppUsername == tbxUsername.Text && setting.AppPassword == pbxPassword.Password)
                    {
                        MainWindow win = new MainWindow();
                        win.Show();
                        // login is set before Close so that Window_Closing skips the backup.
                        login = true;
                        this.Close();
                    }
                    else
                    {
                        PersianMessageBox pmb = new PersianMessageBox();
                        pmb.Show("رمز عبور یا نام کاربری وارد شده نادرست است.", "خطا", PMBButtons.OK, PMBIcons.Error);
                    }

                }
            }
            catch (Exception ex)
            {
                MehrErrorHandler.MehrHandleCustomMessage(ex,"در هنگام ورود خطایی رخ داده است.\n لطفا با پشتیبانی پارسان تماس حاصل فرمایید." );
            }
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // The backup runs on any close without a login, including Escape and the cancel
            // button.
            if (!login)
            {
                App.Backup();
            }
        }
        private void CheckActive()
        {
            // Any result code other than 200 counts as inactive. The message is shown unless it is
            // the plain not-activated text, and then the registration form opens.
            ActiveSerial.Cls_ReturnCheckActive VReturn = new ActiveSerial.Active().ChkActiveProgram(App.SoftCode);
            if ((int)VReturn.ResultCode != 200)
            {
                if (VReturn.Message_FA != "برنامه فعال سازی نشده است")
                {
                    PersianMessageBox pmb = new PersianMessageBox();
                    pmb.Show(VReturn.Message_FA, "اخطار", PMBButtons.OK, PMBIcons.Error);
                }


                OpenActiveForm(VReturn.@return);

                return;
            }
            else
            {
                // On success the activation result is stored on App.
                App.ActiveResult = VReturn.@return;
            }
        }

        private void OpenActiveForm(ActiveSerial.ReturnTheResult theResult)
        {
            var v = new RegistrationFrm(theResult);
            v.ShowDialog();

            // The application shuts down unless the registration form reports that the code was
            // checked.
            if (!v.ActivateCodeChecked)
            {
                Application.Current.Shutdown();
            }
        }

    }
}
