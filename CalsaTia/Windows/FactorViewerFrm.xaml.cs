/*
 * Lists invoices, lets the user narrow them with a row of filters, pages the result, and shows the
 * lines of the selected invoice in a lower grid. RefreshData fills the seller, customer and goods
 * lists and then calls Filter. Filter turns every filled-in control into one clause of a
 * WHERE-style string, queries Factor_Tbl and hands the current page to the upper grid. The filter,
 * clear-filter and pager actions all go back through Filter, so the query runs again on every page
 * change. Row colouring keeps state in fields across LoadingRow calls, and closing the invoice
 * editor reloads everything.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using CalsaTia.Model;

namespace CalsaTia.Windows
{
    /// <summary>
    /// Interaction logic for FactorViewerFrm.xaml
    /// </summary>
    public partial class FactorViewerFrm : CalsaTia.Sources.MehrWindow
    {
        /// <summary>
        /// Banding state shared by successive dgrFactor_LoadingRow calls, here and in ChangeColor
        /// and PreColor below: the invoice number that started the current colour group, which way
        /// the colour last flipped, and that group's brush.
        /// </summary>
        private string PreFactorNo = "";

        /// <summary>
        /// Set through SetFromFactorFrm; when true, the edit button only closes this window instead
        /// of opening the invoice editor.
        /// </summary>
        private bool FromFactorFrm = false;
        private bool ChangeColor = false;
        private Brush PreColor;

        public static List<Goods_Tbl> Goods;
        private List<Factor_Tbl> Factors;
        /// <summary>
        /// Lines of the invoice selected in the upper grid, replaced on each selection change; it
        /// starts as an empty list, so it is not null before the first selection.
        /// </summary>
        private List<FactorDetail_Tbl> FactorDetails = new List<FactorDetail_Tbl>();

        /// <summary>
        /// Loading is queued on the dispatcher at Background priority, so it runs only after the
        /// constructor returns and higher-priority work such as layout is done; any exception goes
        /// to the shared error handler instead of out of the constructor.
        /// </summary>
        public FactorViewerFrm()
        {
            InitializeComponent();

            //---------------------------------------

            Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, () =>
            {
                try
                {
                    //---------------------------------------

                    RefreshData();
                }
                catch (Exception ex)
                {
                    MeltaTor.ErrorHandler.ErrorHandle(ex, true);
                }
            });
        }

        /// <summary>
        /// Call before the user can press an edit button, since btnFactorEdit_Click reads the flag
        /// at click time.
        /// </summary>
        public void SetFromFactorFrm()
        {
            FromFactorFrm = true;
        }

        /// <summary>
        /// Each combo list starts with a blank entry whose ID is 0. Filter adds a clause only when
        /// the selected ID is above 0, and the clear-filter button selects index 0, so this entry
        /// means no filter on that field.
        /// </summary>
        private void RefreshData()
        {
            var Cus = new List<Customer_Tbl>();
            Cus.Add(new Customer_Tbl() { ID = 0 });
            Cus.AddRange(Customer_Tbl.SelectAll());

            var Sel = new List<Seller_Tbl>();
            Sel.Add(new Seller_Tbl() { ID = 0 });
            Sel.AddRange(Seller_Tbl.SelectAll());

            var Good = new List<Goods_Tbl>();
            Good.Add(new Goods_Tbl() { ID = 0 });
            Good.AddRange(Goods_Tbl.SelectAll());

            //---------------------------------------

            cbxCustomer.ItemsSource = Cus;
            cbxSeller.ItemsSource = Sel;
            cbxGoods.ItemsSource = Good;

            //---------------------------------------

            Filter();
        }

        private void Window_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                Close();
            }
        }

        private void btnCan_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Loads the lines of the newly selected invoice by its ID into the lower grid; when the
        /// selection is cleared, the lower grid keeps the lines it last showed.
        /// </summary>
        private void dgrFactor_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (dgrFactor.SelectedItem != null)
            {
                var Item = dgrFactor.SelectedItem as Factor_Tbl;
                if (Item != null)
                {
                    FactorDetails = FactorDetail_Tbl.Select(Item.ID);
                    dgrFactorDetail.ItemsSource = FactorDetails;
                }
            }
        }

        /// <summary>
        /// Numbers detail rows from 1 in the row header, taken from the row's index so the number
        /// matches its position.
        /// </summary>
        private void dgrFactorDetail_LoadingRow(object sender, DataGridRowEventArgs e)
        {
            e.Row.Header = ((e.Row.GetIndex() + 1)).ToString();
        }

        private void btnFilter_Click(object sender, RoutedEventArgs e)
        {
            Filter();
        }

        /// <summary>
        /// Builds the filter string one clause at a time; Anded records whether a clause is already
        /// present, so " AND " is written only between clauses. For example, seller 5 and customer
        /// 8 give "Factor_Tbl.SellerID = 5 AND Factor_Tbl.CustomerID = 8".
        /// </summary>
        private void Filter()
        {
            try
            {
                var Anded = false;

                var Filter = "";

                if (!String.IsNullOrEmpty(tbxFactorNo.Text))
                {
                    if (Anded == true)
                    {
                        Filter += " AND ";
                    }

                    // Unlike the other numeric fields, the invoice number is placed inside quotes.
                    Filter += String.Format("Factor_Tbl.FactorNo = '{0}'", tbxFactorNo.Number);
                    Anded = true;
                }

                if (cbxSeller.SelectedItem != null && ((int)cbxSeller.SelectedValue) > 0)
                {
                    if (Anded == true)
                    {
                        Filter += " AND ";
                    }

                    Filter += String.Format("Factor_Tbl.SellerID = {0}", ((int)cbxSeller.SelectedValue));
                    Anded = true;
                }

                if (cbxCustomer.SelectedItem != null && ((int)cbxCustomer.SelectedValue) > 0)
                {
                    if (Anded == true)
                    {
                        Filter += " AND ";
                    }

                    Filter += String.Format("Factor_Tbl.CustomerID = {0}", ((int)cbxCustomer.SelectedValue));
                    Anded = true;
                }

                if (cbxGoods.SelectedItem != null && ((int)cbxGoods.SelectedValue) > 0)
                {
                    if (Anded == true)
                    {
                        Filter += " AND ";
                    }

                    // This is the only clause on a FactorDetail_Tbl column rather than a
                    // Factor_Tbl one.
                    Filter += String.Format("FactorDetail_Tbl.GoodsID = {0}", ((int)cbxGoods.SelectedValue));
                    Anded = true;
                }

                // Both dates set give a BETWEEN range, inclusive at both ends; only a start date
                // or only an end date gives an exact match on that one date. Single quotes in the
                // date text are doubled before it is wrapped in quotes.
                if (!String.IsNullOrEmpty(tbxBegDate.DateString))
                {
                    if (Anded == true)
                    {
                        Filter += " AND ";
                    }

                    if (!String.IsNullOrEmpty(tbxEndDate.DateString))
                    {
                        Filter += "(" + "Factor_Tbl.DateStr BETWEEN '" + tbxBegDate.DateString.Replace("'", "''") + "' AND '" + tbxEndDate.DateString.Replace("'", "''") + "'" + ")";
                    }
                    else
                    {
                        Filter += "Factor_Tbl.DateStr = " + "'" + tbxBegDate.DateString.Replace("'", "''") + "'";
                    }
                    Anded = true;
                }
                else if (!String.IsNullOrEmpty(tbxEndDate.DateString))
                {
                    if (Anded == true)
                    {
                        Filter += " AND ";
                    }

                    Filter += "Factor_Tbl.DateStr = " + "'" + tbxEndDate.DateString.Replace("'", "''") + "'";
                    Anded = true;
                }

                if (cbxStatus.SelectedItem != null)
                {
                    // -10 is the Tag of the "all" item, so only a chosen status above -10 adds a
                    // clause; the result filter below works the same way.
                    var Status = -10;
                    Int32.TryParse((cbxStatus.SelectedItem as ComboBoxItem).Tag?.ToString(), out Status);
                    if (Status > -10)
                    {
                        if (Anded == true)
                        {
                            Filter += " AND ";
                        }

                        Filter += String.Format("Factor_Tbl.Subject = {0}", Status);
                        Anded = true;
                    }
                }

                if (cbxResult.SelectedItem != null)
                {
                    var Result = -10;
                    Int32.TryParse((cbxResult.SelectedItem as ComboBoxItem).Tag?.ToString(), out Result);
                    if (Result > -10)
                    {
                        if (Anded == true)
                        {
                            Filter += " AND ";
                        }

                        Filter += String.Format("Factor_Tbl.Result = {0}", Result);
                        Anded = true;
                    }
                }

                if (!String.IsNullOrEmpty(tbxFiscalYear.Text))
                {
                    if (Anded == true)
                    {
                        Filter += " AND ";
                    }

                    // The fiscal-year clause is the last one, so Anded is not set after it.
                    Filter += String.Format("Factor_Tbl.FiscalYear = {0}", tbxFiscalYear.Number);
                }

                var Data = new List<Factor_Tbl>();
                // An empty string means no control was filled in, and the unfiltered query is
                // used.
                if (String.IsNullOrEmpty(Filter))
                {
                    Data = Factor_Tbl.SelectAll();
                }
                else
                {
                    Data = Factor_Tbl.SelectAll(Filter);
                }

                // With no page size, every row falls on page 1. Otherwise the full result is
                // loaded and the page is cut in memory: page 3 at 20 rows per page skips 40 rows
                // and shows rows 41 to 60.
                var RowPerPage = pgxPaging.RowPerPage.HasValue ? pgxPaging.RowPerPage.Value : 99999999;

                // The pager gets the full count so it can work out how many pages there are.
                pgxPaging.TotalCount = Data.Count;

                // Clearing the source first makes the grid drop its old rows, so
                // dgrFactor_LoadingRow runs again for every row of the new page.
                dgrFactor.ItemsSource = null;
                dgrFactor.ItemsSource = Data.Skip((pgxPaging.PageNumber - 1) * RowPerPage).Take(RowPerPage);
            }
            catch (Exception ex)
            {
                MeltaTor.ErrorHandler.ErrorHandle(ex, true);
            }
        }

        /// <summary>
        /// Returns every control to its empty or "all" state, then queries again.
        /// </summary>
        private void btnRemoveFilter_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                cbxCustomer.SelectedIndex = 0;
                cbxSeller.SelectedIndex = 0;
                cbxGoods.SelectedIndex = 0;
                cbxResult.SelectedIndex = 0;
                cbxStatus.SelectedIndex = 0;

                tbxBegDate.DateString = null;
                tbxEndDate.DateString = null;
                tbxFactorNo.Text = null;
                tbxFiscalYear.Text = null;

                Filter();
            }
            catch (Exception ex)
            {
                MeltaTor.ErrorHandler.ErrorHandle(ex, true);
            }
        }

        /// <summary>
        /// Both pager events re-run the whole query, since paging happens inside Filter after
        /// loading.
        /// </summary>
        private void pgxPaging_PageChanged(object sender, RoutedEventArgs e)
        {
            Filter();
        }

        private void pgxPaging_PageCountChanged(object sender, RoutedEventArgs e)
        {
            Filter();
        }

        /// <summary>
        /// Consecutive rows with the same invoice number share a colour, and the colour switches
        /// between LightGray and WhiteSmoke when the number changes. The brush is stored in the
        /// item's BackColor, so a row loaded again keeps its colour instead of being recoloured
        /// from the current banding state. For example, numbers 7, 7, 9 in that order get
        /// LightGray, LightGray, WhiteSmoke, because ChangeColor starts false and flips to true on
        /// the first group.
        /// </summary>
        private void dgrFactor_LoadingRow(object sender, DataGridRowEventArgs e)
        {
            var Item = e.Row.Item as Factor_Tbl;
            if (Item != null)
            {
                if (Item.FactorNo != PreFactorNo)
                {
                    if (Item.BackColor == null)
                    {
                        PreFactorNo = Item.FactorNo;
                        ChangeColor = !ChangeColor;

                        if (ChangeColor)
                        {
                            PreColor = Brushes.LightGray;
                        }
                        else
                        {
                            PreColor = Brushes.WhiteSmoke;
                        }

                        Item.BackColor = PreColor;
                    }
                }
                else
                {
                    // A row that continues the current group takes the group's brush unless it
                    // already has one.
                    if (Item.BackColor == null)
                    {
                        Item.BackColor = PreColor;
                    }
                }

                e.Row.Background = Item.BackColor;
            }
        }

        /// <summary>
        /// Acts on the grid's selected invoice. In close-only mode the window simply closes.
        /// Otherwise the invoice editor opens as a modal child for that number, and RefreshData
        /// afterwards reloads the lists and invoices so the edits show.
        /// </summary>
        private void btnFactorEdit_Click(object sender, RoutedEventArgs e)
        {
            var Item = dgrFactor.SelectedItem as Factor_Tbl;
            if (Item != null)
            {
                if (FromFactorFrm)
                {
                    Close();
                }
                else
                {
                    var Factor = new FactorFrm()
                    {
                        InputFactorNo = Item.FactorNo,
                        Owner = this
                    };
                    Factor.ShowDialog();
                    RefreshData();
                }
            }
        }
    }
}
