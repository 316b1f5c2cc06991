/*
 * One import mapping row that pairs a spreadsheet column with an invoice or invoice-line field.
 * Init fills two static lists shared by every row, and SetImportType points the field combo at one
 * of them. SetSource lists the sheet's columns, and Selected reads the chosen pair back. The
 * delete button raises OnRemoveItemEvent so the owner can take the row away. Init must run before
 * SetImportType, because the combo binds to the list reference and a plain List sends no change
 * notice.
 */
using System;
using System.Collections.Generic;
using CalsaTia.Sources;
using System.Windows;
using System.Windows.Controls;

namespace CalsaTia.Controls
{

    public partial class Importer : UserControl
    {
        /// <summary>
        /// Each SystemName matches a property name on Factor_Tbl or FactorDetail_Tbl, and
        /// DisplayName is the Persian text shown to the user.
        /// </summary>
        public static List<Column> FactorColumns = new List<Column>();
        public static List<Column> FactorItemColumns = new List<Column>();

        public static void Init()
        {
            try
            {
                // Clearing first keeps a repeated Init from adding each entry twice.
                FactorColumns.Clear();
                FactorItemColumns.Clear();

                FactorColumns.Add(new Column("ImportNumber", "شماره صورتحساب"));
                FactorColumns.Add(new Column("DateStr", "تاریخ صورتحساب"));
                FactorColumns.Add(new Column("Type", "نوع صورتحساب"));
                FactorColumns.Add(new Column("Pattern", "الگوی صورتحساب"));
                FactorColumns.Add(new Column("Subject", "موضوع صورتحساب"));

                FactorColumns.Add(new Column("CustomerType", "نوع خریدار"));
                FactorColumns.Add(new Column("CustomerNationalID", "شناسه ملی خریدار"));
                FactorColumns.Add(new Column("CustomerEconomicalCode", "کد اقتصادی خریدار"));
                FactorColumns.Add(new Column("CustomerPostalCode", "کد پستی خریدار"));
                FactorColumns.Add(new Column("PaymentType", "روش تسویه"));

                FactorColumns.Add(new Column("CustomerName", "نام خریدار"));

                // ImportNumber appears in both lists, matching the ImportNumber property on both
                // Factor_Tbl and FactorDetail_Tbl.
                FactorItemColumns.Add(new Column("ImportNumber", "شماره صورتحساب"));
                FactorItemColumns.Add(new Column("GoodsUniqueID", "شناسه کالا/خدمات"));
                FactorItemColumns.Add(new Column("GoodsUnitCode", "واحد اندازه گیری"));
                FactorItemColumns.Add(new Column("GoodsCount", "تعداد/مقدار"));
                FactorItemColumns.Add(new Column("GoodsPrice", "مبلغ واحد"));
                FactorItemColumns.Add(new Column("GoodsValueRate", "نرخ مالیات بر ارزش افزوده"));

            }
            catch (Exception ex)
            {
                MehrErrorHandler.MehrHandle(ex, true);
            }
        }

        public delegate void RemoveItemEventHandler(object sender);
        public event RemoveItemEventHandler OnRemoveItemEvent;

        public Importer()
        {
            InitializeComponent();
        }

        /// <summary>
        /// true shows the invoice header fields and false shows the invoice line fields.
        /// </summary>
        public void SetImportType(bool IsFactor)
        {
            if (IsFactor) cbxDBColumn.ItemsSource = FactorColumns;
            else cbxDBColumn.ItemsSource = FactorItemColumns;
        }

        /// <summary>
        /// The sheet's Columns text loses its brackets and is split on commas, e.g. "[A, B]" gives
        /// items "A" and "B" with Tags "0" and "1". A header that contains a comma is split in two.
        /// Items are appended, so calling this twice lists every column twice.
        /// </summary>
        public void SetSource(ExcelSheet _excel)
        {
            try
            {
                int index = 0;
                foreach (var item in _excel.Columns.Replace("[", "").Replace("]", "").Split(','))
                {
                    var _item = new ComboBoxItem();
                    _item.Tag = index.ToString();
                    _item.Content = item.ToString().Trim();
                    cbxExcelColumn.Items.Add(_item);
                    index++;
                }
            }
            catch (Exception ex)
            {
                MehrErrorHandler.MehrHandle(ex, true);
            }
        }

        /// <summary>
        /// The selection takes effect only if the column equals an item of the current ItemsSource,
        /// so SetImportType has to run first.
        /// </summary>
        public void SetSelectedDBColumn(Column column)
        {
            cbxDBColumn.SelectedItem = column;
        }

        /// <summary>
        /// Returns a new Column on each read, or null when no field is chosen. ColumnValue holds
        /// the header text of the chosen sheet column, not its index, or is empty if none is
        /// chosen. If an exception is handled, the partly filled object is still returned.
        /// </summary>
        public Column Selected
        {
            get
            {
                Column selectedColumn = new Column();

                try
                {
                    if (cbxDBColumn.SelectedItem != null)
                    {
                        selectedColumn.SystemName = ((Column)cbxDBColumn.SelectedItem).SystemName;
                        selectedColumn.DisplayName = ((Column)cbxDBColumn.SelectedItem).DisplayName;
                        selectedColumn.ColumnValue = cbxExcelColumn.SelectedItem != null ? ((ComboBoxItem)cbxExcelColumn.SelectedItem).Content.ToString() : "";
                    }
                    else selectedColumn = null;
                }
                catch (Exception ex)
                {
                    MehrErrorHandler.MehrHandle(ex, true);
                }

                return selectedColumn;
            }
        }

        private void btndelete_Click(object sender, RoutedEventArgs e)
        {
            // A handler must be attached before the button is used. The row passes itself so the
            // owner knows which mapping to drop.
            OnRemoveItemEvent(this);
        }
    }
}
