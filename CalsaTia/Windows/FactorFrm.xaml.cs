/*
 * Keeps the sales-invoice window in step with the local store and the tax system: it builds an
 * invoice from header fields and goods lines, saves it with its lines, sends it, and records the
 * reply on the stored row. Picking a saved invoice in the lower grid loads its lines into the
 * shared FactorDetails list and switches the form into editing mode. Correction and cancellation
 * then re-insert that row as a new record linked by ParentID. Send, inquiry and their bulk forms
 * all go through TaxLib, which is first given the seller's UniqueID and PrivateKey. Every reply is
 * mapped onto FactorResultEnum in the Result column, and that column decides which later actions
 * are allowed.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using CalsaTia.Sources;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using System.Windows.Controls;
using CalsaTia.Model;
using MeltaTor;
using Newtonsoft.Json;

namespace CalsaTia.Windows
{
    public partial class FactorFrm : MehrWindow
    {
        /// <summary>
        /// Set when a saved invoice is picked in the lower grid and cleared by btnNew. While it is
        /// set, btnAddGoods only changes the count of the selected line instead of adding a new
        /// one.
        /// </summary>
        private bool Editing = false;
        /// <summary>
        /// Row-colouring state for dgrFactor_LoadingRow. The colour flips each time a new FactorNo
        /// is met, so rows with the same number share one shade.
        /// </summary>
        private bool ChangeColor = false;
        /// <summary>
        /// The brush given to the last group of rows. Later rows with the same FactorNo reuse it.
        /// </summary>
        private Brush PreColor;
        private Random RandomNo = new Random();
        /// <summary>
        /// FactorNo of the last row that started a colour group. It starts empty, so the first row
        /// loaded always opens a new group.
        /// </summary>
        private string PreFactorNo = "";
        /// <summary>
        /// Static, so every instance of this window shares the last list loaded by any of them.
        /// </summary>
        public static List<Goods_Tbl> Goods;
        private List<Seller_Tbl> Sellers;
        private List<Customer_Tbl> Customers;
        /// <summary>
        /// Backing list of the lower grid, reloaded by RefreshData. CheckData uses it to find
        /// duplicate numbers, and the bulk actions use it as their work list.
        /// </summary>
        private List<Factor_Tbl> Factors;
        /// <summary>
        /// Lines of the invoice being built or viewed. Selecting a saved invoice replaces this
        /// reference with the list loaded from the store, and EmptyFields clears whatever list it
        /// currently holds.
        /// </summary>
        private List<FactorDetail_Tbl> FactorDetails = new List<FactorDetail_Tbl>();
        /// <summary>
        /// When set, RefreshData loads only the invoices with this number, and the search button
        /// closes the window instead of opening the viewer.
        /// </summary>
        public string InputFactorNo;

        public FactorFrm()
        {
            InitializeComponent();
            // Lookup loading is queued at Background priority, so the window draws first. A
            // failure goes to ErrorHandler instead of escaping the constructor.
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
            {
                try
                {
                    this.tbxDate.Date = DateTime.Now;
                    Goods = Goods_Tbl.SelectAll();
                    this.cbxGoods.ItemsSource = Goods;
                    // Binds the grid to the same list object that btnAddGoods and btnRemoveRow
                    // change. This is why they rebind after each change.
                    this.dgrFactorDetail.ItemsSource = FactorDetails;
                    Sellers = Seller_Tbl.SelectAll();
                    this.cbxSeller.ItemsSource = Sellers;
                    Customers = Customer_Tbl.SelectAll();
                    this.cbxCustomer.ItemsSource = Customers;
                }
                catch (Exception ex)
                {
                    ErrorHandler.ErrorHandle(ex);
                }
            }));
        }

        private void Window_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                this.Close();
            }
        }

        private void RefreshData()
        {
            // Clearing the source first makes the grid rebind even when the new list holds the
            // same items, and dgrFactor_LoadingRow then runs again for each row.
            this.dgrFactor.ItemsSource = null;
            if (String.IsNullOrEmpty(InputFactorNo))
            {
                Factors = Factor_Tbl.SelectAllWithOrderBy();
            }
            else
            {
                Factors = Factor_Tbl.SelectByFactorNo(InputFactorNo);
            }
            this.dgrFactor.ItemsSource = Factors;
        }

        private void EmptyFields()
        {
            // Resets the header and detail inputs but leaves the Editing flag and the enabled
            // state of the controls alone. Only btnNew restores those.
            tbxDate.SelectedDate = null;
            tbxFactorNo.Text = null;
            cbxSeller.SelectedItem = null;
            cbxCustomer.SelectedItem = null;
            // The grid is unbound before the list is cleared. Unless btnNew or a selection rebinds
            // it, the next added line appears only through btnAddGoods' own rebind.
            dgrFactorDetail.ItemsSource = null;
            dgrFactor.SelectedItem = null;
            this.FactorDetails.Clear();
        }

        private void btnNew_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Puts the form back into new-invoice mode. It re-enables the header inputs that
                // selecting a saved invoice had disabled and shows the remove column again.
                this.Editing = false;
                this.tbxDate.IsEnabled = true;
                this.cbxSeller.IsEnabled = true;
                this.tbxFactorNo.IsEnabled = true;
                this.cbxCustomer.IsEnabled = true;
                this.btnAddGoods.Width = 50;
                this.btnAddGoods.Content = "اضافه";
                this.cbxGoods.IsEnabled = true;
                this.colRemove.Visibility = Visibility.Visible;
                this.tbxDiscount.IsEnabled = true;
                EmptyFields();
            }
            catch (Exception ex)
            {
                ex.MehrHandle(true);
            }
        }

        private void btnCan_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Returns true when the input is NOT valid, so callers return early on true. id is the row
        /// allowed to keep the same FactorNo. With the default -1, any existing row with that
        /// number counts as a duplicate; btnEdi passes the edited row's ID so a correction can keep
        /// its own number.
        /// </summary>
        private bool CheckData(int id = -1)
        {
            if (string.IsNullOrEmpty(tbxDate.Text) ||
                    string.IsNullOrEmpty(tbxFactorNo.Text) ||
                    FactorDetails.Count == 0 ||
                    cbxSeller.SelectedItem == null ||
                    cbxCustomer.SelectedItem == null)
            {
                new PersianMessageBox().Show("لطفا تمامی موارد را تکمیل نمایید.", "پیام", PMBButtons.OK, PMBIcons.Information);
                return true;
            }
            else
            {
                // Searches the in-memory Factors list, not the store. It therefore sees only the
                // invoices RefreshData last loaded, which may be filtered by InputFactorNo. The
                // invoice id and those it corrects, up its ParentID chain, keep their number.
                var chain = new List<int> { id };
                for (var f = Factors.FirstOrDefault(p => p.ID == id); f != null && f.ParentID != 0; f = Factors.FirstOrDefault(p => p.ID == f.ParentID))
                    chain.Add(f.ParentID);
                if (Factors.Where(p => !chain.Contains(p.ID) && p.FactorNo == tbxFactorNo.Text).Any())
                {
                    new PersianMessageBox().Show("شماره صورتحساب تکراری می باشد.\nدر صورت ثبت صورتحساب جدید ابتدا دکمه جدید را انتخاب نمایید.", "پیام", PMBButtons.OK, PMBIcons.Information);
                    return true;
                }
            }
            return false;
        }

        private void btnAdd_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // App.ExpairCheck is given the date box and returning true stops the action. Send
                // and inquiry run the same check first.
                if (App.ExpairCheck(this.tbxDate))
                    return;

                #region Check Data

                if (CheckData())
                    return;

                // CheckValuesMessage returns null when nothing is wrong; any text is a numbered
                // list of problems shown to the user.
                var msg = CheckValuesMessage(this.cbxSeller.SelectedItem as Seller_Tbl, this.cbxCustomer.SelectedItem as Customer_Tbl, FactorDetails);
                if (msg != null)
                {
                    new PersianMessageBox().Show(msg, "پیام", PMBButtons.OK, PMBIcons.Information);
                    return;
                }

                #endregion

                this.Cursor = Cursors.Wait;

                #region Save new factor

                // Header totals are sums over the lines. For example, two lines with NetFee 1000
                // and 2500 give a TotalAmount of 3500. TotalTaxAmount is the sum of each line's
                // TaxRate field, and TotalTaxShare is the sum of TaxVop.
                long TotalTaxShare = 0;
                long TotalAmount = 0;
                long TotalDiscount = 0;
                long TotalTaxAmount = 0;
                long TotalAmountBeforeDiscount = 0;
                foreach (var item in FactorDetails)
                {
                    TotalTaxShare += item.TaxVop;
                    TotalAmount += item.NetFee;
                    TotalDiscount += item.DiscountAmount;
                    TotalTaxAmount += item.TaxRate;
                    TotalAmountBeforeDiscount += item.Fee;
                }

                // The new row starts as NoSend with no UID, TaxID or ReferenceNumber, and ParentID
                // 0 marks it as an original rather than a correction or cancellation. Pattern,
                // Subject, Type and PaymentType are fixed at 1.
                var factor = new Factor_Tbl()
                {
                    CustomerID = (int)this.cbxCustomer.SelectedValue,
                    SellerID = (int)this.cbxSeller.SelectedValue,
                    DateStr = this.tbxDate.DateString,
                    FactorNo = this.tbxFactorNo.Text,
                    Result = (int)FactorResultEnum.NoSend,
                    UID = null,
                    TaxID = null,
                    ParentID = 0,
                    ReferenceNumber = null,
                    TotalTaxShare = TotalTaxShare,
                    TotalAmount = TotalAmount,
                    TotalDiscount = TotalDiscount,
                    TotalAmountBeforeDiscount = TotalAmountBeforeDiscount,
                    TotalTaxAmount = TotalTaxAmount,
                    TimeStr = DateTime.Now.ToString("HH:mm:ss"),
                    Pattern = 1,
                    Subject = (int)FactorSubjectEnum.Main,
                    Type = 1,
                    PaymentType = 1,
                };

                // Saving happens in three steps: insert the header, read back its new ID, then
                // insert all lines with that ID as FactorID. A failure at any step stops the rest,
                // but a header already inserted is not removed.
                if (Factor_Tbl.Insert(factor))
                {
                    // The new key is not returned by Insert, so it is read as the last ID of the
                    // table. Zero or less is treated as a failed save.
                    var lastID = AccessDB.GetLastID<Factor_Tbl>();
                    if (lastID > 0)
                    {
                        foreach (var item in FactorDetails)
                        {
                            item.FactorID = lastID;
                        }

                        // All lines are written in one call by converting the list to a DataTable.
                        if (AccessDB.InsertDataTable(Utils.ToDataTable<FactorDetail_Tbl>(FactorDetails)))
                        {
                            var SelectedSeller = cbxSeller.SelectedItem as Seller_Tbl;
                            // TaxLib is set up with this seller's UniqueID and PrivateKey right
                            // before sending.
                            TaxLib.Init(SelectedSeller.UniqueID, SelectedSeller.PrivateKey);
                            // The in-memory header gets its stored ID so that UpdateFactor writes
                            // the reply to the right row.
                            factor.ID = lastID;
                            var response = TaxLib.SendInvoices(cbxSeller.SelectedItem as Seller_Tbl, cbxCustomer.SelectedItem as Customer_Tbl, factor, FactorDetails);
                            // UpdateFactor returns true only when the send was accepted and
                            // recorded; in that case it has already refreshed, cleared and shown
                            // its own message. On false the invoice is still saved locally as
                            // NoSend, so this branch refreshes and reports the save.
                            if (!UpdateFactor(factor, response))
                            {
                                RefreshData();
                                EmptyFields();
                                this.Cursor = null;
                                new PersianMessageBox().Show("عملیات با موفقیت انجام شد.", "پیام", PMBButtons.OK, PMBIcons.Notification);
                            }
                        }
                        else
                        {
                            this.Cursor = null;
                            new PersianMessageBox().Show("عملیات ناموفق بود.", "خطا", PMBButtons.OK, PMBIcons.Error);
                        }
                    }
                    else
                    {
                        this.Cursor = null;
                        new PersianMessageBox().Show("عملیات ناموفق بود.", "خطا", PMBButtons.OK, PMBIcons.Error);
                    }
                }
                else
                {
                    this.Cursor = null;
                    new PersianMessageBox().Show("عملیات ناموفق بود.", "خطا", PMBButtons.OK, PMBIcons.Error);
                }

                #endregion

            }
            catch (Exception ex)
            {
                this.Cursor = null;
                // Exceptions with this HResult are shown as a server or connection problem; every
                // other exception goes to MehrHandle.
                if (ex.HResult == -2146233088)
                    new PersianMessageBox().Show("خطا در ارتباط با سرور.\nلطفا ارتباط با اینترنت را بررسی نمایید.", "خطا", PMBButtons.OK, PMBIcons.Error);
                else
                    ex.MehrHandle(true);
            }
            this.Cursor = null;
        }

        private void btnEdi_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (this.dgrFactor.SelectedItem == null)
                {
                    new PersianMessageBox().Show("لطفا آیتم مورد نظر را انتخاب نمایید.", "پیام", PMBButtons.OK, PMBIcons.Information);
                    return;
                }

                var item = this.dgrFactor.SelectedItem as Factor_Tbl;

                #region Get Factors

                // Finds the chain this invoice belongs to: the original's ID when the selected row
                // is itself linked to a parent, otherwise its own ID. Any record in that chain
                // with Subject 3 blocks the correction.
                var factors = Factor_Tbl.SelectByParentID(item.ParentID != 0 ? item.ParentID : item.ID);
                if (factors != null)
                {
                    if (factors.Any(p => p.Subject == (int)FactorSubjectEnum.Deportation))
                    {
                        new PersianMessageBox().Show("صورتحساب اصلی ابطال شده است و امکان ویرایش وجود ندارد.", "پیام", PMBButtons.OK, PMBIcons.Information);
                        return;
                    }
                }

                // A row that already has children has been corrected or cancelled before. Only the
                // newest row in the chain may be corrected.
                factors = Factor_Tbl.SelectByParentID(item.ID);
                if (factors != null && factors.Count > 0)
                {
                    new PersianMessageBox().Show("لطفا آخرین صوتحساب اصلاح شده با همین شماره صورتحساب را انتخاب نمایید.", "پیام", PMBButtons.OK, PMBIcons.Information);
                    return;
                }

                if (item.Subject == (int)FactorSubjectEnum.Deportation)
                {
                    new PersianMessageBox().Show("صورتحساب مورد نظر ابطال شده است و امکان ویرایش وجود ندارد.", "پیام", PMBButtons.OK, PMBIcons.Information);
                    return;
                }
                // Only Result values up to NoError may be corrected. Any larger value makes the
                // user run an inquiry first.
                if (item.Result > (int)FactorResultEnum.NoError)
                {
                    new PersianMessageBox().Show("وضعیت صورتحساب مورد نظر مشخص نیست لطفا ابتدا استعلام گرفته شود.", "پیام", PMBButtons.OK, PMBIcons.Information);
                    return;
                }

                #endregion

                // Passing item.ID lets the correction keep the FactorNo of its chain without being
                // flagged as a duplicate.
                if (CheckData(item.ID))
                    return;

                if (new PersianMessageBox().Show("آیا مایل به اصلاح صورتحساب مورد نظر هستید؟", "اخطار", PMBButtons.YesNo, PMBIcons.Information) != PMBResult.Yes)
                    return;

                var msg = CheckValuesMessage(this.cbxSeller.SelectedItem as Seller_Tbl, this.cbxCustomer.SelectedItem as Customer_Tbl, FactorDetails);
                if (msg != null)
                {
                    new PersianMessageBox().Show(msg, "پیام", PMBButtons.OK, PMBIcons.Information);
                    return;
                }

                this.Cursor = Cursors.Wait;

                #region Update Factor

                long TotalTaxShare = 0;
                long TotalAmount = 0;
                long TotalDiscount = 0;
                long TotalTaxAmount = 0;
                long TotalAmountBeforeDiscount = 0;
                foreach (var i in FactorDetails)
                {
                    TotalTaxShare += i.TaxVop;
                    TotalAmount += i.NetFee;
                    TotalDiscount += i.DiscountAmount;
                    TotalTaxAmount += i.TaxRate;
                    TotalAmountBeforeDiscount += i.Fee;
                }

                // The selected row object itself is overwritten with the edited values. It stays
                // the grid's item until RefreshData reloads the list.
                item.CustomerID = (int)this.cbxCustomer.SelectedValue;
                item.SellerID = (int)this.cbxSeller.SelectedValue;
                item.DateStr = this.tbxDate.DateString;
                item.FactorNo = this.tbxFactorNo.Text;
                item.Subject = (int)FactorSubjectEnum.Correction;
                item.Result = (int)FactorResultEnum.NoSend;
                item.TotalTaxShare = TotalTaxShare;
                item.TotalAmount = TotalAmount;
                item.TotalDiscount = TotalDiscount;
                item.TotalAmountBeforeDiscount = TotalAmountBeforeDiscount;
                item.TotalTaxAmount = TotalTaxAmount;
                item.TimeStr = DateTime.Now.ToString("HH:mm:ss");
                // ParentID is set before inserting, so the new row points at the row it corrects.
                // For example, correcting row 7 creates a new row whose ParentID is 7, and row 7
                // stays as it was in the store.
                item.ParentID = item.ID;
                // Insert is called on an object that already holds an ID. The code treats the
                // result as a new record and takes its key from GetLastID.
                if (Factor_Tbl.Insert(item))
                {
                    var lastID = AccessDB.GetLastID<Factor_Tbl>();
                    if (lastID > 0)
                    {
                        foreach (var i in FactorDetails)
                        {
                            i.FactorID = lastID;
                        }

                        if (AccessDB.InsertDataTable(Utils.ToDataTable<FactorDetail_Tbl>(FactorDetails)))
                        {
                            var SelectedSeller = cbxSeller.SelectedItem as Seller_Tbl;
                            TaxLib.Init(SelectedSeller.UniqueID, SelectedSeller.PrivateKey);
                            // From here on the in-memory object stands for the new correction row,
                            // not the one that was selected.
                            item.ID = lastID;
                            var response = TaxLib.SendInvoices(cbxSeller.SelectedItem as Seller_Tbl, cbxCustomer.SelectedItem as Customer_Tbl, item, FactorDetails);
                            if (!UpdateFactor(item, response))
                            {
                                RefreshData();
                                EmptyFields();
                                this.Cursor = null;
                                new PersianMessageBox().Show("عملیات با موفقیت انجام شد.", "پیام", PMBButtons.OK, PMBIcons.Notification);
                            }
                        }
                        else
                        {
                            this.Cursor = null;
                            new PersianMessageBox().Show("عملیات ناموفق بود.", "خطا", PMBButtons.OK, PMBIcons.Error);
                        }
                    }
                    else
                    {
                        this.Cursor = null;
                        new PersianMessageBox().Show("عملیات ناموفق بود.", "خطا", PMBButtons.OK, PMBIcons.Error);
                    }
                }
                else
                {
                    // The row object was changed above; reloading drops those unsaved values.
                    RefreshData();
                    this.Cursor = null;
                    new PersianMessageBox().Show("عملیات ناموفق بود.", "خطا", PMBButtons.OK, PMBIcons.Error);
                }

                #endregion

            }
            catch (Exception ex)
            {
                this.Cursor = null;
                if (ex.HResult == -2146233088)
                    new PersianMessageBox().Show("خطا در ارتباط با سرور.\nلطفا ارتباط با اینترنت را بررسی نمایید.", "خطا", PMBButtons.OK, PMBIcons.Error);
                else
                    ex.MehrHandle(true);
            }
            this.Cursor = null;
        }

        private void btnDel_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (this.dgrFactor.SelectedItem == null)
                {
                    new PersianMessageBox().Show("لطفا آیتم مورد نظر را انتخاب نمایید.", "پیام", PMBButtons.OK, PMBIcons.Information);
                    return;
                }

                var item = this.dgrFactor.SelectedItem as Factor_Tbl;

                #region Get Factors

                // Same chain lookup as in btnEdi: a cancellation anywhere in the original's chain
                // blocks a second cancellation.
                var factors = Factor_Tbl.SelectByParentID(item.ParentID != 0 ? item.ParentID : item.ID);
                if (factors != null)
                {
                    if (factors.Any(p => p.Subject == (int)FactorSubjectEnum.Deportation))
                    {
                        new PersianMessageBox().Show("صورتحساب اصلی ابطال شده است و امکان ابطال وجود ندارد.", "پیام", PMBButtons.OK, PMBIcons.Information);
                        return;
                    }
                }

                // The seller, customer and lines checked here are the ones loaded into the form
                // when the invoice was selected.
                var msg = CheckValuesMessage(this.cbxSeller.SelectedItem as Seller_Tbl, this.cbxCustomer.SelectedItem as Customer_Tbl, FactorDetails);
                if (msg != null)
                {
                    new PersianMessageBox().Show(msg, "پیام", PMBButtons.OK, PMBIcons.Information);
                    return;
                }
                #endregion
                if (item.Subject == (int)FactorSubjectEnum.Deportation)
                {
                    new PersianMessageBox().Show("صورتحساب مورد نظر ابطال شده است.", "پیام", PMBButtons.OK, PMBIcons.Information);
                    return;
                }

                int parentID;

                // A cancellation of a correction links to the correction's parent, so every
                // follow-up record points at the original. Cancelling an original links to its own
                // ID.
                if (item.Subject == (int)FactorSubjectEnum.Correction)
                {
                    parentID = item.ParentID;
                }
                else
                {
                    parentID = item.ID;
                }

                if (item.Result > (int)FactorResultEnum.NoError)
                {
                    new PersianMessageBox().Show("وضعیت صورتحساب مورد نظر مشخص نیست لطفا ابتدا استعلام گرفته شود.", "پیام", PMBButtons.OK, PMBIcons.Information);
                    return;
                }

                if (new PersianMessageBox().Show("آیا مایل به ابطال صورتحساب مورد نظر هستید؟", "اخطار", PMBButtons.YesNo, PMBIcons.Information) == PMBResult.Yes)
                {
                    this.Cursor = Cursors.Wait;
                    // The cancellation is stored as a new record with the Deportation subject and
                    // the same lines, then sent the same way as a new invoice.
                    item.Subject = (int)FactorSubjectEnum.Deportation;
                    item.Result = (int)FactorResultEnum.NoSend;
                    item.TimeStr = DateTime.Now.ToString("HH:mm:ss");
                    item.ParentID = parentID;
                    if (Factor_Tbl.Insert(item))
                    {
                        var lastID = AccessDB.GetLastID<Factor_Tbl>();
                        if (lastID > 0)
                        {
                            foreach (var i in FactorDetails)
                            {
                                i.FactorID = lastID;
                            }

                            if (AccessDB.InsertDataTable(Utils.ToDataTable<FactorDetail_Tbl>(FactorDetails)))
                            {
                                var SelectedSeller = cbxSeller.SelectedItem as Seller_Tbl;
                                TaxLib.Init(SelectedSeller.UniqueID, SelectedSeller.PrivateKey);
                                item.ID = lastID;
                                var response = TaxLib.SendInvoices(cbxSeller.SelectedItem as Seller_Tbl, cbxCustomer.SelectedItem as Customer_Tbl, item, FactorDetails);
                                if (!UpdateFactor(item, response))
                                {
                                    RefreshData();
                                    EmptyFields();
                                    this.Cursor = null;
                                    new PersianMessageBox().Show("عملیات با موفقیت انجام شد.", "پیام", PMBButtons.OK, PMBIcons.Notification);
                                }
                            }
                            else
                            {
                                this.Cursor = null;
                                new PersianMessageBox().Show("عملیات ناموفق بود.", "خطا", PMBButtons.OK, PMBIcons.Error);
                            }
                        }
                        else
                        {
                            this.Cursor = null;
                            new PersianMessageBox().Show("عملیات ناموفق بود.", "خطا", PMBButtons.OK, PMBIcons.Error);
                        }
                    }
                    else
                    {
                        this.Cursor = null;
                        new PersianMessageBox().Show("عملیات ناموفق بود.", "خطا", PMBButtons.OK, PMBIcons.Error);
                    }
                }
            }
            catch (Exception ex)
            {
                this.Cursor = null;
                if (ex.HResult == -2146233088)
                    new PersianMessageBox().Show("خطا در ارتباط با سرور.\nلطفا ارتباط با اینترنت را بررسی نمایید.", "خطا", PMBButtons.OK, PMBIcons.Error);
                else
                    ex.MehrHandle(true);
            }
            this.Cursor = null;
        }

        private void dgrFactor_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (this.dgrFactor.SelectedItem != null)
            {
                var item = this.dgrFactor.SelectedItem as Factor_Tbl;
                if (item != null)
                {
                    this.tbxDate.Text = item.DateStr;
                    this.tbxFactorNo.Text = item.FactorNo;
                    this.cbxSeller.SelectedValue = item.SellerID;
                    this.cbxCustomer.SelectedValue = item.CustomerID;
                    // Loads the lines of the chosen invoice from the store into a new list that
                    // replaces FactorDetails. Later adds, removes and count edits work on that
                    // loaded list.
                    this.FactorDetails = FactorDetail_Tbl.Select(item.ID);
                    this.dgrFactorDetail.ItemsSource = FactorDetails;

                    // Locks the header and goods choice so that only line counts can change before
                    // a correction or cancellation. btnAddGoods is relabelled to show this.
                    this.Editing = true;

                    this.tbxDate.IsEnabled = false;
                    this.cbxSeller.IsEnabled = false;
                    this.tbxFactorNo.IsEnabled = false;
                    this.cbxCustomer.IsEnabled = false;
                    this.colRemove.Visibility = Visibility.Collapsed;
                    this.btnAddGoods.Width = 120;
                    this.btnAddGoods.Content = "ویرایش تعداد کالا";
                    this.cbxGoods.IsEnabled = false;
                    this.tbxDiscount.IsEnabled = false;
                }
            }
        }

        private void btnRemFilter_Click(object sender, RoutedEventArgs e)
        {
            this.cbxCustomer.Text = null;
        }

        private void btnAddGoods_Click(object sender, RoutedEventArgs e)
        {
            // In new-invoice mode a line is added; in editing mode only the count of the selected
            // line changes.
            if (!this.Editing)
            {
                #region Add

                if (this.cbxGoods.SelectedItem == null || String.IsNullOrEmpty(this.tbxCount.Text))
                {
                    new PersianMessageBox().Show("لطفا تمام موارد را تکمیل کنید.", "پیام", PMBButtons.OK, PMBIcons.Information);
                    return;
                }

                var goods = this.cbxGoods.SelectedItem as Goods_Tbl;

                // Goods fields are copied into the line at the time it is added, so later changes
                // to the goods record do not change this line's name, price or codes.
                var item = new FactorDetail_Tbl
                {
                    GoodsID = goods.ID,
                    GoodsName = goods.Name,
                    GoodsPrice = goods.Price,
                    GoodsCode = goods.Code,
                    GoodsUniqueID = goods.UniqueID,
                    GoodsUnitCode = goods.UnitCode,
                    GoodsValueRate = goods.ValueRate,
                    GoodsCount = this.tbxCount.Number,
                    DiscountAmount = this.tbxDiscount.Number,
                };
                FactorDetails.Add(item);
                // List<T> raises no change notifications, so the grid is unbound and rebound to
                // show the new row.
                this.dgrFactorDetail.ItemsSource = null;
                this.dgrFactorDetail.ItemsSource = FactorDetails;
                #endregion
            }
            else
            {
                #region Edit

                var item = this.dgrFactorDetail.SelectedItem as FactorDetail_Tbl;

                if (item != null)
                {
                    // Only the count changes and only in memory. The change reaches the store when
                    // a correction or cancellation re-inserts the lines.
                    item.GoodsCount = this.tbxCount.Number;

                    this.dgrFactorDetail.ItemsSource = null;
                    this.dgrFactorDetail.ItemsSource = FactorDetails;
                    new PersianMessageBox().Show("تعداد کالا ویرایش شد.", "پیام", PMBButtons.OK, PMBIcons.Notification);
                }
                else
                {
                    new PersianMessageBox().Show("لطفا قلم کالا مورد نظر را انتخاب نمایید.", "پیام", PMBButtons.OK, PMBIcons.Information);
                }
                #endregion
            }
        }

        private void btnRemoveRow_Click(object sender, RoutedEventArgs e)
        {
            // Removes the grid's selected line, which is also what the detail selection handler
            // has copied into the input controls.
            var item = dgrFactorDetail.SelectedItem as FactorDetail_Tbl;
            if (item != null)
            {
                FactorDetails.Remove(item);
                this.dgrFactorDetail.ItemsSource = null;
                this.dgrFactorDetail.ItemsSource = FactorDetails;
            }
        }

        private void dgrFactorDetail_LoadingRow(object sender, System.Windows.Controls.DataGridRowEventArgs e)
        {
            // Adding sr.no to each row in the DataGrid
            e.Row.Header = (e.Row.GetIndex() + 1).ToString();
        }

        /// <summary>
        /// Returns true only when the reply carries a reference number with no error code and the
        /// row was updated with it. Every outcome shows its own message. Both callers treat false
        /// as "still saved, not accepted".
        /// </summary>
        private bool UpdateFactor(Factor_Tbl item, TaxCollectData.Library.Dto.HttpResponse<TaxCollectData.Library.Dto.Transfer.AsyncResponseModel> response)
        {
            // Only the first result is read, since one invoice is sent at a time. First throws if
            // Result exists but is empty.
            var data = response?.Body?.Result?.First();
            if (data == null)
            {
                #region Error

                // With no result data the body's Errors are listed, one Detail per line, and with
                // no reply at all that is reported. The row keeps whatever Result it had before.
                if (response?.Body?.Errors != null && response.Body.Errors.Count > 0)
                {
                    var error = "خطاها : \n";
                    foreach (var i in response.Body.Errors)
                    {
                        error += i.Detail + "\n";
                    }
                    new PersianMessageBox().Show(error, "خطا", PMBButtons.OK, PMBIcons.Error);
                }
                else if (response == null)
                {
                    new PersianMessageBox().Show("از سمت سرور سامانه مودیان پاسخی دریافت نشد.\nبعدا مجددا تلاش نمایید.", "پیام", PMBButtons.OK, PMBIcons.Information);
                }

                #endregion
                return false;
            }
            else
            {
                if (response != null && data.ReferenceNumber != null && data.ErrorCode == null)
                {
                    // SendSuccessfully means accepted for processing, not yet confirmed. The final
                    // state is set later by an inquiry.
                    item.Result = (int)FactorResultEnum.SendSuccessfully;
                    item.UID = data.Uid;
                    item.ReferenceNumber = data.ReferenceNumber;
                    if (Factor_Tbl.UpdateSend(item))
                    {
                        // A successful correction or cancellation also calls UpdateSubject on the
                        // parent row.
                        if ((item.Subject == (int)FactorSubjectEnum.Deportation || item.Subject == (int)FactorSubjectEnum.Correction) && item.ParentID > 0)
                        {
                            Factor_Tbl.UpdateSubject(Factor_Tbl.GetById(item.ParentID));
                        }
                        RefreshData();
                        EmptyFields();
                        new PersianMessageBox().Show("ارسال با موفقیت انجام شد.", "پیام", PMBButtons.OK, PMBIcons.Notification);
                        return true;
                    }
                    else
                    {
                        new PersianMessageBox().Show("عملیات ناموفق بود.", "خطا", PMBButtons.OK, PMBIcons.Error);
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Same recording as UpdateFactor with no dialogs and no parent update, for use inside the
        /// bulk send loop. A missing or rejected reply leaves the row unchanged.
        /// </summary>
        private void UpdateFactorWithoutMessage(Factor_Tbl item, TaxCollectData.Library.Dto.HttpResponse<TaxCollectData.Library.Dto.Transfer.AsyncResponseModel> response)
        {
            var data = response?.Body?.Result?.First();
            if (data == null)
            {
                return;
            }
            else
            {
                if (response != null && data.ReferenceNumber != null && data.ErrorCode == null)
                {
                    item.Result = (int)FactorResultEnum.SendSuccessfully;
                    item.UID = data.Uid;
                    item.ReferenceNumber = data.ReferenceNumber;
                    if (Factor_Tbl.UpdateSend(item))
                    {
                        // Reloads the grid after each recorded send, so progress shows row by row.
                        RefreshData();
                    }
                }
            }
        }

        private void btnSend_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (App.ExpairCheck(this.tbxDate))
                    return;

                if (this.dgrFactor.SelectedItem == null)
                {
                    new PersianMessageBox().Show("لطفا صورتحساب مورد نظر را انتخاب نمایید.", "پیام", PMBButtons.OK, PMBIcons.Information);
                    return;
                }
                else
                {
                    if (this.cbxSeller.SelectedItem == null)
                    {
                        new PersianMessageBox().Show("فروشنده ثبت نشده است.", "پیام", PMBButtons.OK, PMBIcons.Information);
                        return;
                    }
                    if (this.cbxCustomer.SelectedItem == null)
                    {
                        new PersianMessageBox().Show("خریدار ثبت نشده است.", "پیام", PMBButtons.OK, PMBIcons.Information);
                        return;
                    }

                    var seller = this.cbxSeller.SelectedItem as Seller_Tbl;
                    var item = this.dgrFactor.SelectedItem as Factor_Tbl;
                    // A row waiting for an inquiry result cannot be sent again. Only NoSend and
                    // HasError rows get past these two checks.
                    if (item.Result == (int)FactorResultEnum.SendSuccessfully)
                    {
                        this.Cursor = null;
                        new PersianMessageBox().Show("این صورتحساب قبلا به سامانه مودیان ارسال شده است.\nتا دریافت نتیجه استعلام و در صورت وجود خطا امکان ارسال مجدد وجود ندارد.", "پیام", PMBButtons.OK, PMBIcons.Information);
                        return;
                    }
                    if (item.Result == (int)FactorResultEnum.NoError || item.Result == (int)FactorResultEnum.HasWarnning)
                    {
                        this.Cursor = null;
                        new PersianMessageBox().Show("این صورتحساب قبلا به سامانه مودیان ارسال شده است.", "پیام", PMBButtons.OK, PMBIcons.Information);
                        return;
                    }

                    #region Check Data

                    var msg = CheckValuesMessage(seller, this.cbxCustomer.SelectedItem as Customer_Tbl, FactorDetails);
                    if (msg != null)
                    {
                        new PersianMessageBox().Show(msg, "پیام", PMBButtons.OK, PMBIcons.Information);
                        return;
                    }
                    #endregion

                    this.Cursor = Cursors.Wait;

                    // Sends the lines loaded when the invoice was selected.
                    TaxLib.Init(seller.UniqueID, seller.PrivateKey);
                    var response = TaxLib.SendInvoices(seller, this.cbxCustomer.SelectedItem as Customer_Tbl, item, FactorDetails);
                    // The cursor is reset before UpdateFactor because UpdateFactor may open
                    // dialogs.
                    this.Cursor = null;
                    UpdateFactor(item, response);
                }
            }
            catch (Exception ex)
            {
                this.Cursor = null;
                if (ex.HResult == -2146233088)
                    new PersianMessageBox().Show("خطا در ارتباط با سرور.\nلطفا ارتباط با اینترنت را بررسی نمایید.", "خطا", PMBButtons.OK, PMBIcons.Error);
                else
                    ex.MehrHandle(true);
            }
        }

        private void btnInquiry_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (App.ExpairCheck(this.tbxDate))
                    return;

                if (this.dgrFactor.SelectedItem == null)
                {
                    new PersianMessageBox().Show("لطفا صورتحساب مورد نظر را انتخاب نمایید.", "پیام", PMBButtons.OK, PMBIcons.Information);
                    return;
                }

                if (this.cbxSeller.SelectedItem == null)
                {
                    new PersianMessageBox().Show("فروشنده ثبت نشده است.", "پیام", PMBButtons.OK, PMBIcons.Information);
                    return;
                }
                if (this.cbxCustomer.SelectedItem == null)
                {
                    new PersianMessageBox().Show("خریدار ثبت نشده است.", "پیام", PMBButtons.OK, PMBIcons.Information);
                    return;
                }

                var selectedSeller = this.cbxSeller.SelectedItem as Seller_Tbl;
                var item = this.dgrFactor.SelectedItem as Factor_Tbl;

                // An inquiry needs the reference number and UID recorded by a successful send.
                if (item.Result == (int)FactorResultEnum.NoSend || string.IsNullOrEmpty(item.ReferenceNumber) || string.IsNullOrEmpty(item.UID))
                {
                    new PersianMessageBox().Show("این صورتحساب به سامانه مودیان ارسال نشده است.", "پیام", PMBButtons.OK, PMBIcons.Information);
                    return;
                }

                this.Cursor = Cursors.Wait;
                int result = 0;

                TaxLib.Init(selectedSeller.UniqueID, selectedSeller.PrivateKey);
                var response = TaxLib.InquiryByReferenceID(item.ReferenceNumber, selectedSeller.UniqueID).FirstOrDefault();

                if (response != null && response.Data != null)
                {
                    int counter = 1;
                    var error = "خطاها : \n";
                    var root = JsonConvert.DeserializeObject<JsonResponse>(response.Data.ToString());
                    // Result mapping: a failed reply, or any warning, gives HasError when the
                    // error list is non-empty and HasWarnning otherwise; all other replies give
                    // NoError. For example, success true with 0 errors and 2 warnings gives
                    // HasWarnning, and success false with 1 error gives HasError.
                    if (!root.success || (root.warning != null && root.warning.Count > 0))
                    {
                        if (root.error.Count > 0)
                        {
                            result = (int)FactorResultEnum.HasError;
                        }
                        else
                        {
                            result = (int)FactorResultEnum.HasWarnning;
                        }
                        // Errors and warnings are numbered separately, each list starting again at
                        // 1.
                        foreach (var i in root.error)
                        {
                            error += (counter.ToString() + ". " + i.message + "\n");
                            counter++;
                        }
                        counter = 1;
                        error += "\n\nاخطارها : \n";
                        foreach (var i in root.warning ?? new List<ErrorWarning>())
                        {
                            error += (counter.ToString() + ". " + i.message + "\n");
                            counter++;
                        }
                        this.Cursor = null;
                        new PersianMessageBox().Show(error, "پیام", PMBButtons.OK, PMBIcons.Information);
                    }
                    else
                    {
                        this.Cursor = null;
                        result = (int)FactorResultEnum.NoError;
                        new PersianMessageBox().Show("صورتحساب با موفقیت ثبت شده است.", "پیام", PMBButtons.OK, PMBIcons.Notification);
                    }
                    
                    // The mapped result is saved even when the reply reports errors, so later
                    // actions see the latest state.
                    item.Result = result;
                    Factor_Tbl.UpdateResult(item);

                    RefreshData();
                }
                else
                {
                    this.Cursor = null;
                    new PersianMessageBox().Show("از سمت سرور سامانه مودیان پاسخی دریافت نشد.\nبعدا مجددا تلاش نمایید.", "پیام", PMBButtons.OK, PMBIcons.Information);
                }

                this.Cursor = null;
            }
            catch (Exception ex)
            {
                this.Cursor = null;
                if (ex.HResult == -2146233088)
                    new PersianMessageBox().Show("خطا در ارتباط با سرور.\nلطفا ارتباط با اینترنت را بررسی نمایید.", "خطا", PMBButtons.OK, PMBIcons.Error);
                else
                    ex.MehrHandle(true);
            }
        }

        private void btnImportFromExcel_Click(object sender, RoutedEventArgs e)
        {
            var sub = new ImportFromExcelFrm();
            sub.Owner = this;
            sub.ShowDialog();
            // Runs after the modal import dialog closes, so imported invoices appear in the grid.
            RefreshData();
        }

        private void btnSendAll_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                bool dataError = false;
                this.prgAll.Value = 0;
                this.Cursor = Cursors.Wait;
                Utils.UpdateUI();
                if (this.Factors != null && this.Factors.Count > 0)
                {
                    int selectedSellerID = -1;
                    // Only unsent or failed invoices are sent again. The filter runs on the list
                    // RefreshData last loaded, and ToList takes a snapshot so later RefreshData
                    // calls do not disturb the loop.
                    var list = this.Factors.Where(p => p.Result == (int)FactorResultEnum.NoSend || p.Result == (int)FactorResultEnum.HasError).ToList();
                    this.prgAll.Maximum = list.Count;
                    foreach (var item in list)
                    {
                        var seller = this.Sellers.Where(p => p.ID == item.SellerID).FirstOrDefault();
                        var customer = this.Customers.Where(p => p.ID == item.CustomerID).FirstOrDefault();

                        // Rows whose seller or customer is missing from the cached lists are
                        // skipped and do not advance the progress bar.
                        if(seller != null && customer != null)
                        {
                            // TaxLib is set up again only when the seller changes from the
                            // previous row. Rows in seller order need one Init per seller.
                            if (item.SellerID != selectedSellerID)
                            {
                                selectedSellerID = item.SellerID;
                                TaxLib.Init(seller.UniqueID, seller.PrivateKey);
                            }

                            // Failed checks are silent here. They are counted into one warning
                            // shown after the loop, and the progress bar still advances.
                            var details = FactorDetail_Tbl.Select(item.ID);
                            if (!CheckValues(seller, customer, details))
                            {
                                dataError = true;
                                prgAll.Value++;
                                Utils.UpdateUI();
                                continue;
                            }

                            var response = TaxLib.SendInvoices(seller, customer, item, details);
                            UpdateFactorWithoutMessage(item, response);

                            prgAll.Value++;
                            Utils.UpdateUI();
                        }
                    }
                }

                this.Cursor = null;
                if (dataError)
                {
                    new PersianMessageBox().Show("برخی از صورتحساب ها به علت داشتن خطا ارسال نشدند.", "پیام", PMBButtons.OK, PMBIcons.Warning);
                }
            }
            catch (Exception ex)
            {
                this.Cursor = null;
                if (ex.HResult == -2146233088)
                    new PersianMessageBox().Show("خطا در ارتباط با سرور.\nلطفا ارتباط با اینترنت را بررسی نمایید.", "خطا", PMBButtons.OK, PMBIcons.Error);
                else
                    ex.MehrHandle(true);
            }
        }

        private void btnInquiryAll_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                this.prgAll.Value = 0;
                this.Cursor = Cursors.Wait;
                Utils.UpdateUI();
                if (this.Factors != null && this.Factors.Count > 0)
                {
                    int selectedSellerID = -1;
                    Seller_Tbl seller = null;
                    // Every row not already NoError is inquired, and replies are mapped the same
                    // way as in btnInquiry_Click.
                    var list = this.Factors.Where(p => p.Result != (int)FactorResultEnum.NoError).ToList();
                    this.prgAll.Maximum = list.Count;
                    foreach (var item in list)
                    {
                        // The seller is looked up and TaxLib set up only on a change of SellerID.
                        // If the lookup fails, seller stays null and every following row of that
                        // seller is skipped.
                        if (item.SellerID != selectedSellerID)
                        {
                            selectedSellerID = item.SellerID;
                            seller = this.Sellers.Where(p => p.ID == item.SellerID).FirstOrDefault();
                            if (seller != null)
                                TaxLib.Init(seller.UniqueID, seller.PrivateKey);
                        }

                        if(seller != null)
                        {
                            var response = TaxLib.InquiryByReferenceID(item.ReferenceNumber, seller.UniqueID).FirstOrDefault();

                            // Rows with no reply keep their Result and do not advance the progress
                            // bar.
                            if (response != null && response.Data != null)
                            {
                                int result = 0;
                                var root = JsonConvert.DeserializeObject<JsonResponse>(response.Data.ToString());
                                if (!root.success || (root.warning != null && root.warning.Count > 0))
                                {
                                    if (root.error.Count > 0)
                                    {
                                        result = (int)FactorResultEnum.HasError;
                                    }
                                    else
                                    {
                                        result = (int)FactorResultEnum.HasWarnning;
                                    }
                                }
                                else
                                {
                                    result = (int)FactorResultEnum.NoError;
                                }
                                item.Result = result;

                                Factor_Tbl.UpdateResult(item);
                                // Reloads Factors after every row. The loop continues over its own
                                // snapshot, not the reloaded list.
                                RefreshData();
                                prgAll.Value++;
                                Utils.UpdateUI();
                            }
                        }
                    }
                }
                this.Cursor = null;
            }
            catch (Exception ex)
            {
                this.Cursor = null;
                if (ex.HResult == -2146233088)
                    new PersianMessageBox().Show("خطا در ارتباط با سرور.\nلطفا ارتباط با اینترنت را بررسی نمایید.", "خطا", PMBButtons.OK, PMBIcons.Error);
                else
                    ex.MehrHandle(true);
            }
        }

        /// <summary>
        /// Shades rows by groups of FactorNo. For example, numbers A, A, B give LightGray,
        /// LightGray, WhiteSmoke. The chosen brush is kept on the item, so a row loaded again while
        /// scrolling keeps its colour.
        /// </summary>
        private void dgrFactor_LoadingRow(object sender, System.Windows.Controls.DataGridRowEventArgs e)
        {
            var item = e.Row.Item as Factor_Tbl;
            if (item != null)
            {
                if (item.FactorNo != PreFactorNo)
                {
                    // An item that already has a colour keeps it and does not start a new group.
                    if (item.BackColor == null)
                    {
                        this.PreFactorNo = item.FactorNo;
                        this.ChangeColor = !this.ChangeColor;
                        if (ChangeColor)
                        {
                            this.PreColor = Brushes.LightGray;
                        }
                        else
                        {
                            this.PreColor = Brushes.WhiteSmoke;
                        }
                        item.BackColor = this.PreColor;
                    }
                }
                else
                {
                    if (item.BackColor == null)
                    {
                        item.BackColor = PreColor;
                    }
                }
                e.Row.Background = item.BackColor;
            }
        }

        private void win_Loaded(object sender, RoutedEventArgs e)
        {
            // Loading the invoice list is queued at Background priority after the window has
            // loaded. Errors go to ErrorHandler.
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
            {
                try
                {
                    RefreshData();
                }
                catch (Exception ex)
                {
                    ErrorHandler.ErrorHandle(ex);
                }
            }));
        }

        private void btnSearch_Click(object sender, RoutedEventArgs e)
        {
            // With no fixed invoice number the viewer opens as a modal dialog owned by this
            // window. When the window was opened for one number, this button closes it.
            if (String.IsNullOrEmpty(InputFactorNo))
            {
                var frm = new FactorViewerFrm();
                frm.SetFromFactorFrm();
                frm.Owner = this;
                frm.ShowDialog();
            }
            else
            {
                this.Close();
            }
        }

        private void dgrFactorDetail_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Copies the chosen line into the goods, count and discount inputs, which the
            // count-edit mode of btnAddGoods relies on.
            var item = this.dgrFactorDetail.SelectedItem as FactorDetail_Tbl;
            if (item != null)
            {
                this.tbxCount.Number = item.GoodsCount;
                this.cbxGoods.SelectedValue = item.GoodsID;
                this.tbxDiscount.Number = item.DiscountAmount;
            }
        }

        private void btnFactorDelete_Click(object sender, RoutedEventArgs e)
        {
            var item = dgrFactor.SelectedItem as Factor_Tbl;
            if (item != null)
            {
                // Only NoSend and HasError invoices can be removed from the local store. Any other
                // Result has been submitted and is refused with an explanation.
                if (item.Result == (int)FactorResultEnum.NoSend || item.Result == (int)FactorResultEnum.HasError)
                {
                    if (new PersianMessageBox().Show("آیا مایل به حذف صورتحساب مورد نظر هستید؟", "اخطار", PMBButtons.YesNo, PMBIcons.Information) == PMBResult.Yes)
                    {
                        if (FactorDetail_Tbl.DeleteAll(item.ID) && Factor_Tbl.Delete(item.ID))
                        {
                            new PersianMessageBox().Show("حذف از سیستم با موفقیت انجام شد.", "پیام", PMBButtons.OK, PMBIcons.Notification);
                            RefreshData();
                        }
                    }
                }
                else
                {
                    new PersianMessageBox().Show("امکان حذف صورتحساب های بدون استعلام، موفق یا همراه با اخطار به علت ثبت در سامانه مالیاتی وجود ندارد.\nصورتحساب های ارسال نشده یا خطادار امکان حذف از سیستم را دارا می باشند.", "پیام", PMBButtons.OK, PMBIcons.Information);
                }
            }
        }

        /// <summary>
        /// Builds a numbered list of problems, or returns null when there are none. ret starts as
        /// null, and appending text to null gives just that text. For example, a seller NationalID
        /// of 10 characters plus one line without a unit code gives "1. …\n2. …\n". Each line can
        /// add up to two messages.
        /// </summary>
        private string CheckValuesMessage(Seller_Tbl seller, Customer_Tbl customer, List<FactorDetail_Tbl> detail)
        {
            int counter = 1;
            string ret = null;
            // Only the length is checked, against a minimum of 11 characters.
            if(seller.NationalID.Length < 11)
            {
                ret += (counter.ToString() + ". تعداد ارقام شناسه ملی فروشنده کمتر از 11 رقم می باشد.\n");
                counter++;
            }
            if(customer.NationalID.Length < 11)
            {
                ret += (counter.ToString() + ". تعداد ارقام شناسه ملی خریدار کمتر از 11 رقم می باشد.\n");
                counter++;
            }
            foreach(var item in detail)
            {
                if (string.IsNullOrEmpty(item.GoodsUnitCode))
                {
                    ret += (counter.ToString() + ". کد واحد اندازه گیری کالا ثبت نشده است.\n");
                    counter++;
                }
                if (string.IsNullOrEmpty(item.GoodsUniqueID))
                {
                    ret += (counter.ToString() + ". شناسه یکتای کالا ثبت نشده است.\n");
                    counter++;
                }
            }
            return ret;
        }

        /// <summary>
        /// Runs the same rules as CheckValuesMessage but returns true when everything passes, the
        /// opposite sense to CheckData. It stops at the first failed rule, for the bulk send where
        /// no message is shown.
        /// </summary>
        private bool CheckValues(Seller_Tbl seller, Customer_Tbl customer, List<FactorDetail_Tbl> detail)
        {
            if (seller.NationalID.Length < 11)
            {
                return false;
            }
            if (customer.NationalID.Length < 11)
            {
                return false;
            }
            foreach (var item in detail)
            {
                if (string.IsNullOrEmpty(item.GoodsUnitCode))
                {
                    return false;
                }
                if (string.IsNullOrEmpty(item.GoodsUniqueID))
                {
                    return false;
                }
            }
            return true;
        }
    }
}
