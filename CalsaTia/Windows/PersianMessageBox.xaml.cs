/*
 * Shows a modal message with a title, icon and button set chosen by the caller, and returns which
 * button closed it. Show fills the window and makes the requested buttons visible, since all of
 * them start collapsed. It then blocks in ShowDialog and returns the Result that a button handler
 * set. A closed WPF window cannot be shown again, so every message needs a new instance, as each
 * caller here creates.
 */
using System;
using System.Windows;

namespace CalsaTia.Windows
{
    /// <summary>
    /// Interaction logic for PersianMessageBox.xaml
    /// </summary>
    public partial class PersianMessageBox : CalsaTia.Sources.MehrWindow
    {
        #region properties
        /// <summary>
        /// Starts as Cancel, so closing with Escape or the title bar's close button returns Cancel.
        /// A Yes/No box closed that way answers neither Yes nor No.
        /// </summary>
        PMBResult Result = PMBResult.Cancel;
        #endregion
        #region ctor
        public PersianMessageBox()
        {
            InitializeComponent();
        }
        #endregion
        #region events
        private void Window_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Escape)
                this.Close();
        }
        #endregion
        #region methods
        public PMBResult Show(string text, string title = "پیام", PMBButtons btn = PMBButtons.OK, PMBIcons icon = PMBIcons.None)
        {
            ///Set Window Title
            this.Title = title;

            ///Set Window Message
            this.tbkDesc.Text = text;

            // Only the listed buttons are shown. The one marked IsDefault answers Enter: OK for OK
            // and OKCancel, Yes for YesNo and YesNoCancel, and Cancel when it stands alone.
            switch (btn)
            {
                case PMBButtons.OK:
                    this.btnOK.Visibility = Visibility.Visible;
                    this.btnOK.IsDefault = true;
                    break;
                case PMBButtons.YesNo:
                    this.btnYes.Visibility = Visibility.Visible;
                    this.btnNo.Visibility = Visibility.Visible;
                    this.btnYes.IsDefault = true;
                    break;
                case PMBButtons.Cancel:
                    this.btnCancel.Visibility = Visibility.Visible;
                    this.btnCancel.IsDefault = true;
                    break;
                case PMBButtons.OKCancel:
                    this.btnOK.Visibility = Visibility.Visible;
                    this.btnCancel.Visibility = Visibility.Visible;
                    this.btnOK.IsDefault = true;
                    break;
                case PMBButtons.YesNoCancel:
                    this.btnNo.Visibility = Visibility.Visible;
                    this.btnYes.Visibility = Visibility.Visible;
                    this.btnCancel.Visibility = Visibility.Visible;
                    this.btnYes.IsDefault = true;
                    break;
            }

            // Icons load from relative URIs under Images. None leaves the image empty.
            switch (icon)
            {
                case PMBIcons.Error:
                    this.imgIcon.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"..\Images\Error.png", UriKind.Relative));
                    break;
                case PMBIcons.Warning:
                    this.imgIcon.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"..\Images\Warning.png", UriKind.Relative));
                    break;
                case PMBIcons.Notification:
                    this.imgIcon.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"..\Images\Notification.png", UriKind.Relative));
                    break;
                case PMBIcons.Information:
                    this.imgIcon.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"..\Images\Information.png", UriKind.Relative));
                    break;
                case PMBIcons.Question:
                    this.imgIcon.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"..\Images\QuestionM.png", UriKind.Relative));
                    break;
                case PMBIcons.None:
                    break;
            }

            // ShowDialog blocks until a button handler or Escape closes the window, so Result is
            // final when it is read.
            this.ShowDialog();

            return this.Result;
        }
        #endregion
        #region buttons events
        /// <summary>
        /// Each button handler records its result before closing so that Show can return it.
        /// </summary>
        private void BtnYes_Click(object sender, RoutedEventArgs e)
        {
            this.Result = PMBResult.Yes;
            this.Close();
        }

        private void BtnNo_Click(object sender, RoutedEventArgs e)
        {
            this.Result = PMBResult.No;
            this.Close();
        }

        private void BtnOK_Click(object sender, RoutedEventArgs e)
        {
            this.Result = PMBResult.OK;
            this.Close();
        }

        private void BtnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Result = PMBResult.Cancel;
            this.Close();
        }
        #endregion

    }
}
