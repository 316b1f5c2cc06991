/*
 * Loads an Excel file, lets the user pick a sheet and a row type, and maps sheet columns to
 * properties of Factor_Tbl or FactorDetail_Tbl through Importer controls stacked in stkColumn. The
 * constructor queues loading of the goods, sellers, customers, factors and units lists. The insert
 * methods search these lists and add to them as they create records. btnAdd_Click validates the
 * form and the mapping, then calls InsertFactor or InsertFactorItem according to the chosen type.
 * Factor rows must be imported before item rows: InsertFactor fills Factors and sets CheckFactor,
 * and InsertFactorItem attaches lines only to factors in Factors and then writes their totals.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using CalsaTia.Sources;
using CalsaTia.Controls;
using System.Data;
using MeltaTor;
using CalsaTia.Model;
using System.Windows.Controls;
using Utils = MeltaTor.Utils;
using System.Windows.Threading;

namespace CalsaTia.Windows
{
    /// <summary>
    /// Interaction logic for ImportFromExcelFrm.xaml
    /// </summary>
    public partial class ImportFromExcelFrm : MehrWindow
    {
        public ImportFromExcelFrm()
        {
            this.InitializeComponent();

            // Loading is queued at Background priority so the window can show first. Until it
            // runs, the lists are null; any failure goes to the error handler and leaves the lists
            // as they were.
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
            {
                try
                {
                    Importer.Init();
                    Goods = Goods_Tbl.SelectAll();
                    Sellers = Seller_Tbl.SelectAll();
                    Customers = Customer_Tbl.SelectAll();
                    FactoresDB = Factor_Tbl.SelectAll();
                    Units = Unit_Tbl.SelectAll();
                    // Only the sellers feed a control; the other lists serve for lookups and
                    // duplicate checks during import.
                    cbxSeller.ItemsSource = Sellers;
                }
                catch (Exception ex)
                {
                    MehrErrorHandler.MehrHandle(ex);
                }
            }));
        }

        #region Winow      
        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                this.Close();
            }
        }
        #endregion
       
        #region Event Handlers
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
        private void btnNew_Click(object sender, RoutedEventArgs e)
        {
            Empty();
        }
        /// <summary>
        /// Raised by an Importer that asks to leave the column stack; the sender is cast to
        /// Importer for removal.
        /// </summary>
        private void _import_OnRemoveItemEvent(object sender)
        {
            try
            {
                stkColumn.Children.Remove(sender as Importer);
            }
            catch (Exception ex)
            {
                MehrErrorHandler.MehrHandle(ex);
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Resets the form to its starting state, including CheckFactor, so after a reset item rows
        /// are refused until factor rows are imported again. Factors and FactorDetails are not
        /// cleared here; each insert method clears its own list when it starts.
        /// </summary>
        private void Empty()
        {
            CheckFactor = false;
            cbxSeller.SelectedItem = null;
            cbxSheet.SelectedItem = null;
            cbxType.SelectedItem = null;
            tbxPath.Text = null;
            tbxYear.Text = null;
            ContenTable = null;
            stkColumn.Children.Clear();
            dgrItems.ItemsSource = null;
            prgImport.Value = 0;
        }
        #endregion

        #region DataMembers
        /// <summary>
        /// Rows of the selected sheet; null until a sheet is chosen, which btnAdd_Click checks
        /// before importing.
        /// </summary>
        private System.Data.DataTable ContenTable;
        /// <summary>
        /// Set by InsertFactor after a full run; btnAdd_Click refuses item imports while it is
        /// false.
        /// </summary>
        private bool CheckFactor;

        private List<Unit_Tbl> Units;
        private List<Goods_Tbl> Goods;
        private List<Seller_Tbl> Sellers;
        private List<Customer_Tbl> Customers;
        /// <summary>
        /// Factors already in the database plus those inserted here, used to skip rows whose
        /// ImportNumber, FiscalYear and SellerID match a known factor.
        /// </summary>
        private List<Factor_Tbl> FactoresDB;
        private ExcelFile _excel = new ExcelFile();
        /// <summary>
        /// Chooses which column set a new Importer offers; cbxType_SelectionChanged keeps it in
        /// step with the type combo box.
        /// </summary>
        private bool IsFactor = true;
        /// <summary>
        /// Factors inserted by the latest InsertFactor run, with their database IDs;
        /// InsertFactorItem links lines only to these.
        /// </summary>
        private List<Factor_Tbl> Factors = new List<Factor_Tbl>();
        /// <summary>
        /// Lines inserted by the latest InsertFactorItem run, used to sum each factor's totals.
        /// </summary>
        private List<FactorDetail_Tbl> FactorDetails = new List<FactorDetail_Tbl>();
        #endregion

        private void btnSelectFile_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                System.Windows.Forms.OpenFileDialog ofd = new System.Windows.Forms.OpenFileDialog();
                if (ofd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    // A fresh ExcelFile is built for each chosen file so sheets of an earlier file
                    // don't remain.
                    _excel = new ExcelFile();
                    tbxPath.Text = ofd.FileName;
                    _excel.Path = tbxPath.Text;
                    // GetSchema fills _excel through ref; only on success is the data read and the
                    // sheet list replaced.
                    var result = Excel.GetSchema(ref _excel);

                    if (result == Excel.RertunValues.Successfully)
                    {
                        Excel.Import(ref _excel);

                        cbxSheet.ItemsSource = _excel.ExcelSheets;
                        btnAddColumn.IsEnabled = true;
                        // The seller choice and the mappings of the previous file are dropped,
                        // since those mappings point at the old sheets.
                        cbxSeller.SelectedItem = null;
                        stkColumn.Children.Clear();
                    }
                    else
                    {
                        PersianMessageBox pmb = new PersianMessageBox();
                        pmb.Show("فایل مورد نظر از نظر فرمت صحیح نمی باشد." + "\n" + "یا نام شیت های اکسل فارسی می باشد بعد از تغییر نام مجددا فایل را انتخاب نمایید.", "خطا", PMBButtons.OK, PMBIcons.Information);
                    }
                }

                else
                {
                    // Cancelling the dialog also drops the current mappings, while the path and
                    // sheet list stay as they were.
                    stkColumn.Children.Clear();
                }
            }
            catch (Exception ex)
            {
                MehrErrorHandler.MehrHandle(ex);
            }
        }
        private void btnAddColumn_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                // Adds one empty mapping row for the current type and sheet; with no sheet
                // selected the Importer gets a null source.
                Importer import = new Importer();
                import.SetImportType(IsFactor);
                import.SetSource(cbxSheet.SelectedItem as ExcelSheet);

                import.OnRemoveItemEvent += _import_OnRemoveItemEvent;
                stkColumn.Children.Add(import);
            }
            catch (Exception ex)
            {
                MehrErrorHandler.MehrHandle(ex);
            }
        }
        private void btnAdd_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                // The checks run in order and stop at the first failure with a message, so nothing
                // is written until all of them pass.
                if (string.IsNullOrEmpty(tbxPath.Text))
                {
                    PersianMessageBox pmb = new PersianMessageBox();
                    pmb.Show("لطفا مسیر فایل را انتخاب نمایید.", "پیام", PMBButtons.OK, PMBIcons.Information);
                    return;
                }
                if (cbxSheet.SelectedItem == null)
                {
                    PersianMessageBox pmb = new PersianMessageBox();
                    pmb.Show("لطفا شیت اکسل را انتخاب نمایید.", "پیام", PMBButtons.OK, PMBIcons.Information);
                    return;
                }
                if (cbxType.SelectedItem == null)
                {
                    PersianMessageBox pmb = new PersianMessageBox();
                    pmb.Show("لطفا نوع را انتخاب نمایید.", "پیام", PMBButtons.OK, PMBIcons.Information);
                    return;
                }
                if (ContenTable == null)
                {
                    PersianMessageBox pmb = new PersianMessageBox();
                    pmb.Show("فایل اکسل انتخاب شده نادرست است.", "پیام", PMBButtons.OK, PMBIcons.Information);
                    return;
                }
                // Index 1 is the item type. It needs a factor import done earlier in this window
                // since the last reset.
                if (!CheckFactor && cbxType.SelectedIndex == 1)
                {
                    PersianMessageBox pmb = new PersianMessageBox();
                    pmb.Show("لطفا ابتدا صورتحساب را ثبت سپس اقلام صورتحساب را ثبت نمایید.", "پیام", PMBButtons.OK, PMBIcons.Information);
                    return;
                }
                if ((cbxSeller.SelectedItem as Seller_Tbl) == null)
                {
                    PersianMessageBox pmb = new PersianMessageBox();
                    pmb.Show("لطفا فروشنده مورد نظر را انتخاب نمایید.", "پیام", PMBButtons.OK, PMBIcons.Information);
                    return;
                }
                // The fiscal year must be entered and must not be zero.
                if (string.IsNullOrEmpty(tbxYear.Text) || tbxYear.Number == 0)
                {
                    PersianMessageBox pmb = new PersianMessageBox();
                    pmb.Show("لطفا سال مالی را مشخص نمایید.", "پیام", PMBButtons.OK, PMBIcons.Information);
                    return;
                }
                List<Column> allSelectedColumns = new List<Column>();
                // Gathers every Importer in the window's logical tree. Each one must have a column
                // chosen with both ColumnValue and DisplayName set, and no DisplayName may appear
                // twice. For example, two rows mapped to the same DisplayName stop the check at
                // the second one.
                foreach (var item in Utils.FindLogicalChildren<Importer>(this))
                {
                    Column citem = item.Selected;
                    if (citem != null)
                    {
                        if (string.IsNullOrEmpty(citem.ColumnValue) || string.IsNullOrEmpty(citem.DisplayName))
                        {
                            PersianMessageBox pmb = new PersianMessageBox();
                            pmb.Show("لطفا تمام ستون های اضافه شده را تکمیل نمایید.", "پیام", PMBButtons.OK, PMBIcons.Information);
                            return;
                        }
                        if (!allSelectedColumns.Any(it => it.DisplayName == citem.DisplayName))
                        {
                            allSelectedColumns.Add(citem);
                        }
                        else
                        {
                            PersianMessageBox pmb = new PersianMessageBox();
                            pmb.Show($"ستون با نام {citem.DisplayName}  بیش از یک بار انتخاب شده", "پیام", PMBButtons.OK, PMBIcons.Information);
                            return;
                        }
                    }
                    else
                    {
                        PersianMessageBox pmb = new PersianMessageBox();
                        pmb.Show("لطفا تمام ستون های اضافه شده را تکمیل نمایید.", "پیام", PMBButtons.OK, PMBIcons.Information);
                        return;
                    }
                }

                // allSelectedColumns is never null here, so this only catches the case where there
                // are no Importer rows at all.
                if (allSelectedColumns == null || allSelectedColumns.Count == 0)
                {
                    PersianMessageBox pmb = new PersianMessageBox();
                    pmb.Show("لطفا حداقل یک ستون اضافه کنید.", "پیام", PMBButtons.OK, PMBIcons.Information);
                    return;
                }
                if (cbxType.SelectedIndex == 0)
                {
                    InsertFactor(allSelectedColumns);
                }
                else if (cbxType.SelectedIndex == 1)
                {
                    InsertFactorItem(allSelectedColumns);
                }

                PersianMessageBox p = new PersianMessageBox();
                p.Show("ثبت با موفقیت انجام شد.", "پیام", PMBButtons.OK, PMBIcons.Notification);

                // After an item import the whole form is reset. After a factor import the form is
                // kept, so the item sheet can be imported next while CheckFactor is still set.
                if(cbxType.SelectedIndex == 1)
                {
                    Empty();
                }
            }
            catch (Exception ex)
            {
                // Conversion failures from Convert.ChangeType in the insert methods are reported
                // as a column type problem. Rows handled before the failing one have already been
                // inserted.
                if (ex is FormatException || ex.HResult == -2146232060)
                {
                    PersianMessageBox pmb = new PersianMessageBox();
                    pmb.Show("یکی از ستون های اضافه شده که نوع آن عددی است قابل تبدیل نیست لطفا نوع آن را به رشته ای تغییر دهید.", "پیام", PMBButtons.OK, PMBIcons.None);
                }
                else
                {
                    MehrErrorHandler.MehrHandle(ex);
                }
            }
        }
               
        /// <summary>
        /// Shows the chosen sheet in the grid and makes its table the source of the import rows.
        /// Clearing the selection leaves the previous table in place.
        /// </summary>
        private void cbxSheet_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (_excel != null && cbxSheet.SelectedItem != null)
            {
                ContenTable = (cbxSheet.SelectedItem as ExcelSheet).Content;
                dgrItems.ItemsSource = ContenTable.DefaultView;
            }
        }
        /// <summary>
        /// Rebuilds the mapping rows for the chosen type: one Importer per column of
        /// Importer.FactorColumns for index 0, or of Importer.FactorItemColumns for any other
        /// index, each preset to that column. Without a sheet it only warns and keeps the current
        /// rows.
        /// </summary>
        private void cbxType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (cbxType.SelectedItem != null)
            {
                if (cbxSheet.SelectedItem == null)
                {
                    PersianMessageBox pmb = new PersianMessageBox();
                    pmb.Show("لطفا ابتدا شیت اکسل را انتخاب نمایید.", "پیام", PMBButtons.OK, PMBIcons.Information);
                    return;
                }
                btnAdd.Content = "ثبت " + (cbxType.SelectedItem as ComboBoxItem).Content?.ToString();
                stkColumn.Children.Clear();

                if (cbxType.SelectedIndex == 0)
                {
                    IsFactor = true;
                    foreach (Column it in Importer.FactorColumns)
                    {
                        Importer import = new Importer();
                        import.SetImportType(true);
                        import.SetSource(cbxSheet.SelectedItem as ExcelSheet);

                        import.OnRemoveItemEvent += _import_OnRemoveItemEvent;
                        import.SetSelectedDBColumn(it);
                        stkColumn.Children.Add(import);
                    }
                }
                else
                {
                    IsFactor = false;
                    foreach (Column it in Importer.FactorItemColumns)
                    {
                        Importer import = new Importer();
                        import.SetImportType(false);
                        import.SetSource(cbxSheet.SelectedItem as ExcelSheet);

                        import.OnRemoveItemEvent += _import_OnRemoveItemEvent;
                        import.SetSelectedDBColumn(it);
                        stkColumn.Children.Add(import);
                    }
                }
            }
        }
        
        /// <summary>
        /// Creates one factor per sheet row from fixed defaults plus the mapped columns, links or
        /// creates its customer, and inserts it. Rows that match a known factor are skipped. The
        /// progress bar advances one step per row, skipped or not.
        /// </summary>
        private void InsertFactor(List<Column> cols)
        {
            Cursor = Cursors.Wait;
            try
            {
                prgImport.Value = 0;
                prgImport.Maximum = ContenTable.Rows.Count;
                Utils.UpdateUI();
                // Factors is emptied so it holds only this run's new factors, which the next item
                // import will use.
                Factors.Clear();

                foreach (DataRow it in ContenTable.Rows)
                {
                    Factor_Tbl factor = new Factor_Tbl();

                    // The cast requires cbxSeller's SelectedValue to be an int; btnAdd_Click has
                    // already checked that a seller is chosen.
                    factor.SellerID = (int)cbxSeller.SelectedValue;
                    factor.FiscalYear = tbxYear.Number;
                    factor.Pattern = 1;
                    factor.Subject = (int)FactorSubjectEnum.Main;
                    factor.Type = 1;
                    factor.PaymentType = 1;
                    factor.Result = (int)FactorResultEnum.NoSend;
                    foreach (Column col in cols)
                    {
                        // Each mapping sets the property named by SystemName from the sheet column
                        // named by ColumnValue, converted to the property's type. A name with no
                        // such property is ignored. A value that can't be converted throws and
                        // ends the whole import.
                        MemberInfo memberInfo = factor.GetType().GetProperty(col.SystemName);
                        PropertyInfo propertyInfo = memberInfo as PropertyInfo;
                        if (propertyInfo != null)
                        {
                            propertyInfo.SetValue(factor, Convert.ChangeType(it[col.ColumnValue], propertyInfo.PropertyType));
                        }
                    }
                    // FactorNo joins year, seller and import number, padding the last two to two
                    // digits. FiscalYear 1234, SellerID 5 and ImportNumber 7 give "12340507";
                    // numbers above 99 keep all their digits.
                    factor.FactorNo = factor.FiscalYear.ToString() + factor.SellerID.ToString("00") + factor.ImportNumber.ToString("00");
                    prgImport.Value++;
                    // A row matching a known factor by ImportNumber, FiscalYear and SellerID is
                    // skipped and not added to Factors, so its item rows later find no factor.
                    if (FactoresDB.Any(p => p.ImportNumber == factor.ImportNumber && p.FiscalYear == factor.FiscalYear && p.SellerID == factor.SellerID))
                    {
                        Utils.UpdateUI();

                        continue;
                    }
                    //Customer
                    Factors.Add(factor);

                    // Customers match on national ID or economical code. Each code is used only
                    // when the factor's value is non-empty, and the first match wins.
                    Customer_Tbl customer = Customers.Where(p => (!string.IsNullOrEmpty(factor.CustomerNationalID) && p.NationalID == factor.CustomerNationalID) || (!string.IsNullOrEmpty(factor.CustomerEconomicalCode) && p.EconomicalNo == factor.CustomerEconomicalCode)).FirstOrDefault();

                    if (customer == null)
                    {
                        // With neither code present, no customer is created and CustomerID keeps
                        // its default.
                        if (!string.IsNullOrEmpty(factor.CustomerNationalID) || !string.IsNullOrEmpty(factor.CustomerEconomicalCode))
                        {
                            customer = new Customer_Tbl();
                            customer.NationalID = factor.CustomerNationalID;
                            customer.EconomicalNo = factor.CustomerEconomicalCode;
                            customer.PostalCode = factor.CustomerPostalCode;
                            customer.Type = factor.CustomerType;
                            // The name falls back to the national ID when the sheet gave no name.
                            customer.Name = factor.CustomerName != null ? factor.CustomerName : factor.CustomerNationalID;

                            if (!Customer_Tbl.Insert(customer))
                                throw new Exception("عملیات ناموفق بود.");
                            // The new ID is read back right after insertion. The customer is then
                            // added to Customers, so later rows with the same codes reuse it.
                            customer.ID = AccessDB.GetLastID<Customer_Tbl>();
                            factor.CustomerID = customer.ID;

                            Customers.Add(customer);
                        }
                    }
                    else
                    {
                        factor.CustomerID = customer.ID;
                    }
                    if (!Factor_Tbl.Insert(factor))
                        throw new Exception("عملیات ناموفق بود.");
                    // The ID read back here is what InsertFactorItem puts in each line's FactorID.
                    factor.ID = AccessDB.GetLastID<Factor_Tbl>();

                    // Adding the new factor to FactoresDB makes a later row with the same key in
                    // the same sheet count as a duplicate.
                    FactoresDB.Add(factor);
                    Utils.UpdateUI();
                }
                // Set only when every row went through; an exception leaves it unchanged.
                CheckFactor = true;
                Cursor = null;
            }
            catch (Exception)
            {
                // The caller reports the error, in place of its success message.
                Cursor = null;
                throw;
            }
        }
        /// <summary>
        /// Inserts one line per sheet row under the factor in Factors with the same ImportNumber,
        /// creating goods not yet known. It then sums each factor's lines into its totals and
        /// updates the factor. The progress bar spans the rows plus the factors.
        /// </summary>
        private void InsertFactorItem(List<Column> cols)
        {
            Cursor = Cursors.Wait;
            try
            {
                prgImport.Value = 0;
                prgImport.Maximum = ContenTable.Rows.Count + Factors.Count;
                Utils.UpdateUI();
                FactorDetails.Clear();

                foreach (DataRow it in ContenTable.Rows)
                {
                    FactorDetail_Tbl detail = new FactorDetail_Tbl();
                    foreach (Column col in cols)
                    {
                        MemberInfo memberInfo = detail.GetType().GetProperty(col.SystemName);
                        PropertyInfo propertyInfo = memberInfo as PropertyInfo;
                        if (propertyInfo != null)
                        {
                            propertyInfo.SetValue(detail, Convert.ChangeType(it[col.ColumnValue], propertyInfo.PropertyType));
                        }
                    }

                    // Only factors from the latest InsertFactor run are searched. A row whose
                    // ImportNumber matches none of them is skipped without error.
                    Factor_Tbl fac = Factors.Where(p=> p.ImportNumber == detail.ImportNumber).FirstOrDefault();
                    if (fac != null)
                    {
                        detail.FactorID = fac.ID;
                        FactorDetails.Add(detail);

                        //Goods
                        Goods_Tbl goods = Goods.Where(p => p.UniqueID == detail.GoodsUniqueID).FirstOrDefault();
                        // Goods are matched by UniqueID against the loaded list, which grows as
                        // goods are created, so repeated items in the sheet share one record.
                        if (goods == null)
                        {
                            goods = new Goods_Tbl();
                            goods.Code = detail.GoodsCode;
                            goods.Price = detail.GoodsPrice;
                            // Null text fields fall back: UniqueID to an empty string, Name to
                            // UniqueID, and UnitCode to an empty string.
                            goods.UniqueID = detail.GoodsUniqueID != null ? detail.GoodsUniqueID : "";
                            goods.ValueRate = detail.GoodsValueRate;
                            goods.Name = detail.GoodsName != null ? detail.GoodsName : goods.UniqueID;
                            goods.UnitCode = detail.GoodsUnitCode != null ? detail.GoodsUnitCode : "";
                            Unit_Tbl unit = Units.Where(p => p.Code == goods.UnitCode).FirstOrDefault(); 
                            // When no unit has the code, UnitID 1 is used.
                            goods.UnitID = unit != null ? unit.ID : 1;

                            if (!Goods_Tbl.Insert(goods))
                                throw new Exception("عملیات ناموفق بود.");
                            goods.ID = AccessDB.GetLastID<Goods_Tbl>();
                            detail.GoodsID= goods.ID;

                            Goods.Add(goods);
                        }
                        else
                        {
                            detail.GoodsID = goods.ID;
                        }
                        //Insert
                        if (!FactorDetail_Tbl.Insert(detail))
                            throw new Exception("عملیات ناموفق بود.");
                    }
                    // Progress moves for every row, whether it was linked or skipped.
                    prgImport.Value++;
                    Utils.UpdateUI();
                }
                // For each factor with lines in this run, each total is the sum of one line field;
                // for example, lines with NetFee 100 and 250 give TotalAmount 350. Factors without
                // lines are left as they were inserted.
                foreach (Factor_Tbl fac in Factors)
                {
                    var q = FactorDetails.Where(p => p.FactorID == fac.ID).ToList();
                    if (q != null && q.Count > 0)
                    {
                        long TotalTaxShare = 0;
                        long TotalAmount = 0;
                        long TotalDiscount = 0;
                        long TotalTaxAmount = 0;
                        long TotalAmountBeforeDiscount = 0;
                        foreach (FactorDetail_Tbl item in q)
                        {
                            TotalTaxShare += item.TaxVop;
                            TotalAmount += item.NetFee;
                            TotalDiscount += item.DiscountAmount;
                            TotalTaxAmount += item.TaxRate;
                            TotalAmountBeforeDiscount += item.Fee;
                        }
                        fac.UID = null;
                        fac.TaxID = null;
                        fac.ReferenceNumber = null;
                        fac.TotalTaxShare = TotalTaxShare;
                        fac.TotalAmount = TotalAmount;
                        fac.TotalDiscount = TotalDiscount;
                        fac.TotalAmountBeforeDiscount = TotalAmountBeforeDiscount;
                        fac.TotalTaxAmount = TotalTaxAmount;
                        if (!Factor_Tbl.Update(fac))
                            throw new Exception("عملیات ناموفق بود.");
                    }
                    prgImport.Value++;
                    Utils.UpdateUI();
                }
                Cursor = null;
            }
            catch (Exception)
            {
                // The caller reports the error, in place of its success message.
                Cursor = null;
                throw;
            }
        }
    }
}
