/*
 * Fills a details window with the active customer and serial data held in App.ActiveResult, and
 * closes the window on Escape. The constructor builds the controls, then queues the filling on the
 * dispatcher at background priority, so it runs after construction has finished rather than inside
 * the constructor. The expiry date is parsed in a fixed culture and shown as a Shamsi date only
 * while it has not passed. When ActiveResult is null, every box stays empty.
 */
using MehrControls;
using MeltaTor;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using CalsaTia.Sources;

namespace CalsaTia.Windows
{
    /// <summary>
    /// Interaction logic for SpecificationsFrm.xaml
    /// </summary>
    public partial class SpecificationsFrm : CalsaTia.Sources.MehrWindow
    {
        public SpecificationsFrm()
        {
            InitializeComponent();

            // Background priority makes this run after pending higher-priority dispatcher work
            // such as layout, so the window can appear before its text is set.
            Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new Action(delegate
            {
                if (App.ActiveResult != null)
                {
                    tbxComName.Text = App.ActiveResult.customerResult.CustomerName;
                    tbxComMobi.Text = App.ActiveResult.customerResult.Mobile;
                    tbxComPhon.Text = App.ActiveResult.customerResult.Tell;
                    tbxComCode.Text = App.ActiveResult.customerResult.CustomerID.ToString();
                    tbxComAddr.Text = App.ActiveResult.customerResult.Address;
                    // The en-US format fixes the order of month and day in ExpireDate, so the same
                    // string gives the same date whatever the machine's culture is.
                    DateTime dt = DateTime.Parse(App.ActiveResult.headerSerialResult.ExpireDate, new CultureInfo("en-US", false).DateTimeFormat);
                    // An expiry equal to or later than the current local time counts as still
                    // supported and is converted to Shamsi; an earlier one shows a fixed text
                    // instead.
                    if (dt >= DateTime.Now)
                    {
                        tbxAppExpa.Text = PersianDate.MiladyToShamsi(dt);                        
                    }
                    else
                    {
                        tbxAppExpa.Text = "پشتیبانی ندارد";
                    }
                    // The serial is split on hyphens; the first segment is shown as the start and
                    // the fifth as the end, e.g. "A-B-C-D-E" shows A and E. Reading index 4 relies
                    // on at least five segments.
                    string[] s = App.ActiveResult.headerSerialResult.Serial.Split('-');
                    tbxAppSeSt.Text = s[0];
                    tbxAppSeEn.Text = s[4];
                    tbxAppSeTy.Text = App.ActiveResult.headerSerialResult.VersionName;
                    tbxPerCoun.Text = App.ActiveResult.headerSerialResult.PersonalCount.ToString();
                    tbxPerUsCo.Text = App.ActiveResult.headerSerialResult.UserCount.ToString();
                    tbxPerGrCo.Text = App.ActiveResult.headerSerialResult.WorkingGroupCount.ToString();
                    tbxDevAnCo.Text = App.ActiveResult.headerSerialResult.AndroidCount.ToString();
                    tbxDevARCo.Text = App.ActiveResult.headerSerialResult.AndroidCountRegister.ToString();
                    tbxDevCoCo.Text = App.ActiveResult.headerSerialResult.ClientCount.ToString();
                    tbxDevCRCo.Text = App.ActiveResult.headerSerialResult.ClientCountRegister.ToString();
                    tbxDesc.Text = App.ActiveResult.headerSerialResult.description;
                }
            }));

        }

        /// <summary>
        /// Only Escape is acted on; every other key is left to the window's normal handling.
        /// </summary>
        private void Window_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
                this.Close();
        }

    }
}
