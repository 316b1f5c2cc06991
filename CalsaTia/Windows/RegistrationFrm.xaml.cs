/*
 * Runs a three-step registration wizard. Three panels share one grid row and only one is visible
 * at a time; the step field records which one is showing. Next checks the company details, then
 * shows the serial panel, then the SMS panel. Get Code asks the Active object to text a code to
 * the mobile number and starts a 120-second wait. Four typed digits start a short delay, after
 * which the code is compared with Active.ActiveCode. The final Next derives a hardware code from
 * the serial, activates it online, checks the reply and stores it. Closing the window before that
 * succeeds shuts the whole application down.
 */
using ActiveSerial;
using MehrControls;
using MeltaTor;
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace CalsaTia.Windows
{
    public partial class RegistrationFrm
    {
        /// <summary>
        /// Set to true only after a successful activation, just before Close. Window_Closing reads
        /// it to decide whether to end the application.
        /// </summary>
        public bool ActivateCodeChecked;
        /// <summary>
        /// Ticks once per second to count `second` down. Get Code stays disabled until the count
        /// drops below zero.
        /// </summary>
        readonly DispatcherTimer timerActivate = new DispatcherTimer();
        /// <summary>
        /// Seconds left before another code can be requested. It is reset to 120 when the countdown
        /// ends, when the code matches and when the SMS step is entered.
        /// </summary>
        private int second = 120;
        /// <summary>
        /// Counts successful SMS requests and is never reset, so the fourth request made during the
        /// window's life shuts the application down.
        /// </summary>
        private int GetCodeCount = 0;
        /// <summary>
        /// As an enum field it starts at Information (0), which matches the panel the markup shows
        /// first.
        /// </summary>
        private Step step;
        /// <summary>
        /// Counts 3, 2, 1, 0, -1, so the typed code is checked on the fourth tick, about four
        /// seconds after the fourth digit.
        /// </summary>
        private int textsecond = 3;

        private enum Step
        {
            Information = 0,
            SerialNumber = 1,
            VerificationCode = 2
        }

        /// <summary>
        /// One-second timer that delays the code check. It is started only by
        /// NtxVCode_NumberChanged.
        /// </summary>
        readonly DispatcherTimer timerDisableText = new DispatcherTimer();
        /// <summary>
        /// Sends the SMS and activation requests, derives the hardware code and holds ActiveCode,
        /// which the typed code is compared with.
        /// </summary>
        readonly private Active ActiveSerial = new Active();
        /// <summary>
        /// Starts as the caller's result and is used only to prefill the form. GetActiveCode
        /// replaces it with the server's activation reply, which ActiveSoftware then reads.
        /// </summary>
        private ReturnTheResult RR = new ReturnTheResult();
        /// <summary>
        /// Filled in the verification step from setSerials. ActiveSoftware encrypts it and compares
        /// it with the server's site serial.
        /// </summary>
        private string PhysicalCode = "";


        /// <summary>
        /// The passed result is kept only for prefilling. Both timers get their one-second interval
        /// here but are started elsewhere.
        /// </summary>
        public RegistrationFrm(ReturnTheResult returnTheResult)
        {
            RR = returnTheResult;
            InitializeComponent();
            timerActivate.Interval = new TimeSpan(0, 0, 1);
            timerActivate.Tick += timerActivate_Tick;

            timerDisableText.Interval = new TimeSpan(0, 0, 1);
            timerDisableText.Tick += timerDisableText_Tick;
        }

        private void MehrWindow_Loaded(object sender, RoutedEventArgs e)
        {
            LoadInformation();
        }

        /// <summary>
        /// Prefills the form only when an earlier result carries a non-blank serial; otherwise the
        /// fields stay empty.
        /// </summary>
        private void LoadInformation()
        {
            if (RR is null)
            {
                return;
            }

            if (RR.headerSerialResult is null)
            {
                return;
            }
            if (!string.IsNullOrWhiteSpace(RR.headerSerialResult.Serial))
            {
                tbxName.Text = RR.customerResult.CustomerName;
                ntxMobile.Text = RR.customerResult.Mobile;
                tbxAddress.Text = RR.customerResult.Address;
                tbxSerial.Text = RR.headerSerialResult.Serial;
                // The stored telephone holds the area code and number joined together; the first
                // three characters become the area code. For example, "02112345678" gives "021"
                // and "12345678". A value shorter than three characters makes Substring throw, and
                // both boxes are left unchanged.
                if (!string.IsNullOrEmpty(RR.customerResult.Tell))
                {
                    try
                    {
                        ntxPhone.Text = RR.customerResult.Tell.Substring(3);
                        ntxPhoneCode.Text = RR.customerResult.Tell.Substring(0, 3);
                    }
                    catch
                    {

                    }
                }
            }
        }

        /// <summary>
        /// Closing here goes through Window_Closing, so pressing Escape before activation ends the
        /// application.
        /// </summary>
        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
                Close();
        }

        private void BtnCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Compares the typed text with ActiveCode as a string. On a match it stops both timers and
        /// resets their counters. It then locks Get Code, Prev and the code box and enables Next,
        /// so the user finishes with the final Next. On a mismatch it unlocks the box for another
        /// try and leaves Next disabled. Returns whether the code matched.
        /// </summary>
        private bool CheckActivateCode()
        {
            if (ntxVCode.Text == ActiveSerial.ActiveCode.ToString())
            {
                second = 120;
                textsecond = 3;
                timerActivate.Stop();
                timerDisableText.Stop();
                btnGetCode.IsEnabled = false;
                btnPrevStep.IsEnabled = false;
                btnNextStep.IsEnabled = true;
                ntxVCode.IsEnabled = false;
                PersianMessageBox Msgbox = new PersianMessageBox();
                Msgbox.Show("کد فعال سازی صحیح است. لطفا برای تکمیل ثبت نام برروی دکمه ثبت کلیک کنید.", "پیام", PMBButtons.OK, PMBIcons.Information);
            }
            else
            {
                ntxVCode.IsEnabled = true;
                PersianMessageBox Msgbox = new PersianMessageBox();
                Msgbox.Show("کد فعال سازی نادرست است", "خطا", PMBButtons.OK, PMBIcons.Error);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Shows the value before decrementing it, so the display runs from 120 down to 0 over 121
        /// ticks. Minutes and seconds are not zero-padded, so 65 seconds shows as 1:5.
        /// </summary>
        private void timerActivate_Tick(object sender, EventArgs e)
        {
            TimeSpan t = TimeSpan.FromSeconds(second);
            tbkTimer.Text = $"زمان باقی مانده : {t.Minutes.ToString()}:{t.Seconds.ToString()}";
            second -= 1;
            // Once the wait is over, another code may be requested, or Prev taken to correct the
            // number, and the count is primed for the next request.
            if (second < 0)
            {
                timerActivate.Stop();
                btnGetCode.IsEnabled = true;
                btnPrevStep.IsEnabled = true;
                second = 120;
            }
        }

        /// <summary>
        /// The timer is stopped and reset before the check. This way a failed check, which shows a
        /// message box, is not repeated on later ticks.
        /// </summary>
        private void timerDisableText_Tick(object sender, EventArgs e)
        {
            textsecond -= 1;
            if (textsecond < 0)
            {
                textsecond = 3;
                timerDisableText.Stop();
                if (CheckActivateCode())
                {
                    btnNextStep.IsEnabled = true;
                }
            }
        }

        /// <summary>
        /// Get Code is disabled before the await so a second click cannot send another request
        /// while the first is pending. The await sits inside the try, so failures during the
        /// request reach the catch, which enables it again.
        /// </summary>
        private async void BtnGetCode_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (GetCodeCount < 3)
                {
                    btnGetCode.IsEnabled = false;
                    // The trimmed serial is written back into the box, so the serial sent here is
                    // the one the user sees.
                    tbxSerial.Text = tbxSerial.Text.Trim();
                    MehrPublic.Response<bool> resultCode = await ActiveSerial.GetActivationCodeSmSAsync(tbxSerial.Text, ntxMobile.Text);
                    if (resultCode.IsSuccess)
                    {
                        // Only successful sends count toward the limit of three. Next and Prev
                        // stay locked during the countdown, and timerActivate_Tick later
                        // re-enables Get Code.
                        GetCodeCount++;
                        btnNextStep.IsEnabled = false;
                        btnPrevStep.IsEnabled = false;
                        timerActivate.Start();
                    }
                    else
                    {
                        // A failed send does not count and leaves the user free to retry or go
                        // back.
                        btnGetCode.IsEnabled = true;
                        btnPrevStep.IsEnabled = true;
                        PersianMessageBox Msgbox = new PersianMessageBox();
                        Msgbox.Show(resultCode.Message, "اخطار", PMBButtons.OK, PMBIcons.Error);
                    }
                }
                else
                {
                    PersianMessageBox Msgbox = new PersianMessageBox();
                    Msgbox.Show("تعداد دفعات دریافت کد بیشتر از حد مجاز است", "اخطار", PMBButtons.OK, PMBIcons.Error);
                    // This runs on the fourth click after three successful sends.
                    System.Windows.Application.Current.Shutdown();
                }
            }
            catch (Exception ex)
            {
                btnGetCode.IsEnabled = true;
                CalsaTia.Sources.MehrErrorHandler.MehrHandleCustomMessage(ex, "در هنگام اجرای عملیات خطایی رخ داده است.");
            }
        }

        /// <summary>
        /// Fires on every change, but only a full four-digit code (the box's MaxLength) starts the
        /// delayed check. Clearing the box on entering the SMS step gives length 0 and does
        /// nothing.
        /// </summary>
        private void NtxVCode_NumberChanged(object sender, TextChangedEventArgs e)
        {
            if (ntxVCode != null)
                if (ntxVCode.Text.Length == 4)
                {
                    // The box and both navigation buttons stay locked until CheckActivateCode runs
                    // on the delay timer and decides which controls to unlock.
                    ntxVCode.IsEnabled = false;
                    btnNextStep.IsEnabled = false;
                    btnPrevStep.IsEnabled = false;
                    timerDisableText.Start();
                }
        }

        /// <summary>
        /// There is no Information case because Prev is hidden on the first panel.
        /// </summary>
        private void BtnPrevStep_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                switch (step)
                {
                    case Step.SerialNumber:
                        {
                            griSMS.Visibility = Visibility.Hidden;
                            griSerial.Visibility = Visibility.Hidden;
                            griInformation.Visibility = Visibility.Visible;
                            step = Step.Information;
                            btnPrevStep.Visibility = Visibility.Hidden;
                            btnNextStep.Content = "بعدی";
                            btnNextStep.IsEnabled = true;
                            break;
                        }
                    case Step.VerificationCode:
                        {
                            griSMS.Visibility = Visibility.Hidden;
                            griSerial.Visibility = Visibility.Visible;
                            griInformation.Visibility = Visibility.Hidden;
                            step = Step.SerialNumber;
                            btnPrevStep.Visibility = Visibility.Visible;
                            btnNextStep.Content = "بعدی";
                            btnNextStep.IsEnabled = true;
                            // Copy is shown only on the SMS panel, so it is hidden again when
                            // going back.
                            btnCopyCode.Visibility = Visibility.Hidden;
                            break;
                        }
                }
            }
            catch (Exception ex)
            {
                CalsaTia.Sources.MehrErrorHandler.MehrHandleCustomMessage(ex, "در هنگام اجرای عملیات خطایی رخ داده است.");
            }
        }

        /// <summary>
        /// Every close (Escape, Cancel or the title bar) ends the whole application unless
        /// activation succeeded. The close itself is never cancelled.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (!ActivateCodeChecked)
                System.Windows.Application.Current.Shutdown();
        }

        private void BtnNextStep_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                switch (step)
                {
                    case Step.Information:
                        {
                            // The checks run in order and only the first failure is reported. The
                            // empty-field test comes first, so the later length checks and the
                            // indexing below always see non-empty text.
                            if (string.IsNullOrEmpty(tbxName.Text) ||
                                string.IsNullOrEmpty(tbxAddress.Text) ||
                                string.IsNullOrEmpty(ntxMobile.Text) ||
                                string.IsNullOrEmpty(ntxPhone.Text) ||
                                string.IsNullOrEmpty(ntxPhoneCode.Text))
                            {
                                PersianMessageBox Msgbox = new PersianMessageBox();
                                Msgbox.Show("لطفا تمام اطلاعات را کامل کنید.", "یادآوری", PMBButtons.OK, PMBIcons.Warning);
                            }
                            else
                            if (tbxName.Text.Length < 5)
                            {
                                PersianMessageBox Msgbox = new PersianMessageBox();
                                Msgbox.Show("نام شرکت نباید کمتر از 5 حرف باشد.", "یادآوری", PMBButtons.OK, PMBIcons.Warning);
                            }
                            else
                            if (tbxAddress.Text.Length < 10)
                            {
                                PersianMessageBox Msgbox = new PersianMessageBox();
                                Msgbox.Show("آدرس نباید کمتر از 10 حرف باشد.", "یادآوری", PMBButtons.OK, PMBIcons.Warning);
                            }
                            else
                            if (ntxPhoneCode.Text.Length < 3)
                            {
                                PersianMessageBox Msgbox = new PersianMessageBox();
                                Msgbox.Show("کد تلفن نباید کمتر از 3 رقم باشد.", "یادآوری", PMBButtons.OK, PMBIcons.Warning);
                            }
                            else
                            if (ntxPhoneCode.Text[0] != '0' || ntxPhoneCode.Text == "000")
                            {
                                PersianMessageBox Msgbox = new PersianMessageBox();
                                Msgbox.Show("کد تلفن نادرست است.", "یادآوری", PMBButtons.OK, PMBIcons.Warning);
                            }
                            else
                            if (ntxPhone.Text.Length < 8)
                            {
                                PersianMessageBox Msgbox = new PersianMessageBox();
                                Msgbox.Show("شماره تلفن نباید کمتر از 8 رقم باشد.", "یادآوری", PMBButtons.OK, PMBIcons.Warning);
                            }
                            else
                            if (ntxMobile.Text.Length < 11)
                            {
                                PersianMessageBox Msgbox = new PersianMessageBox();
                                Msgbox.Show("شماره تلفن همراه نباید کمتر از 11 رقم باشد.", "یادآوری", PMBButtons.OK, PMBIcons.Warning);
                            }
                            else
                            if (ntxMobile.Text.Substring(0, 2) != "09")
                            {
                                PersianMessageBox Msgbox = new PersianMessageBox();
                                Msgbox.Show("شماره تلفن همراه نادرست است", "یادآوری", PMBButtons.OK, PMBIcons.Warning);
                            }
                            else
                            {
                                // The mobile label on the SMS panel is filled now, from the number
                                // that passed validation.
                                tbkMoblie.Text = $"شماره تلفن همراه : {ntxMobile.Text}";
                                griSMS.Visibility = Visibility.Hidden;
                                griSerial.Visibility = Visibility.Visible;
                                griInformation.Visibility = Visibility.Hidden;
                                btnPrevStep.Visibility = Visibility.Visible;
                                btnNextStep.Content = "بعدی";
                                step = Step.SerialNumber;
                            }
                            break;
                        }
                    // The serial is not checked here; an empty serial is caught only at the final
                    // step.
                    case Step.SerialNumber:
                        {
                            griSMS.Visibility = Visibility.Visible;
                            griSerial.Visibility = Visibility.Hidden;
                            griInformation.Visibility = Visibility.Hidden;
                            btnPrevStep.Visibility = Visibility.Visible;
                            btnCopyCode.Visibility = Visibility.Visible;
                            btnNextStep.Content = "ثبت";
                            // Next stays disabled on the SMS panel until CheckActivateCode enables
                            // it after a matching code.
                            btnNextStep.IsEnabled = false;
                            btnGetCode.IsEnabled = true;
                            ntxVCode.IsEnabled = true;
                            // Clearing the box after unlocking it lets a user who came back
                            // through Prev start a fresh code.
                            ntxVCode.Text = "";
                            tbkTimer.Text = "00:00";
                            second = 120;
                            textsecond = 3;
                            step = Step.VerificationCode;
                            break;
                        }
                    case Step.VerificationCode:
                        {
                            // The code is compared again here, so the final step cannot go ahead
                            // with a code that does not match.
                            if (ntxVCode.Text == ActiveSerial.ActiveCode.ToString())
                            {
                                if (!string.IsNullOrWhiteSpace(tbxSerial.Text))
                                {
                                    // Navigation is locked while the hardware code is derived.
                                    // Every failure path below unlocks it again; on success
                                    // GetActiveCode unlocks it when it finishes.
                                    btnNextStep.IsEnabled = false;
                                    btnPrevStep.IsEnabled = false;
                                    tbxSerial.Text = tbxSerial.Text.Trim();

                                    try
                                    {
                                        PhysicalCode = ActiveSerial.setSerials(tbxSerial.Text);
                                    }
                                    catch (Exception ex)
                                    {
                                        btnNextStep.IsEnabled = true;
                                        btnPrevStep.IsEnabled = true;
                                        ErrorHandler.ErrorHandleCustomMessage(ex, "در زمان دریافت اطلاعات سخت افزار خطا رخ داده است.");
                                        return;
                                    }
                                    if (!string.IsNullOrEmpty(PhysicalCode))
                                    {
                                        // GetActiveCode is async void and not awaited, so this
                                        // handler returns at its first await. Its errors are
                                        // handled inside it, not by the catch below.
                                        GetActiveCode(PhysicalCode);
                                    }
                                    else
                                    {
                                        btnNextStep.IsEnabled = true;
                                        btnPrevStep.IsEnabled = true;
                                        PersianMessageBox Msgbox = new PersianMessageBox();
                                        Msgbox.Show("عدم دسترسی به اطلاعات سخت افزار\nدر زمان فعال سازی خطا رخ داده است.", "خطا", PMBButtons.OK, PMBIcons.Error);
                                    }
                                }
                                else
                                {
                                    PersianMessageBox Msgbox = new PersianMessageBox();
                                    Msgbox.Show("لطفا ابتدا سریال دریافت شده را ثبت نمایید.", "یادآوری", PMBButtons.OK, PMBIcons.Warning);
                                }
                            }
                            else
                            {
                                PersianMessageBox Msgbox = new PersianMessageBox();
                                Msgbox.Show("کد فعال سازی نادرست است", "خطا", PMBButtons.OK, PMBIcons.Error);
                            }
                            break;
                        }
                }
            }
            catch (Exception ex)
            {
                CalsaTia.Sources.MehrErrorHandler.MehrHandleCustomMessage(ex, "در هنگام اجرای عملیات خطایی رخ داده است.");
            }
        }

        /// <summary>
        /// Sends the hardware code, company name, telephone, mobile, address and App.SoftCode to
        /// the activation service. The telephone is the area code joined to the number, for example
        /// "021" + "12345678" = "02112345678", the same layout LoadInformation splits. Only a
        /// CodeResult of 200 goes on to ActiveSoftware; any other code shows the server's message.
        /// </summary>
        private async void GetActiveCode(string PhysicalCode)
        {
            try
            {
                RR = new ReturnTheResult();

                RR = await ActiveSerial.ActiveSerialAsync(PhysicalCode, tbxName.Text, (ntxPhoneCode.Text + ntxPhone.Text), ntxMobile.Text, tbxAddress.Text, App.SoftCode);

                if (RR.CodeResult==200)
                {
                    if (ActiveSoftware())
                    {
                        ActivateCodeChecked = true;
                        Close();
                    }
                }
                else
                {
                    PersianMessageBox Msgbox = new PersianMessageBox();
                    Msgbox.Show(RR.MessageResult, "خطا", PMBButtons.OK, PMBIcons.Error);
                }
                
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorHandleCustomMessage(ex, "خطا در ارتباط با سرور\nلطفا اتصال به اینترنت خود را بررسی و از خاموش بودن فایروال مطمئن شوید.");
            }
            // Reached on every path, including after Close on success, so a failed attempt leaves
            // the user free to retry or go back.
            btnNextStep.IsEnabled = true;
            btnPrevStep.IsEnabled = true;
        }
        /// <summary>
        /// With the only call above, CodeResult is always 200 here, so the hardware check always
        /// runs. PhysicalCode is encrypted with CryptorEngine and must equal the site serial in the
        /// reply. If it matches, EncryptAndSerialize stores the reply, and failing to store it
        /// gives a folder-permission message. If it does not match, the server's message is shown,
        /// or a generic one when that message is empty. Returns true only after storing the reply
        /// and setting App.ActiveResult. An exception is reported and false is returned.
        /// </summary>
        private bool ActiveSoftware()
        {
            try
            {
                if (RR.CodeResult != 100)
                {
                    if (MehrPublic.CryptorEngine.Encrypt(PhysicalCode, true) == RR.bodySerialResult.SiteSerial)
                    {
                        if (!ActiveSerial.EncryptAndSerialize(RR))
                        {
                            PersianMessageBox Msgbox = new PersianMessageBox();
                            Msgbox.Show("در هنگام ثبت نرم افزار خطا رخ داده است.\nلطفا پوشه نرم افزار را بررسی نمایید تا کاربر جاری ویندوز تمام دسترسی های لازم را برای تغییر پوشه داشته باشد.", "خطا", PMBButtons.OK, PMBIcons.Error);
                            return false;
                        }
                    }
                    else
                    {
                        if (RR.MessageResult != "")
                        {
                            PersianMessageBox Msgbox = new PersianMessageBox();
                            Msgbox.Show(RR.MessageResult, "اخطار", PMBButtons.OK, PMBIcons.Error);
                        }
                        else
                        {
                            PersianMessageBox Msgbox = new PersianMessageBox();
                            Msgbox.Show("کد فعال سازی نامعتبر می باشد", "اخطار", PMBButtons.OK, PMBIcons.Error);
                        }
                        return false;
                    }
                }
                // Under the call in GetActiveCode this is 200, so the success branch sets
                // App.ActiveResult and returns true.
                if (RR.CodeResult != 200)
                {
                    PersianMessageBox Msgbox = new PersianMessageBox();
                    Msgbox.Show(RR.MessageResult, "اخطار", PMBButtons.OK, PMBIcons.Error);
                }
                else
                {
                    PersianMessageBox Msgbox = new PersianMessageBox();
                    Msgbox.Show("برنامه با موفقیت فعال شد" + Environment.NewLine + RR.MessageResult, "فعال سازی", PMBButtons.OK, PMBIcons.Notification);
                    App.ActiveResult = RR;
                    return true;
                }

            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorHandleCustomMessage(ex, "خطا در عملیات");
            }
            return false;
        }

        /// <summary>
        /// Opens the vendor website through the shell. Any failure to start it is ignored.
        /// </summary>
        private void BtnWebsite_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Process.Start(new ProcessStartInfo("http://www.softvendor.example") { UseShellExecute = true });
            }
            catch
            { }
        }

        /// <summary>
        /// Moves focus on when the area code reaches its MaxLength of 3. Together with the two
        /// handlers below, typing flows from area code to phone to mobile.
        /// </summary>
        private void NtxPhoneCode_NumberChanged(object sender, TextChangedEventArgs e)
        {
            if (ntxPhoneCode != null)
                if (ntxPhoneCode.Text.Length == 3)
                    MeltaTor.Utils.GoToNextControl();
        }

        private void NtxPhone_NumberChanged(object sender, TextChangedEventArgs e)
        {
            if (ntxPhone != null)
                if (ntxPhone.Text.Length == 8)
                    MeltaTor.Utils.GoToNextControl();
        }

        private void NtxMobile_NumberChanged(object sender, TextChangedEventArgs e)
        {
            if (ntxMobile != null)
                if (ntxMobile.Text.Length == 11)
                    MeltaTor.Utils.GoToNextControl();
        }

        /// <summary>
        /// Copies the output of setSerials for the entered serial to the clipboard; that is the
        /// same value GetActiveCode sends for activation. An empty serial does nothing, and errors
        /// from setSerials or the clipboard are reported.
        /// </summary>
        private void BtnCopyCode_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (!string.IsNullOrEmpty(tbxSerial.Text))
                {
                    System.Windows.Clipboard.SetText(ActiveSerial.setSerials(tbxSerial.Text));
                    PersianMessageBox Msgbox = new PersianMessageBox();
                    Msgbox.Show("اطلاعات با موفقیت کپی شد!", "پیام", PMBButtons.OK, PMBIcons.Notification);
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorHandleCustomMessage(ex, "در زمان کپی اطلاعات خطا رخ داده است.\nلطفا سریال وارد شده را بررسی نمایید.");
            }
        }
    }
}
