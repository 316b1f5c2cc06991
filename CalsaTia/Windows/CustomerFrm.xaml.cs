/*
 * Keeps customer records in one window: a grid lists every customer, the fields above it edit one
 * record at a time, and buttons add, update or delete. Each change follows the same cycle:
 * CheckData tests the form against the in-memory Customers list, a Customer_Tbl call writes the
 * change, then RefreshData reloads the list and EmptyFields clears the form. Selecting a grid row
 * copies that customer into the fields, and that selected row is the record Edit and Delete act
 * on.
 */
using System;
using System.Windows;
using System.Windows.Input;
using CalsaTia.Sources;
using CalsaTia.Model;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using MeltaTor;

namespace CalsaTia.Windows
{
    /// <summary>
    /// Interaction logic for CustomerFrm.xaml
    /// </summary>
    public partial class CustomerFrm : MehrWindow
    {
        #region properies
        /// <summary>
        /// Last list loaded by RefreshData. The grid, the search combo and CheckData's duplicate
        /// checks all read it, so it is only as current as the last reload.
        /// </summary>
        List<Customer_Tbl> Customers;
        #endregion
        #region ctor
        public CustomerFrm()
        {
            InitializeComponent();
            // The first load is queued at Background priority, so it runs after the constructor
            // returns and the window has rendered. Any exception it throws goes to ErrorHandler
            // instead of escaping the constructor.
            Application.Current.Dispatcher.BeginInvoke(
            System.Windows.Threading.DispatcherPriority.Background,
            new Action(() =>
            {
                try
                {
                    this.RefreshData();

                }
                catch (Exception ex)
                {
                    ErrorHandler.ErrorHandle(ex, true);
                }
            }
            ));
        }
        #endregion
        #region events
        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
                this.Close();
        }
        #endregion
        #region methods
        private void RefreshData()
        {
            // Nulling ItemsSource first makes the grid rebind to the new list. It also clears the
            // selection, which raises SelectionChanged with no selected item, and that handler
            // ignores it.
            dgrCustomer.ItemsSource = null;
            this.Customers = Customer_Tbl.SelectAll();
            dgrCustomer.ItemsSource = this.Customers;
            this.cbxCustomer.ItemsSource = this.Customers;
        }
        /// <summary>
        /// Blanks every field, including the type combo, so the next Add starts empty. It leaves
        /// the grid selection as it is, so after New, Edit and Delete still act on the selected
        /// row.
        /// </summary>
        void EmptyFields()
        {
            tbxName.Text = null;
            tbxAddress.Text = null;
            tbxNationalID.Text = null;
            cbxType.SelectedItem = null;
            tbxEconomicalNo.Text = null;
            tbxRegistrationNo.Text = null;
            tbxAddress.Text = null;
            tbxCity.Text = null;
            tbxDescription.Text = null;
            tbxFaxNo.Text = null;
            tbxPhoneNo.Text = null;
            tbxPostalCode.Text = null;
            tbxProvince.Text = null;
        }
        #endregion
        #region buttons events
        private void btnNew_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                this.EmptyFields();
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
                this.Close();
            }
            catch (Exception ex)
            {
                MehrErrorHandler.MehrHandle(ex, true);
            }
        }
        /// <summary>
        /// Returns true when the form must not be saved, after showing a message for the first rule
        /// that fails, and false when every rule passes. id is the record being edited and is left
        /// out of the duplicate checks so it never clashes with itself. The default -1 leaves
        /// nothing out when adding, as long as no stored ID is -1.
        /// </summary>
        private bool CheckData(int id = -1)
        {
            // Name, national ID, postal code and type are required. The other fields may stay
            // empty.
            if (string.IsNullOrEmpty(tbxName.Text) ||
               string.IsNullOrEmpty(tbxNationalID.Text) ||
               string.IsNullOrEmpty(tbxPostalCode.Text)
               || this.cbxType.SelectedItem == null)
            {
                new PersianMessageBox().Show("لطفا تمامی موارد ستاره دار را تکمیل نمایید.", "پیام", PMBButtons.OK, PMBIcons.Information);
                return true;
            }

            // Duplicates are exact string matches against the cached Customers. Example: when
            // editing customer 7, whose name is also used by customer 9, the check fails. Saving 7
            // with its own unchanged name passes, because p.ID != 7 leaves 7 out.
            if (this.Customers.Where(p => p.ID != id & p.Name == this.tbxName.Text).Any())
            {
                new PersianMessageBox().Show("نام تکراری می باشد.", "پیام", PMBButtons.OK, PMBIcons.Information);
                return true;
            }
            if (this.Customers.Where(p => p.ID != id & p.NationalID == this.tbxNationalID.Text).Any())
            {
                new PersianMessageBox().Show("شناسه ملی تکراری می باشد.", "پیام", PMBButtons.OK, PMBIcons.Information);
                return true;
            }
            // Economical and registration numbers are optional, so they are checked only when
            // filled in, and many customers may leave them empty.
            if (!string.IsNullOrEmpty(this.tbxEconomicalNo.Text) &&
                this.Customers.Where(p => p.ID != id & p.EconomicalNo == this.tbxEconomicalNo.Text).Any())
            {
                new PersianMessageBox().Show("شماره اقتصادی تکراری می باشد.", "پیام", PMBButtons.OK, PMBIcons.Information);
                return true;
            }

            if (!string.IsNullOrEmpty(this.tbxRegistrationNo.Text) &&
                this.Customers.Where(p => p.ID != id && p.RegistrationNo == this.tbxRegistrationNo.Text).Any())
            {
                new PersianMessageBox().Show("شماره ثبت تکراری می باشد.", "پیام", PMBButtons.OK, PMBIcons.Information);
                return true;
            }
            if (this.Customers.Where(p => p.ID != id && p.PostalCode == this.tbxPostalCode.Text).Any())
            {
                new PersianMessageBox().Show("کد پستی تکراری می باشد.", "پیام", PMBButtons.OK, PMBIcons.Information);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Type is read from the selected ComboBoxItem's Tag, which the XAML sets to 1 or 2.
        /// CheckData has already made sure an item is selected.
        /// </summary>
        private void btnAdd_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (this.CheckData())
                    return;

                if (Customer_Tbl.Insert(new Customer_Tbl
                {
                    Name = this.tbxName.Text,
                    NationalID = this.tbxNationalID.Text,
                    Type = int.Parse((cbxType.SelectedItem as ComboBoxItem).Tag.ToString()),
                    EconomicalNo = this.tbxEconomicalNo.Text,
                    RegistrationNo = this.tbxRegistrationNo.Text,

                    Address = this.tbxAddress.Text,
                    City = this.tbxCity.Text,
                    Description = this.tbxDescription.Text,
                    FaxNo = this.tbxFaxNo.Text,
                    PhoneNo = this.tbxPhoneNo.Text,
                    PostalCode = this.tbxPostalCode.Text,
                    Province = this.tbxProvince.Text
                }))
                {
                    this.RefreshData();
                    this.EmptyFields();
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

        /// <summary>
        /// The form values are written into the selected grid object before Update is called. If
        /// Update returns false, that object keeps the form values until the next RefreshData.
        /// </summary>
        private void btnEdi_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (this.dgrCustomer.SelectedItem == null)
                {
                    new PersianMessageBox().Show("لطفا آیتم مورد نظر را انتخاب نمایید.", "پیام", PMBButtons.OK, PMBIcons.Information);
                    return;
                }
                Customer_Tbl Item = this.dgrCustomer.SelectedItem as Customer_Tbl;

                // Passing the selected ID lets the record keep its own unique values.
                if (this.CheckData(Item.ID))
                    return;

                Item.Name = this.tbxName.Text;
                Item.Address = this.tbxAddress.Text;
                Item.NationalID = this.tbxNationalID.Text;
                Item.Type = int.Parse((this.cbxType.SelectedItem as ComboBoxItem).Tag.ToString());
                Item.EconomicalNo = this.tbxEconomicalNo.Text;
                Item.RegistrationNo = this.tbxRegistrationNo.Text;

                Item.Address = this.tbxAddress.Text;
                Item.City = this.tbxCity.Text;
                Item.Description = this.tbxDescription.Text;
                Item.FaxNo = this.tbxFaxNo.Text;
                Item.PhoneNo = this.tbxPhoneNo.Text;
                Item.PostalCode = this.tbxPostalCode.Text;
                Item.Province = this.tbxProvince.Text;

                // A failed update reloads the list too, so it holds no unsaved values.
                if (Customer_Tbl.Update(Item))
                {
                    this.RefreshData();
                    this.EmptyFields();
                    new PersianMessageBox().Show("عملیات با موفقیت انجام شد.", "پیام", PMBButtons.OK, PMBIcons.Information);
                }
                else
                {
                    this.RefreshData();
                    new PersianMessageBox().Show("عملیات ناموفق بود.", "خطا", PMBButtons.OK, PMBIcons.Error);
                }

            }
            catch (Exception ex)
            {
                this.RefreshData();
                ErrorHandler.ErrorHandleCustomMessage(ex, "عملیات ناموفق بود.");
            }
        }

        private void btnDel_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (this.dgrCustomer.SelectedItem == null)
                {
                    new PersianMessageBox().Show("لطفا آیتم مورد نظر را انتخاب نمایید.", "پیام", PMBButtons.OK, PMBIcons.Information);
                    return;
                }
                Customer_Tbl Item = this.dgrCustomer.SelectedItem as Customer_Tbl;

                // Any invoice for this customer ID blocks the delete. A null result counts as no
                // invoices.
                List<Factor_Tbl> factors = Factor_Tbl.SelectByCustomerID(Item.ID);

                if (factors != null && factors.Count > 0)
                {
                    new PersianMessageBox().Show("این مشتری در صورتحساب های قبلی استفاده شده است و قابل حذف نمی باشد.", "پیام", PMBButtons.OK, PMBIcons.Information);
                    return;
                }

                // Only Yes deletes. No, Escape or closing the box returns another result and
                // leaves the record as it is.
                if (new PersianMessageBox().Show("آیا مایل به حذف آیتم مورد نظر هستید؟", "اخطار", PMBButtons.YesNo, PMBIcons.Information) == PMBResult.Yes)
                {
                    if (Customer_Tbl.Delete(Item.ID))
                    {
                        this.RefreshData();
                        this.EmptyFields();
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

        #endregion

        /// <summary>
        /// Type is stored as 1 or 2, in the same order as the combo items, so the index is Type -
        /// 1. For example, Type 2 selects index 1, whose Tag is "2". A null selection leaves the
        /// fields unchanged.
        /// </summary>
        private void dgrCustomer_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (this.dgrCustomer.SelectedItem != null)
            {
                Customer_Tbl Item = this.dgrCustomer.SelectedItem as Customer_Tbl;
                if (Item != null)
                {
                    this.tbxName.Text = Item.Name;
                    this.tbxAddress.Text = Item.Address;
                    this.tbxNationalID.Text = Item.NationalID;
                    this.cbxType.SelectedIndex = Item.Type - 1;
                    this.tbxEconomicalNo.Text = Item.EconomicalNo;
                    this.tbxRegistrationNo.Text = Item.RegistrationNo;

                    this.tbxAddress.Text = Item.Address;
                    this.tbxCity.Text = Item.City;
                    this.tbxDescription.Text = Item.Description;
                    this.tbxFaxNo.Text = Item.FaxNo;
                    this.tbxPhoneNo.Text = Item.PhoneNo;
                    this.tbxPostalCode.Text = Item.PostalCode;
                    this.tbxProvince.Text = Item.Province;
                }
            }
        }

        /// <summary>
        /// Clears only the search text of cbxCustomer. The grid and its ItemsSource are not
        /// touched.
        /// </summary>
        private void btnRemFilter_Click(object sender, RoutedEventArgs e)
        {
            cbxCustomer.Text = null;
        }
    }
}
