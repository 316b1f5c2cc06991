/*
 * Holds an invoice header: seller, customer, dates, totals and the codes for subject and
 * submission result. Computed properties turn the Subject and Result codes into Persian labels and
 * brushes for the grid. The static queries join Seller_Tbl and Customer_Tbl to fill SellerName and
 * CustomerName, and some also join FactorDetail_Tbl. Writes go through MeltaTor.AccessDB, either
 * as whole objects or as SQL strings built here.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;

namespace CalsaTia.Model
{
    public class Factor_Tbl
    {
        public int ID { get; set; }
        public int SellerID { get; set; }
        public int CustomerID { get; set; }
        public string DateStr { get; set; }
        public string FactorNo { get; set; }
        public string UID { get; set; }
        public string TaxID { get; set; }
        public string ReferenceNumber { get; set; }


        public long TotalAmount { get; set; }
        public long TotalDiscount { get; set; }
        public long TotalAmountBeforeDiscount { get; set; }
        public long TotalTaxAmount { get; set; }
        public long TotalTaxShare { get; set; }

        /// <summary>
        /// The submission code read by ResultName and ResultColor: -2, -1, 1, 2 and 3 have a label,
        /// and any other value gets an empty label and a transparent brush.
        /// </summary>
        public int Result { get; set; }
        public int Type { get; set; }
        public int Pattern { get; set; }
        /// <summary>
        /// Codes 1 to 4 drive StatusName and StatusColor.
        /// </summary>
        public int Subject { get; set; }
        public int PaymentType { get; set; }

        public int ImportNumber { get; set; }
        public int FiscalYear { get; set; }
        public string TimeStr { get; set; }
        /// <summary>
        /// SelectByParentID finds the rows whose ParentID equals a given invoice ID.
        /// </summary>
        public int ParentID { get; set; }

        public Brush BackColor { get; set; }

        /// <summary>
        /// Filled only by the joined select queries and empty after a plain row read.
        /// </summary>
        public string SellerName { get; set; }
        public string CustomerName { get; set; }

        /// <summary>
        /// These customer fields match the import column names in Importer.Init, so spreadsheet
        /// values can land on them.
        /// </summary>
        public string CustomerNationalID { get; set; }
        public string CustomerEconomicalCode { get; set; }
        public string CustomerPostalCode { get; set; }
        public int CustomerType { get; set; }

        public Factor_Tbl()
        {

        }

        /// <summary>
        /// Derived total, e.g. 100000 before discount less 5000 discount gives 95000.
        /// </summary>
        public long TotalAmountAfterDiscount { get => TotalAmountBeforeDiscount - TotalDiscount; }

        /// <summary>
        /// Returns the label for Subject 1 to 4, and an empty string for any other code.
        /// </summary>
        public string StatusName
        {
            get
            {
                switch (Subject)
                {
                    case (int)FactorSubjectEnum.Main: return "اصلی";
                    case (int)FactorSubjectEnum.Correction: return "اصلاحی";
                    case (int)FactorSubjectEnum.Deportation: return "ابطالی";
                    case (int)FactorSubjectEnum.ReturnOfSale: return "برگشت از فروش";
                    default: return "";
                }
            }
        }

        /// <summary>
        /// An unknown Subject gets OrangeRed, unlike ResultColor, which falls back to Transparent.
        /// </summary>
        public Brush StatusColor
        {
            get
            {
                switch (Subject)
                {
                    case (int)FactorSubjectEnum.Main: return Brushes.LightGreen;
                    case (int)FactorSubjectEnum.Correction: return Brushes.SkyBlue;
                    case (int)FactorSubjectEnum.Deportation: return Brushes.IndianRed;
                    case (int)FactorSubjectEnum.ReturnOfSale: return Brushes.Purple;
                    default: return Brushes.OrangeRed;
                }
            }
        }

        public Brush ResultColor
        {
            get
            {
                switch (Result)
                {
                    case (int)FactorResultEnum.HasError: return Brushes.IndianRed;
                    case (int)FactorResultEnum.HasWarnning: return Brushes.Orange;
                    case (int)FactorResultEnum.NoError: return Brushes.LightGreen;
                    case (int)FactorResultEnum.SendSuccessfully: return Brushes.DarkGray;
                    case (int)FactorResultEnum.NoSend: return Brushes.OrangeRed;
                    default: return Brushes.Transparent;
                }
            }
        }

        public string ResultName
        {
            get
            {
                switch (Result)
                {
                    case (int)FactorResultEnum.HasError: return "خطا";
                    case (int)FactorResultEnum.HasWarnning: return "اخطار";
                    case (int)FactorResultEnum.NoError: return "موفق";
                    case (int)FactorResultEnum.SendSuccessfully: return "ارسال شد";
                    case (int)FactorResultEnum.NoSend: return "ارسال نشده";
                    default: return "";
                }
            }
        }


        /// <summary>
        /// Inner joins leave out invoices whose seller or customer row is missing; the newest ID
        /// comes first.
        /// </summary>
        public static List<Factor_Tbl> SelectAll()
        {
            string query = "SELECT Factor_Tbl.*, Seller_Tbl.Name AS SellerName, Customer_Tbl.Name AS CustomerName " +
                           "FROM (Factor_Tbl INNER JOIN Seller_Tbl ON Seller_Tbl.ID = Factor_Tbl.SellerID) INNER JOIN Customer_Tbl ON Customer_Tbl.ID = Factor_Tbl.CustomerID " +
                           "ORDER BY Factor_Tbl.ID DESC";

            return MeltaTor.AccessDB.ExecuteCommand<Factor_Tbl>(query);
        }

        /// <summary>
        /// Converts the date 31 days ago to Persian and keeps the text before the first space.
        /// Successful invoices (Result 1) older than that are hidden, and every other invoice is
        /// kept. The comparison is on text, so it orders correctly only when DateStr and the
        /// converted date share the same zero-padded layout.
        /// </summary>
        public static List<Factor_Tbl> SelectAllWithOrderBy()
        {
            string MonthAgo = MeltaTor.PersianDate.ToPersian(System.DateTime.Now.AddDays(-31)).Split(' ')[0];
            string query = "SELECT Factor_Tbl.*, Seller_Tbl.Name AS SellerName, Customer_Tbl.Name AS CustomerName " +
                           "FROM (Factor_Tbl INNER JOIN Seller_Tbl ON Seller_Tbl.ID = Factor_Tbl.SellerID) INNER JOIN Customer_Tbl ON Customer_Tbl.ID = Factor_Tbl.CustomerID " +
                           "WHERE (Factor_Tbl.DateStr > '" + MonthAgo + "' AND Factor_Tbl.Result = 1) OR Factor_Tbl.Result <> 1 " +
                           "ORDER BY Factor_Tbl.ID DESC, Factor_Tbl.FactorNo";
            return MeltaTor.AccessDB.ExecuteCommand<Factor_Tbl>(query);
        }

        /// <summary>
        /// WhereStr goes in word for word after WHERE, so the caller must pass a valid condition on
        /// the joined tables. The join to FactorDetail_Tbl means an invoice with no lines never
        /// matches, and DISTINCT folds its one row per line back into one row per invoice.
        /// </summary>
        public static List<Factor_Tbl> SelectAll(string WhereStr)
        {
            string query = "SELECT DISTINCT Factor_Tbl.*, Seller_Tbl.Name AS SellerName, Customer_Tbl.Name AS CustomerName " +
                           "FROM ((Factor_Tbl INNER JOIN Seller_Tbl ON Seller_Tbl.ID = Factor_Tbl.SellerID) INNER JOIN Customer_Tbl ON Customer_Tbl.ID = Factor_Tbl.CustomerID) " +
                           "INNER JOIN FactorDetail_Tbl ON FactorDetail_Tbl.FactorID = Factor_Tbl.ID " +
                           "WHERE " + WhereStr +
                           " ORDER BY Factor_Tbl.ID DESC";

            return MeltaTor.AccessDB.ExecuteCommand<Factor_Tbl>(query);
        }

        /// <summary>
        /// Fills only ID, Result and Subject on the returned objects; every other property keeps
        /// its default.
        /// </summary>
        public static List<Factor_Tbl> SelectByParentID(int ParentID)
        {
            string query = string.Format("SELECT ID, Result, Subject FROM Factor_Tbl WHERE ParentID = {0}", ParentID);
            return MeltaTor.AccessDB.ExecuteCommand<Factor_Tbl>(query);
        }

        /// <summary>
        /// Doubling single quotes keeps the value a valid string literal, e.g. O'Neil becomes
        /// 'O''Neil', and null becomes an empty number. As in the filtered SelectAll, invoices
        /// without lines are not returned.
        /// </summary>
        internal static List<Factor_Tbl> SelectByFactorNo(string InputFactorNo)
        {
            string safeFactorNo = (InputFactorNo ?? "").Replace("'", "''");
            string query = "SELECT DISTINCT Factor_Tbl.*, Seller_Tbl.Name AS SellerName, Customer_Tbl.Name AS CustomerName " +
                               "FROM ((Factor_Tbl INNER JOIN Seller_Tbl ON Seller_Tbl.ID = Factor_Tbl.SellerID) INNER JOIN Customer_Tbl ON Customer_Tbl.ID = Factor_Tbl.CustomerID) " +
                               "INNER JOIN FactorDetail_Tbl ON FactorDetail_Tbl.FactorID = Factor_Tbl.ID " +
                               "WHERE Factor_Tbl.FactorNo = '" + safeFactorNo + "'" +
                               " ORDER BY Factor_Tbl.ID DESC";

            return MeltaTor.AccessDB.ExecuteCommand<Factor_Tbl>(query);
        }

        /// <summary>
        /// Changes only the Result column of the row with item.ID and leaves the rest of the row as
        /// it is.
        /// </summary>
        public static bool UpdateResult(Factor_Tbl item)
        {
            return MeltaTor.AccessDB.ExecuteCommand(string.Format("UPDATE Factor_Tbl SET Result = {0} WHERE ID = {1}", item.Result, item.ID));
        }

        /// <summary>
        /// Records a send on the row with item.ID: its Result, UID, ReferenceNumber and TaxID.
        /// </summary>
        public static bool UpdateSend(Factor_Tbl item)
        {
            return MeltaTor.AccessDB.ExecuteParameterCommand("UPDATE Factor_Tbl SET Result = ?, UID = ?, ReferenceNumber = ?, TaxID = ? WHERE ID = ?",
                item.Result, item.UID, item.ReferenceNumber, item.TaxID, item.ID);
        }

        /// <summary>
        /// Changes only the Subject column of the row with item.ID.
        /// </summary>
        public static bool UpdateSubject(Factor_Tbl item)
        {
            return MeltaTor.AccessDB.ExecuteParameterCommand("UPDATE Factor_Tbl SET Subject = ? WHERE ID = ?", item.Subject, item.ID);
        }

        /// <summary>
        /// The invoice with that ID from SelectAll's list, with its seller and customer names;
        /// null when there is none.
        /// </summary>
        public static Factor_Tbl GetById(int ID)
        {
            return SelectAll()?.FirstOrDefault(p => p.ID == ID);
        }

        public static bool Insert(Factor_Tbl obj)
        {
            return MeltaTor.AccessDB.InsertCommand(obj);
        }

        public static bool Update(Factor_Tbl obj)
        {
            return MeltaTor.AccessDB.UpdateCommand(obj);
        }

        /// <summary>
        /// Removes only the header row; FactorDetail_Tbl.DeleteAll removes the lines by FactorID.
        /// </summary>
        public static bool Delete(int ID)
        {
            return MeltaTor.AccessDB.ExecuteCommand(string.Format("DELETE FROM Factor_Tbl WHERE ID = {0}", ID));
        }

        public static int GetCount()
        {
            return MeltaTor.AccessDB.GetTableRowsCount<Factor_Tbl>();
        }

        /// <summary>
        /// Reads at most one ID, so a non-empty list means the customer is still on some invoice.
        /// </summary>
        internal static List<Factor_Tbl> SelectByCustomerID(int CustomerID)
        {
            string query = string.Format("SELECT TOP 1 ID FROM Factor_Tbl WHERE CustomerID = {0}", CustomerID);
            return MeltaTor.AccessDB.ExecuteCommand<Factor_Tbl>(query);
        }

        /// <summary>
        /// Same check as SelectByCustomerID, done for the seller.
        /// </summary>
        internal static List<Factor_Tbl> SelectBySellerID(int SellerID)
        {
            string query = string.Format("SELECT TOP 1 ID FROM Factor_Tbl WHERE SellerID = {0}", SellerID);
            return MeltaTor.AccessDB.ExecuteCommand<Factor_Tbl>(query);
        }
    }

}
