/*
 * Maintains the goods catalogue: a form of fields above a grid of every item, with buttons to
 * clear, add, edit and delete. The Goods list loaded by RefreshData feeds the grid and the search
 * box. CheckData also searches that list for duplicate names and codes, so it is reloaded after
 * every successful save or delete. Picking a grid row copies it into the fields, and edit and
 * delete act on that selected row. Delete is refused while any invoice line still uses the item.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using CalsaTia.Model;

namespace CalsaTia.Windows
{
    /// <summary>
    /// Interaction logic for GoodsFrm.xaml
    /// </summary>
    public partial class GoodsFrm : CalsaTia.Sources.MehrWindow
    {
        /// <summary>
        /// Snapshot of Goods_Tbl from the last RefreshData; duplicates are checked against this
        /// list, not against the table.
        /// </summary>
        private List<Goods_Tbl> Goods;

        /// <summary>
        /// Units, then goods, are loaded after the constructor returns, at Background priority;
        /// errors go to the shared handler.
        /// </summary>
        public GoodsFrm()
        {
            InitializeComponent();

            //---------------------------------------

            Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, () =>
            {
                try
                {
                    //---------------------------------------

                    cbxUnit.ItemsSource = Unit_Tbl.SelectAll();

                    //---------------------------------------------

                    RefreshData();
                }
                catch (Exception ex)
                {
                    MeltaTor.ErrorHandler.ErrorHandle(ex, true);
                }
            });
        }

        private void Window_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                Close();
            }
        }

        /// <summary>
        /// The grid is detached before the reload, and then both the grid and the search box are
        /// given the same new list.
        /// </summary>
        private void RefreshData()
        {
            dgrGoods.ItemsSource = null;
            Goods = Goods_Tbl.SelectAll();
            dgrGoods.ItemsSource = Goods;
            cbxGoods.ItemsSource = Goods;
        }

        /// <summary>
        /// Clears every editor field but leaves the grid selection, so a later edit or delete still
        /// targets the selected row.
        /// </summary>
        private void EmptyFields()
        {
            tbxCode.Text = null;
            tbxName.Text = null;
            tbxPrice.Text = null;
            tbxUniqueID.Text = null;
            tbxValueRate.Text = null;
            tbxDescription.Text = null;
            cbxUnit.SelectedItem = null;
        }

        private void btnNew_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                EmptyFields();
            }
            catch (Exception ex)
            {
                CalsaTia.Sources.MehrErrorHandler.MehrHandle(ex, true);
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
                CalsaTia.Sources.MehrErrorHandler.MehrHandle(ex, true);
            }
        }

        /// <summary>
        /// Returns true when the input is not acceptable, after showing the reason, and callers
        /// stop on true. Name, unique ID and unit are required, and name and code must not match
        /// another loaded item. The id is the item being edited and is left out of the duplicate
        /// search, so an item can be saved under its own name; the default -1 is used when adding.
        /// For example, editing item 4 named "Tea" passes, while adding a second "Tea" fails.
        /// </summary>
        private bool CheckData(int id = -1)
        {
            if (String.IsNullOrEmpty(tbxName.Text) ||
                    String.IsNullOrEmpty(tbxUniqueID.Text) ||
                    cbxUnit.SelectedItem == null)
            {
                var msg = new PersianMessageBox();
                msg.Show("لطفا تمامی موارد ستاره دار را تکمیل نمایید.", "پیام", PMBButtons.OK, PMBIcons.Information);

                return true;
            }

            if (Goods.Where(p => p.ID != id && p.Name == tbxName.Text).Any())
            {
                var msg = new PersianMessageBox();
                msg.Show("نام تکراری می باشد.", "پیام", PMBButtons.OK, PMBIcons.Information);

                return true;
            }

            if (!String.IsNullOrEmpty(tbxCode.Text) && Goods.Where(p => p.ID != id && p.Code == tbxCode.Text).Any())
            {
                var msg = new PersianMessageBox();
                msg.Show("شماره اقتصادی تکراری می باشد.", "پیام", PMBButtons.OK, PMBIcons.Information);

                return true;
            }

            return false;
        }

        private void btnAdd_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (CheckData())
                {
                    return;
                }

                // Price comes from the amount box; the rate comes from the float box and is cast
                // to decimal to fit ValueRate.
                var Item = new Goods_Tbl()
                {
                    Code = tbxCode.Text,
                    Name = tbxName.Text,
                    UniqueID = tbxUniqueID.Text,
                    Description = tbxDescription.Text,
                    UnitID = (int)cbxUnit.SelectedValue,
                    Price = tbxPrice.Number,
                    ValueRate = (decimal)tbxValueRate.Number,
                };

                // Insert reports success as a bool. The list is reloaded and the fields cleared
                // only on success, so a failed save keeps the user's input.
                if (Goods_Tbl.Insert(Item))
                {
                    RefreshData();
                    EmptyFields();

                    var msg = new PersianMessageBox();
                    msg.Show("عملیات با موفقیت انجام شد.", "پیام", PMBButtons.OK, PMBIcons.Information);
                }
                else
                {
                    var msg = new PersianMessageBox();
                    msg.Show("عملیات ناموفق بود.", "خطا", PMBButtons.OK, PMBIcons.Error);
                }
            }
            catch (Exception ex)
            {
                MeltaTor.ErrorHandler.ErrorHandleCustomMessage(ex, "عملیات ناموفق بود.");
            }
        }

        private void btnEdi_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (dgrGoods.SelectedItem == null)
                {
                    var msg = new PersianMessageBox();
                    msg.Show("لطفا آیتم مورد نظر را انتخاب نمایید.", "پیام", PMBButtons.OK, PMBIcons.Information);
                    return;
                }

                // The selected object itself is overwritten with the field values and then passed
                // to Update.
                var Item = dgrGoods.SelectedItem as Goods_Tbl;

                if (CheckData(Item.ID))
                {
                    return;
                }

                Item.Code = tbxCode.Text;
                Item.Name = tbxName.Text;
                Item.UniqueID = tbxUniqueID.Text;
                Item.Description = tbxDescription.Text;
                Item.UnitID = (int)cbxUnit.SelectedValue;
                Item.Price = tbxPrice.Number;
                Item.ValueRate = (decimal)tbxValueRate.Number;

                // Either way, RefreshData replaces the grid's objects with a fresh load from the
                // table, so a failed update leaves no unsaved values in the list.
                if (Goods_Tbl.Update(Item))
                {
                    RefreshData();
                    EmptyFields();

                    var msg = new PersianMessageBox();
                    msg.Show("عملیات با موفقیت انجام شد.", "پیام", PMBButtons.OK, PMBIcons.Information);
                }
                else
                {
                    RefreshData();
                    var msg = new PersianMessageBox();
                    msg.Show("عملیات ناموفق بود.", "خطا", PMBButtons.OK, PMBIcons.Error);
                }
            }
            catch (Exception ex)
            {
                RefreshData();
                MeltaTor.ErrorHandler.ErrorHandleCustomMessage(ex, "عملیات ناموفق بود.");
            }
        }

        private void btnDel_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (dgrGoods.SelectedItem == null)
                {
                    var msg = new PersianMessageBox();
                    msg.Show("لطفا آیتم مورد نظر را انتخاب نمایید.", "پیام", PMBButtons.OK, PMBIcons.Information);
                    return;
                }

                var Item = dgrGoods.SelectedItem as Goods_Tbl;

                //---------------------------------------

                var factorDetails = FactorDetail_Tbl.SelectByGoodsID(Item.ID);

                if (factorDetails != null && factorDetails.Count > 0)
                {
                    var msg = new PersianMessageBox();
                    msg.Show("این کالا در صورتحساب های قبلی استفاده شده است و قابل حذف نمی باشد.", "پیام", PMBButtons.OK, PMBIcons.Information);
                    return;
                }

                if (new PersianMessageBox().Show("آیا مایل به حذف آیتم مورد نظر هستید؟", "اخطار", PMBButtons.YesNo, PMBIcons.Information) == PMBResult.Yes)
                {
                    if (Goods_Tbl.Delete(Item.ID))
                    {
                        RefreshData();
                        EmptyFields();

                        var msg = new PersianMessageBox();
                        msg.Show("عملیات با موفقیت انجام شد.", "پیام", PMBButtons.OK, PMBIcons.Information);
                    }
                    else
                    {
                        var msg = new PersianMessageBox();
                        msg.Show("عملیات ناموفق بود.", "خطا", PMBButtons.OK, PMBIcons.Error);
                    }
                }
            }
            catch (Exception ex)
            {
                MeltaTor.ErrorHandler.ErrorHandleCustomMessage(ex, "عملیات ناموفق بود.");
            }
        }

        private void dgrGoods_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (dgrGoods.SelectedItem != null)
            {
                var Item = dgrGoods.SelectedItem as Goods_Tbl;
                if (Item != null)
                {
                    // ValueRate is decimal on the item while the rate box works in float, so it is
                    // converted here and cast back to decimal on save.
                    var valuerate = (float)Item.ValueRate;

                    tbxCode.Text = Item.Code;
                    tbxName.Text = Item.Name;
                    tbxUniqueID.Text = Item.UniqueID;
                    tbxDescription.Text = Item.Description;
                    cbxUnit.SelectedValue = Item.UnitID;
                    tbxPrice.Number = Item.Price;
                    tbxValueRate.Number = valuerate;
                }
            }
        }

        /// <summary>
        /// Only the search box text is cleared; the grid and its list are not reloaded.
        /// </summary>
        private void btnRemFilter_Click(object sender, RoutedEventArgs e)
        {
            cbxGoods.Text = null;
        }
    }
}
