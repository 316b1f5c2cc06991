/*
 * Holds one goods or service row with its price, tax rate and unit. SelectAll joins Unit_Tbl to
 * fill UnitName and UnitCode. The other methods pass whole objects or IDs to MeltaTor.AccessDB.
 */
using System.Collections.Generic;

namespace CalsaTia.Model
{
    public class Goods_Tbl
    {
        public int ID { get; set; }
        public string Code { get; set; }
        public string Name { get; set; }
        public string UniqueID { get; set; }
        public int Price { get; set; }
        public decimal ValueRate { get; set; }
        public int UnitID { get; set; }
        public string Description { get; set; }

        public string UnitCode { get; set; }
        public string UnitName { get; set; }


        #region "BINDING SOURCES"
        /// <summary>
        /// Joins name and code with a space, e.g. "Pen" and "A12" give "Pen A12", so a single text
        /// can be matched when searching.
        /// </summary>
        public string SearchName { get => Name + " " + Code; }
        #endregion

        public static List<Goods_Tbl> SelectAll()
        {
            // The inner join leaves out goods whose UnitID has no matching unit row.
            string query = "SELECT Goods_Tbl.*, Unit_Tbl.Name AS UnitName, Unit_Tbl.Code AS UnitCode " +
                           "FROM Goods_Tbl INNER JOIN Unit_Tbl ON Goods_Tbl.UnitID = Unit_Tbl.ID;";

            return MeltaTor.AccessDB.ExecuteCommand<Goods_Tbl>(query);
        }

        public static bool Insert(Goods_Tbl obj)
        {
            return MeltaTor.AccessDB.InsertCommand(obj);
        }

        public static bool Update(Goods_Tbl obj)
        {
            return MeltaTor.AccessDB.UpdateCommand(obj);
        }

        public static bool Delete(int ID)
        {
            return MeltaTor.AccessDB.DeleteCommand<Goods_Tbl>(ID);
        }

        public static int GetCount()
        {
            return MeltaTor.AccessDB.GetTableRowsCount<Goods_Tbl>();
        }
    }

}
