/*
 * Runs the main window: a custom title bar with dragging, double-click maximize and window
 * buttons, a slide-in side panel that opens data forms as modal dialogs, a settings area for
 * changing the stored login and accent color, and an update flow. On load, InformationCheck runs
 * on its own thread to fetch a server message and refresh the activation record, and any UI
 * changes from that work go back through the dispatcher. The fields lbdown, movelock, hitTest and
 * panelLock are flags shared between mouse handlers to coordinate dragging and hiding the panel.
 * StartUpdate calls CheckForUpdate and then reads the newversion field that the call sets.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using ActiveSerial;
using MehrPublic;
using MeltaTor;
using CalsaTia.Model;
using CalsaTia.Windows;

namespace CalsaTia
{
	public partial class MainWindow : Window
	{
		/// <summary>
		/// Set when the left button goes down on the title border without a double-click.
		/// Border_MouseMove only drags while it is set, and it is cleared on button up and when the
		/// window becomes maximized.
		/// </summary>
		private bool lbdown;

		/// <summary>
		/// Marks that the current click started on the side panel, which handles it before the
		/// window does as the event bubbles, so Window_MouseDown leaves the panel open. It is reset
		/// after every window mouse-down.
		/// </summary>
		private bool hitTest;

		/// <summary>
		/// Lets DragMove start only once per press; cleared in Window_MouseLeftButtonUp.
		/// </summary>
		private bool movelock;

		/// <summary>
		/// True from the start of the slide-in animation until AnimateCompleted. It blocks a second
		/// open and stops Window_MouseDown from hiding the panel mid-slide.
		/// </summary>
		private bool panelLock;

		/// <summary>
		/// Remembers the support state already applied to the UI, so ActiveSerialUpdate changes the
		/// button and text only when that state flips.
		/// </summary>
		private bool NoSupport;

		/// <summary>
		/// Result of the last version comparison in CheckForUpdate, read by StartUpdate right after
		/// that call.
		/// </summary>
		private bool newversion;

		private Thread SerialThread;

		public MainWindow()
		{
			InitializeComponent();
		}

		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
			// HH is the 24-hour clock while tt adds the AM/PM mark, so 2:05 in the afternoon shows
			// as 14:05 PM.
			string sTime = string.Format("{0:HH:mm tt}", DateTime.Now);
			notMessages.DisplayNotification(0, 1, "ساعت ورود : " + sTime, 7000, false, false);
			if (!App.ActiveResult.headerSerialResult.IsSupport)
			{
				NoSupport = true;
				btnWhatsApp.IsEnabled = false;
				tbkDesc.Text = "نرم افزار بدون پشتیبانی می باشد";
			}
			// Server calls run off the UI thread so loading is not held up.
			SerialThread = new Thread(InformationCheck);
			SerialThread.Start();
		}

		private void BtnExit_Click(object sender, RoutedEventArgs e)
		{
			Close();
		}

		private void BtnMinimize_Click(object sender, RoutedEventArgs e)
		{
			WindowState = WindowState.Minimized;
		}

		private void BtnMaximize_Click(object sender, RoutedEventArgs e)
		{
			if (WindowState == WindowState.Normal)
			{
				WindowState = WindowState.Maximized;
			}
			else if (WindowState == WindowState.Maximized)
			{
				WindowState = WindowState.Normal;
			}
		}

		private void Window_StateChanged(object sender, EventArgs e)
		{
			if (WindowState == WindowState.Maximized)
			{
				// Clears the drag flag so that a mouse move after maximizing does not restore the
				// window.
				lbdown = false;
				imgRestore.Source = new BitmapImage(new Uri("..\\Images\\RestoreBtn.png", UriKind.Relative));
			}
			else if (WindowState == WindowState.Normal)
			{
				imgRestore.Source = new BitmapImage(new Uri("..\\Images\\Maximize.png", UriKind.Relative));
			}
		}

		private void BtnMenu_Click(object sender, RoutedEventArgs e)
		{
			if (!panelLock)
			{
				borPanel.Visibility = Visibility.Visible;
				// The slide starts at the panel's left border thickness and ends at its full
				// width, so a panel 250 wide with no border moves from 0 to 250 over 300 ms.
				double posX = borPanel.BorderThickness.Left;
				TranslateTransform moveTrans = new TranslateTransform();
				borPanel.RenderTransform = moveTrans;
				DoubleAnimation animation = new DoubleAnimation(posX, borPanel.Width, TimeSpan.FromMilliseconds(300.0));
				animation.Completed += AnimateCompleted;
				moveTrans.BeginAnimation(TranslateTransform.XProperty, animation);
				panelLock = true;
			}
		}

		/// <summary>
		/// Checks run in order: both current fields filled, current pair matching the stored
		/// Settings row, new password and new username present, then the character check.
		/// App.Settings is replaced and the fields are cleared only if the database update returns
		/// true.
		/// </summary>
		private void BtnRegUserPass_Click(object sender, RoutedEventArgs e)
		{
			Settings_Tbl Settings = Settings_Tbl.Select();
			if (string.IsNullOrEmpty(tbxUsername.Text) || string.IsNullOrEmpty(pasCur.Password))
			{
				new PersianMessageBox().Show("لطفا نام کاربری و کلمه عبور را وارد نمایید.", "پیام", PMBButtons.OK, PMBIcons.Information);
			}
			else if (Settings.AppUsername == tbxUsername.Text && Settings.AppPassword == pasCur.Password)
			{
				if (string.IsNullOrEmpty(pasNew.Password))
				{
					new PersianMessageBox().Show("لطفا رمز عبور جدید خود را وارد کنید.", "یادآوری", PMBButtons.OK, PMBIcons.Notification);
					return;
				}
				if (string.IsNullOrEmpty(tbxNewUser.Text))
				{
					new PersianMessageBox().Show("لطفا نام کاربری جدید خود را وارد کنید.", "یادآوری", PMBButtons.OK, PMBIcons.Notification);
					return;
				}
				// Both values must match the anchored pattern as a whole. The pattern also accepts
				// an empty string, but empty values were already rejected above.
				if (!Regex.IsMatch(pasNew.Password, "^[a-zA-Z0-9. -_?]*$") || !Regex.IsMatch(tbxNewUser.Text, "^[a-zA-Z0-9. -_?]*$"))
				{
					new PersianMessageBox().Show("نام کاربری یا رمز عبور نباید حاوی حروفی غیر از حروف زبان انگلیسی باشد\nلطفا زبان ویندوز خود را برروی انگلیسی قرار دهید.", "اخطار", PMBButtons.OK, PMBIcons.Warning);
				}
				else
				{
					Settings.AppUsername = tbxNewUser.Text;
					Settings.AppPassword = pasNew.Password;
					if (Settings_Tbl.Update(Settings))
					{
						App.Settings = Settings;
						tbxNewUser.Text = "";
						pasCur.Password = "";
						pasNew.Password = "";
						tbxUsername.Text = "";
						new PersianMessageBox().Show("رمز عبور و نام کاربری با موفقیت تغییر کرد.", "پیام", PMBButtons.OK, PMBIcons.Notification);
					}
				}
			}
			else
			{
				new PersianMessageBox().Show("رمز عبور یا نام کاربری وارد شده نادرست است.", "خطا", PMBButtons.OK, PMBIcons.Error);
			}
		}

		private void AnimateCompleted(object sender, EventArgs e)
		{
			panelLock = false;
		}

		private void BorPanel_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			hitTest = true;
		}

		private void Window_MouseDown(object sender, MouseButtonEventArgs e)
		{
			// A click outside the panel hides it, unless the panel is still animating in.
			if (!hitTest && !panelLock)
			{
				borPanel.Visibility = Visibility.Collapsed;
			}
			hitTest = false;
		}

		private void BtnBack_Click(object sender, RoutedEventArgs e)
		{
			borPanel.Visibility = Visibility.Collapsed;
		}

		private void Border_MouseDown(object sender, MouseButtonEventArgs e)
		{
			if (e.ChangedButton == MouseButton.Left)
			{
				// A double-click maximizes; a single press arms dragging for Border_MouseMove.
				if (e.ClickCount == 2)
				{
					WindowState = WindowState.Maximized;
				}
				else
				{
					lbdown = true;
				}
			}
		}

		private void Border_MouseMove(object sender, MouseEventArgs e)
		{
			if (!lbdown)
			{
				return;
			}
			// Dragging a maximized window first restores it and moves it to the top of the screen.
			if (WindowState == WindowState.Maximized)
			{
				WindowState = WindowState.Normal;
				Top = 0.0;
			}
			if (!movelock)
			{
				movelock = true;
				try
				{
					// DragMove throws when the left button is no longer pressed; the exception is
					// ignored here.
					DragMove();
				}
				catch
				{
				}
			}
		}

		private void Window_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			lbdown = false;
			movelock = false;
		}

		private void BtnInsta_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				Process.Start(new ProcessStartInfo("http://www.instagram.com/examplevendor") { UseShellExecute = true });
			}
			catch
			{
			}
		}

		private void BtnTelegram_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				Process.Start(new ProcessStartInfo("http://www.telegram.com/exampledeveloper") { UseShellExecute = true });
			}
			catch
			{
			}
		}

		private void BtnSettings_Click(object sender, RoutedEventArgs e)
		{
			griAbout.Visibility = Visibility.Collapsed;
			griSettings.Visibility = Visibility.Visible;
		}

		private void BtnWeb_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				Process.Start(new ProcessStartInfo("http://www.vendor.example") { UseShellExecute = true });
			}
			catch
			{
			}
		}

		private void BtnColor_Click(object sender, RoutedEventArgs e)
		{
			// Takes the clicked swatch button's background color and rebuilds it with alpha 255,
			// so a half-transparent swatch becomes a solid accent. The color is applied to the
			// window resource, the app settings and the shared control brush, then saved.
			SolidColorBrush clse = (sender as Button).Background as SolidColorBrush;
			SolidColorBrush pb = new SolidColorBrush(Color.FromArgb(byte.MaxValue, clse.Color.R, clse.Color.G, clse.Color.B));
			Resources["DASCB08"] = pb;
			App.Settings.AppColorBrush = pb;
			MehrControls.Source.ControlBrush.SetBrush(pb);
			Settings_Tbl.Update(App.Settings);
		}

		private void BorPanel_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			// Each time the panel collapses, it is reset to the About view so the next opening
			// starts there.
			if (borPanel.Visibility == Visibility.Collapsed)
			{
				griAbout.Visibility = Visibility.Visible;
				griSettings.Visibility = Visibility.Collapsed;
			}
		}

		private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// No backup is made on close while a debugger is attached.
			if (!Debugger.IsAttached)
			{
				App.Backup();
			}
		}

		private void Image_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			try
			{
				Process.Start(new ProcessStartInfo("http://www.developer.example/") { UseShellExecute = true });
			}
			catch
			{
			}
		}

		private void TbxUsername_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
		{
			// Fills the new-username box with the typed current username as a default.
			tbxNewUser.Text = tbxUsername.Text;
		}

		private void InformationCheck()
		{
			try
			{
				// Both calls are async void, so this catch sees only exceptions thrown before each
				// call's first await.
				CheckForServerMessage();
				ActiveSerialUpdate();
			}
			catch (Exception exception)
			{
				ErrorHandler.ErrorHandle(exception, false);
			}
		}

		/// <summary>
		/// NewVersionDesc is split on '~', and the text is shown only when there are exactly two
		/// parts. The second part, with leading newlines removed, becomes the message:
		/// "fixes~\nhello" shows "hello".
		/// </summary>
		private async void CheckForServerMessage()
		{
			await PublicPublic.GetNewVersionAsync(App.SoftwareName);
			string msg = "";
			try
			{
				if (!string.IsNullOrEmpty(PublicPublic.NewVersionDesc))
				{
					string[] array = PublicPublic.NewVersionDesc.Split('~');
					if (array.Length == 2)
					{
						msg = array[1].TrimStart('\n');
					}
				}
			}
			catch
			{
			}
			if (string.IsNullOrEmpty(msg))
			{
				return;
			}
			await Application.Current.Dispatcher.InvokeAsync(delegate
			{
				notMessages.DisplayNotification(0, 2, msg, 7000, false, false);
			}, DispatcherPriority.Background);
		}

		/// <summary>
		/// Returns the change notes (the first '~' part, or "" if there are none), or null after a
		/// failure that was already reported. It also sets newversion. The current version comes
		/// from the local updater data when it is present, otherwise from App.Version.
		/// </summary>
		private string CheckForUpdate()
		{
			string results = "";
			Cursor = Cursors.Wait;
			try
			{
				string currentversion = App.Version;
				PublicPublic.GetLocalVersion();
				if (!string.IsNullOrEmpty(PublicPublic.CurrentVersion))
				{
					currentversion = PublicPublic.CurrentVersion;
				}
				PublicPublic.SoftwareName = App.SoftwareName;
				// The server path is the software name up to its last dot plus "/", so "Calsa.exe"
				// gives "Calsa/". A name without a dot makes Substring throw, which the outer
				// catch turns into null.
				PublicPublic.USA = PublicPublic.UpdatorServerAddress + PublicPublic.SoftwareName.Substring(0, PublicPublic.SoftwareName.LastIndexOf('.')) + "/";
				PublicPublic.GetNewVersion();
				Version cv = new Version(currentversion);
				Version nv = cv;
				if (!string.IsNullOrEmpty(PublicPublic.NewVersion))
				{
					nv = new Version(PublicPublic.NewVersion);
				}
				else
				{
					// With no version returned, Result 1 and -1 choose the connection and server
					// messages, and any other value means no version was found. The cursor is
					// reset before the early return.
					if (PublicPublic.Result == 1)
					{
						new PersianMessageBox().Show("لطفا اتصال به اینترنت را بررسی نمایید.", "خطا", PMBButtons.OK, PMBIcons.Error);
					}
					else if (PublicPublic.Result == -1)
					{
						new PersianMessageBox().Show("خطا در ارتباط با سرور برای دریافت آخرین نسخه نرم افزار.", "خطا", PMBButtons.OK, PMBIcons.Error);
					}
					else
					{
						new PersianMessageBox().Show("متاسفانه نسخه ای برای نرم افزار یافت نشد.", "خطا", PMBButtons.OK, PMBIcons.Error);
					}
					Cursor = null;
					return null;
				}
				try
				{
					if (!string.IsNullOrEmpty(PublicPublic.NewVersionDesc))
					{
						string[] desc = PublicPublic.NewVersionDesc.Split('~');
						if (desc.Length == 2)
						{
							results = desc[0];
						}
						else if (desc.Length == 1)
						{
							results = desc[0];
						}
					}
				}
				catch
				{
				}
				// Version compares each component as a number, so 1.10 counts as newer than 1.9.
				newversion = cv < nv;
			}
			catch (Exception ex)
			{
				ErrorHandler.ErrorHandle(ex, true);
				results = null;
			}
			Cursor = null;
			return results;
		}

		private async void ActiveSerialUpdate()
		{
			try
			{
				// A CodeResult of 100 keeps the cached activation record; any other result
				// replaces it.
				ReturnTheResult result = await new ActiveSerial.Active().ActiveSerialUpdateAsync(App.ActiveResult.headerSerialResult.Serial, App.ActiveResult.bodySerialResult.SiteSerial, true, App.SoftCode);
				if (result.CodeResult != 100)
				{
					App.ActiveResult = result;
				}

				await Application.Current.Dispatcher.InvokeAsync(delegate
				{
					// Switches the support UI in either direction, but only when the refreshed
					// record differs from NoSupport.
					if (!NoSupport)
					{
						if (!App.ActiveResult.headerSerialResult.IsSupport)
						{
							NoSupport = true;
							btnWhatsApp.IsEnabled = false;
							tbkDesc.Text = "نرم افزار بدون پشتیبانی می باشد";
						}
					}
					else if (App.ActiveResult.headerSerialResult.IsSupport)
					{
						NoSupport = false;
						tbkDesc.Text = "";
						btnWhatsApp.IsEnabled = true;
					}
				}, DispatcherPriority.Background);
			}
			catch
			{
			}
		}

		private void StartUpdate()
		{
			// Updating is refused unless the activation record allows it. A null from
			// CheckForUpdate means its error was already shown.
			if (!App.ActiveResult.headerSerialResult.IsUpdate)
			{
				new PersianMessageBox().Show("نسخه نرم افزار شما قابلیت بروزرسانی ندارد", "پیام", PMBButtons.OK, PMBIcons.Warning);
				return;
			}
			string desc = CheckForUpdate();
			if (desc == null)
			{
				return;
			}
			if (newversion)
			{
				borPanel.Visibility = Visibility.Collapsed;
				string msgDesc = $"نسخه بروزرسانی نرم افزار {PublicPublic.NewVersion} می باشد.\n\n- قابلیت ها و تغییرات جدید : \n{desc}\n\nلطفا قبل از بروزرسانی نرم افزار فایل پشتیبان تهیه کنید.\nآیا مایل به ایجاد فایل پشتیبان هستید؟\n";
				PersianMessageBox mb = new PersianMessageBox();
				PMBResult result = mb.Show(msgDesc, "بروزرسانی نرم افزار", PMBButtons.YesNoCancel, PMBIcons.Information);
				// Yes makes a backup and then continues, No continues without one, and Cancel
				// stops.
				switch (result)
				{
				case PMBResult.Yes:
					App.CreateAutoBackup();
					App.Backup();
					break;
				case PMBResult.Cancel:
					return;
				}
				try
				{
					string[] files = Directory.GetFiles(App.CurPath);
					foreach (string file in files)
					{
						string file_name = Path.GetFileName(file);
						// Deletes every other Updater_V file in the app folder and keeps the one
						// named by App.UpdaterVersion. It then starts that updater and shuts the
						// app down.
						if (!string.IsNullOrEmpty(file_name) && file_name.StartsWith("Updater_V") && file_name != App.UpdaterVersion)
						{
							File.Delete(file);
						}
					}
					Process.Start(App.CurPath + App.UpdaterVersion);
					Application.Current.Shutdown();
				}
				catch (Exception ex)
				{
					ErrorHandler.ErrorHandle(ex, false);
				}
			}
			else
			{
				new PersianMessageBox().Show("شما هم اکنون از آخرین نسخه نرم افزار بهرمند هستید.", "پیام", PMBButtons.OK, PMBIcons.Notification);
			}
		}

		private void btnAddFactor_Click(object sender, RoutedEventArgs e)
		{
			// Like the other form buttons, this hides the panel first and then opens the form as a
			// modal dialog owned by this window.
			borPanel.Visibility = Visibility.Collapsed;
			new FactorFrm
			{
				Owner = this
			}.ShowDialog();
		}

		private void btnAddGoods_Click(object sender, RoutedEventArgs e)
		{
			borPanel.Visibility = Visibility.Collapsed;
			new GoodsFrm
			{
				Owner = this
			}.ShowDialog();
		}

		private void btnAddCustomer_Click(object sender, RoutedEventArgs e)
		{
			borPanel.Visibility = Visibility.Collapsed;
			new CustomerFrm
			{
				Owner = this
			}.ShowDialog();
		}

		private void btnAddSeller_Click(object sender, RoutedEventArgs e)
		{
			borPanel.Visibility = Visibility.Collapsed;
			new SellerFrm
			{
				Owner = this
			}.ShowDialog();
		}

		private void BtnUpdate_Click(object sender, RoutedEventArgs e)
		{
			StartUpdate();
		}

		private void BtnBackup_Click(object sender, RoutedEventArgs e)
		{
			borPanel.Visibility = Visibility.Collapsed;
			new BackupFrm
			{
				Owner = this
			}.ShowDialog();
		}

		private void BtnRestore_Click(object sender, RoutedEventArgs e)
		{
			borPanel.Visibility = Visibility.Collapsed;
			new RestoreFrm
			{
				Owner = this
			}.ShowDialog();
		}

		private void BtnInfo_Click(object sender, RoutedEventArgs e)
		{
			borPanel.Visibility = Visibility.Collapsed;
			new SpecificationsFrm
			{
				Owner = this
			}.ShowDialog();
		}

		private void btnFactors_Click(object sender, RoutedEventArgs e)
		{
			borPanel.Visibility = Visibility.Collapsed;
			new FactorViewerFrm
			{
				Owner = this
			}.ShowDialog();
		}
	}
}
