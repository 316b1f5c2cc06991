/*
 * Maintains the seller records shown in a grid. It loads them through Seller_Tbl, fills the text
 * boxes when a row is selected, and writes the boxes back on add or edit once CheckData accepts
 * them. The Sellers field holds the last loaded list and is shared by the grid, the combo box and
 * the duplicate checks. For that reason every successful insert, update or delete calls
 * RefreshData before clearing the boxes. Adding is refused while any seller is loaded, and
 * deleting is refused while Factor_Tbl still returns records for that seller.
 */
using MeltaTor;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using CalsaTia.Model;
using CalsaTia.Sources;
using Action = System.Action;

namespace CalsaTia.Windows
{
    public partial class SellerFrm : MehrWindow
    {
        /// <summary>
        /// Last list read by RefreshData; it is null until the queued load in the constructor has
        /// run, and CheckData compares against it rather than querying again, so it must be
        /// reloaded after every change.
        /// </summary>
        List<Seller_Tbl> Sellers;

        public SellerFrm()
        {
            InitializeComponent();
            // The load is queued at Background priority, so it runs after construction has
            // returned and the window has been laid out; an exception there is outside the
            // constructor's call stack, hence its own try/catch.
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
            {
                try
                {
                    RefreshData();
                }
                catch (Exception e)
                {
                    ErrorHandler.ErrorHandle(e, true);
                }
            }));
        }

        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
                Close();
        }

        /// <summary>
        /// Both the grid and the combo box are bound to the same list instance, so one reload
        /// updates both views and the duplicate checks together.
        /// </summary>
        private void RefreshData()
        {
            // Clearing ItemsSource first makes the grid drop its current rows and rebuild them,
            // even when the assigned list is the same reference; it also clears the grid
            // selection.
            dgrSeller.ItemsSource = null;
            Sellers = Seller_Tbl.SelectAll();
            dgrSeller.ItemsSource = Sellers;

            cbxSeller.ItemsSource = Sellers;
        }
        /// <summary>
        /// Clears all fifteen boxes but leaves the grid selection as it is, so Edit after New still
        /// targets the previously selected seller.
        /// </summary>
        private void EmptyFields()
        {
            tbxAddress.Text = null;
            tbxName.Text = null;
            tbxNationalID.Text = null;
            tbxRegistrationNo.Text = null;
            tbxCity.Text = null;
            tbxCSR.Text = null;
            tbxDescription.Text = null;
            tbxEconomicalNo.Text = null;
            tbxFaxNo.Text = null;
            tbxPhoneNo.Text = null;
            tbxPostalCode.Text = null;
            tbxPrivateKey.Text = null;
            tbxProvince.Text = null;
            tbxPublicKey.Text = null;
            tbxUniqueID.Text = null;
        }

        private void btnNew_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                EmptyFields();
            }
            catch (Exception ex)
            {
                MehrErrorHandler.MehrHandle(ex, true);
            }
        }
        private void btnCan_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Close();
            }
            catch (Exception ex)
            {
                MehrErrorHandler.MehrHandle(ex, true);
            }
        }
        /// <summary>
        /// Returns true when the input is rejected, after showing a message, and false when it may
        /// be saved; callers therefore return on true. The id argument excludes one record from the
        /// duplicate checks.
        /// </summary>
        bool CheckData(int id = -1)
        {
            // Only name, national ID, postal code and unique ID are required; the other fields may
            // be empty and are still compared for duplicates below.
            if (string.IsNullOrEmpty(tbxName.Text) || string.IsNullOrEmpty(tbxNationalID.Text) || string.IsNullOrEmpty(tbxPostalCode.Text) || string.IsNullOrEmpty(tbxUniqueID.Text))
            {
                new PersianMessageBox().Show("لطفا تمامی موارد ستاره دار را تکمیل نمایید.", "پیام", PMBButtons.OK, PMBIcons.Information);
                return true;
            }
            // Add calls with the default -1, so every loaded record is compared. Edit passes the
            // selected seller's ID, so that record's own values are skipped. For example, when
            // editing seller 3 and keeping its name, the row with ID 3 is ignored and only the
            // other rows can clash.
            if (Sellers.Where(p => p.ID != id && p.Name == tbxName.Text).Any())
            {
                new PersianMessageBox().Show("نام تکراری می باشد.", "پیام", PMBButtons.OK, PMBIcons.Information);
                return true;
            }
            if (Sellers.Where(p => p.ID != id && p.NationalID == tbxNationalID.Text).Any())
            {
                new PersianMessageBox().Show("شناسه ملی تکراری می باشد.", "پیام", PMBButtons.OK, PMBIcons.Information);
                return true;
            }
            if (Sellers.Where(p => p.ID != id && p.EconomicalNo == tbxEconomicalNo.Text).Any())
            {
                new PersianMessageBox().Show("شماره اقتصادی تکراری می باشد.", "پیام", PMBButtons.OK, PMBIcons.Information);
                return true;
            }
            if (Sellers.Where(p => p.ID != id && p.RegistrationNo == tbxRegistrationNo.Text).Any())
            {
                new PersianMessageBox().Show("شماره ثبت تکراری می باشد.", "پیام", PMBButtons.OK, PMBIcons.Information);
                return true;
            }
            if (Sellers.Where(p => p.ID != id && p.CSR == tbxCSR.Text).Any())
            {
                new PersianMessageBox().Show("CSR تکراری می باشد.", "پیام", PMBButtons.OK, PMBIcons.Information);
                return true;
            }
            if (Sellers.Where(p => p.ID != id && p.PrivateKey == tbxPrivateKey.Text).Any())
            {
                new PersianMessageBox().Show("PrivateKey تکراری می باشد.", "پیام", PMBButtons.OK, PMBIcons.Information);
                return true;
            }
            if (Sellers.Where(p => p.ID != id && p.PublicKey == tbxPublicKey.Text).Any())
            {
                new PersianMessageBox().Show("PublicKey تکراری می باشد.", "پیام", PMBButtons.OK, PMBIcons.Information);
                return true;
            }
            if (Sellers.Where(p => p.ID != id && p.UniqueID == tbxUniqueID.Text).Any())
            {
                new PersianMessageBox().Show("شناسه یکتا تکراری می باشد.", "پیام", PMBButtons.OK, PMBIcons.Information);
                return true;
            }
            if (Sellers.Where(p => p.ID != id && p.PostalCode == tbxPostalCode.Text).Any())
            {
                new PersianMessageBox().Show("کد پستی تکراری می باشد.", "پیام", PMBButtons.OK, PMBIcons.Information);
                return true;
            }

            // Reaching here means every check passed; checks stop at the first failure, so only
            // one message is shown per attempt.
            return false;
        }
        private void btnAdd_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Any loaded seller blocks a new one, and this check comes before validation, so
                // with one record present the boxes are never checked.
                if (Sellers.Count > 0)
                {
                    new PersianMessageBox().Show("امکان ثبت بیشتر از یک فروشنده وجود ندارد.\nلطفا با پشتیبانی نمونه تماس حاصل فرمایید.", "پیام", PMBButtons.OK, PMBIcons.Information);
                    return;
                }


                if (CheckData())
                    return;

                var seller = new Seller_Tbl
                {
                    Address = tbxAddress.Text,
                    Name = tbxName.Text,
                    NationalID = tbxNationalID.Text,
                    RegistrationNo = tbxRegistrationNo.Text,
                    City = tbxCity.Text,
                    CSR = tbxCSR.Text,
                    Description = tbxDescription.Text,
                    EconomicalNo = tbxEconomicalNo.Text,
                    FaxNo = tbxFaxNo.Text,
                    PhoneNo = tbxPhoneNo.Text,
                    PostalCode = tbxPostalCode.Text,
                    PrivateKey = tbxPrivateKey.Text,
                    Province = tbxProvince.Text,
                    PublicKey = tbxPublicKey.Text,
                    UniqueID = tbxUniqueID.Text
                };

                // The grid is reloaded only on success; on failure the boxes keep their text so
                // the user can correct it and retry.
                if (Seller_Tbl.Insert(seller))
                {
                    RefreshData();
                    EmptyFields();

                    new PersianMessageBox().Show("عملیات با موفقیت انجام شد.", "پیام", PMBButtons.OK, PMBIcons.Information);
                }
                else
                    new PersianMessageBox().Show("عملیات ناموفق بود.", "خطا", PMBButtons.OK, PMBIcons.Error);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorHandleCustomMessage(ex, "عملیات ناموفق بود.");
            }
        }
        private void btnEdi_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The grid is read-only, so editing always works on the selected row, which the
                // boxes were filled from in dgrSeller_SelectionChanged.
                if (dgrSeller.SelectedItem == null)
                {
                    new PersianMessageBox().Show("لطفا آیتم مورد نظر را انتخاب نمایید.", "پیام", PMBButtons.OK, PMBIcons.Information);
                    return;
                }

                var seller = dgrSeller.SelectedItem as Seller_Tbl;
                // Validation runs before any property is assigned, so a rejected edit leaves the
                // selected object unchanged.
                if (CheckData(seller.ID))
                    return;


                // The selected object from the loaded list is modified in place and passed to
                // Update, rather than building a new record.
                seller.Address = tbxAddress.Text;
                seller.Name = tbxName.Text;
                seller.NationalID = tbxNationalID.Text;
                seller.RegistrationNo = tbxRegistrationNo.Text;
                seller.City = tbxCity.Text;
                seller.CSR = tbxCSR.Text;
                seller.Description = tbxDescription.Text;
                seller.EconomicalNo = tbxEconomicalNo.Text;
                seller.FaxNo = tbxFaxNo.Text;
                seller.PhoneNo = tbxPhoneNo.Text;
                seller.PostalCode = tbxPostalCode.Text;
                seller.PrivateKey = tbxPrivateKey.Text;
                seller.Province = tbxProvince.Text;
                seller.PublicKey = tbxPublicKey.Text;
                seller.UniqueID = tbxUniqueID.Text;

                // A failed update reloads the list too, so it holds no unsaved values.
                if (Seller_Tbl.Update(seller))
                {
                    RefreshData();
                    EmptyFields();

                    new PersianMessageBox().Show("عملیات با موفقیت انجام شد.", "پیام", PMBButtons.OK, PMBIcons.Information);
                }
                else
                {
                    RefreshData();
                    new PersianMessageBox().Show("عملیات ناموفق بود.", "خطا", PMBButtons.OK, PMBIcons.Error);
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorHandleCustomMessage(ex, "عملیات ناموفق بود.");
            }
        }
        private void btnDel_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (dgrSeller.SelectedItem == null)
                {
                    new PersianMessageBox().Show("لطفا آیتم مورد نظر را انتخاب نمایید.", "پیام", PMBButtons.OK, PMBIcons.Information);
                    return;
                }

                var seller = dgrSeller.SelectedItem as Seller_Tbl;
                // Invoices are looked up by seller ID; a null result and an empty list both count
                // as no use and allow the delete.
                var factors = Factor_Tbl.SelectBySellerID(seller.ID);
                if (factors != null && factors.Count > 0)
                {
                    new PersianMessageBox().Show("این فروشنده در صورتحساب های قبلی استفاده شده است و قابل حذف نمی باشد.", "پیام", PMBButtons.OK, PMBIcons.Information);
                    return;
                }

                // Confirmation is asked only after the invoice check has passed, so the user is
                // never asked about a delete that would be refused.
                if (new PersianMessageBox().Show("آیا مایل به حذف آیتم مورد نظر هستید؟", "اخطار", PMBButtons.YesNo, PMBIcons.Information) == PMBResult.Yes)
                {
                    if (Seller_Tbl.Delete(seller.ID))
                    {
                        // RefreshData resets ItemsSource, which removes the deleted row and the
                        // selection; EmptyFields then clears the boxes that still held its values.
                        RefreshData();
                        EmptyFields();

                        new PersianMessageBox().Show("عملیات با موفقیت انجام شد.", "پیام", PMBButtons.OK, PMBIcons.Information);
                    }
                    else
                        new PersianMessageBox().Show("عملیات ناموفق بود.", "خطا", PMBButtons.OK, PMBIcons.Error);
                }

            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorHandleCustomMessage(ex, "عملیات ناموفق بود.");
            }
        }
        /// <summary>
        /// Copies the selected seller into the boxes so that Edit and Delete act on what is
        /// displayed.
        /// </summary>
        private void dgrSeller_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // A null selection, as after RefreshData resets the grid, leaves the boxes as they are
            // instead of clearing them.
            if (dgrSeller.SelectedItem != null)
            {
                // The cast with as yields null for any item that is not a Seller_Tbl, which the
                // next check skips.
                var seller = dgrSeller.SelectedItem as Seller_Tbl;
                if (seller != null)
                {
                    tbxAddress.Text = seller.Address;
                    tbxName.Text = seller.Name;
                    tbxNationalID.Text = seller.NationalID;
                    tbxRegistrationNo.Text = seller.RegistrationNo;
                    tbxCity.Text = seller.City;
                    tbxCSR.Text = seller.CSR;
                    tbxDescription.Text = seller.Description;
                    tbxEconomicalNo.Text = seller.EconomicalNo;
                    tbxFaxNo.Text = seller.FaxNo;
                    tbxPhoneNo.Text = seller.PhoneNo;
                    tbxPostalCode.Text = seller.PostalCode;
                    tbxPrivateKey.Text = seller.PrivateKey;
                    tbxProvince.Text = seller.Province;
                    tbxPublicKey.Text = seller.PublicKey;
                    tbxUniqueID.Text = seller.UniqueID;
                }
            }
        }
        /// <summary>
        /// Only the combo box text is cleared; the grid's ItemsSource and the Sellers list are not
        /// touched.
        /// </summary>
        private void btnRemFilter_Click(object sender, RoutedEventArgs e)
        {
            cbxSeller.Text = null;
        }
    }
}
