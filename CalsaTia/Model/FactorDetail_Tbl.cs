/*
 * Holds one invoice line and works out its amounts from price, count, discount and tax rate. The
 * static methods pass rows and SQL to MeltaTor.AccessDB. Select adds the goods name, code, unique
 * ID and unit code from Goods_Tbl and Unit_Tbl, so a line is ready to show or export.
 */
using System.Collections.Generic;

namespace CalsaTia.Model
{
    public class FactorDetail_Tbl
    {
        public int ID { get; set; }
        public int GoodsID { get; set; }
        public int GoodsCount { get; set; }
        public int DiscountAmount { get; set; }
        public int FactorID { get; set; }
        public int GoodsPrice { get; set; }
        public decimal GoodsValueRate { get; set; }

        public string GoodsCode { get; set; }
        public string GoodsName { get; set; }
        public string GoodsUniqueID { get; set; }
        public string GoodsUnitCode { get; set; }

        public int ImportNumber { get; set; }

        /// <summary>
        /// Integer product of price and count, e.g. price 1500 and count 4 give 6000.
        /// </summary>
        public int Fee { get => GoodsPrice * GoodsCount; }
        public int FeeDiscount { get => Fee - DiscountAmount; }
        /// <summary>
        /// Fee after discount times rate over 100, cut toward zero by the long cast, e.g. 5000 at 9
        /// gives 450, and 1001 at 9.5 gives 95.095, stored as 95.
        /// </summary>
        public long TaxRate { get => (long)(FeeDiscount * (GoodsValueRate / 100)); }
        public long TaxVop { get => 0; }
        /// <summary>
        /// Tax plus the discounted fee, e.g. 450 + 5000 = 5450.
        /// </summary>
        public long NetFee { get => TaxRate + FeeDiscount; }


        public static List<FactorDetail_Tbl> SelectAll()
        {
            return MeltaTor.AccessDB.SelectAll<FactorDetail_Tbl>();
        }

        /// <summary>
        /// Inner joins leave out any line whose goods row or that goods item's unit row is missing.
        /// </summary>
        public static List<FactorDetail_Tbl> Select(int FactorID)
        {
            string query = "SELECT FactorDetail_Tbl.*, Goods_Tbl.Name AS GoodsName, Goods_Tbl.Code AS GoodsCode, Goods_Tbl.UniqueID AS GoodsUniqueID, Unit_Tbl.Code AS GoodsUnitCode " +
                           "FROM (FactorDetail_Tbl INNER JOIN Goods_Tbl ON Goods_Tbl.ID = FactorDetail_Tbl.GoodsID) INNER JOIN Unit_Tbl ON Unit_Tbl.ID = Goods_Tbl.UnitID " +
                           string.Format("WHERE FactorDetail_Tbl.FactorID = {0}", FactorID);

            return MeltaTor.AccessDB.ExecuteCommand<FactorDetail_Tbl>(query);
        }

        public static bool Insert(FactorDetail_Tbl obj)
        {
            return MeltaTor.AccessDB.InsertCommand(obj);
        }

        public static bool Update(FactorDetail_Tbl obj)
        {
            return MeltaTor.AccessDB.UpdateCommand(obj);

        }

        public static bool Delete(int ID)
        {
            return MeltaTor.AccessDB.DeleteCommand<FactorDetail_Tbl>(ID);
        }

        /// <summary>
        /// Removes every line of one invoice in a single statement.
        /// </summary>
        public static bool DeleteAll(int FactorID)
        {
            return MeltaTor.AccessDB.ExecuteCommand(string.Format("DELETE FROM FactorDetail_Tbl WHERE FactorID = {0}", FactorID));
        }

        public static int GetCount()
        {
            return MeltaTor.AccessDB.GetTableRowsCount<FactorDetail_Tbl>();
        }

        /// <summary>
        /// Reads at most one row and only its ID, so a non-empty list just means some invoice line
        /// still uses the goods item.
        /// </summary>
        internal static List<FactorDetail_Tbl> SelectByGoodsID(int GoodsID)
        {
            string query = string.Format("SELECT TOP 1 ID FROM FactorDetail_Tbl WHERE GoodsID = {0}", GoodsID);
            return MeltaTor.AccessDB.ExecuteCommand<FactorDetail_Tbl>(query);
        }
    }

}
