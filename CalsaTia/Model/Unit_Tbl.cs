/*
 * Holds a measurement unit row with its code and name, and passes all reads and writes to
 * MeltaTor.AccessDB.
 */
using System.Collections.Generic;

namespace CalsaTia.Model
{
    public class Unit_Tbl
    {
        public int ID { get; set; }
        public int Row { get; set; }
        public string Code { get; set; }
        public string Name { get; set; }

        public static List<Unit_Tbl> SelectAll()
        {
            return MeltaTor.AccessDB.SelectAll<Unit_Tbl>();
        }

        public static bool Insert(Unit_Tbl obj)
        {
            return MeltaTor.AccessDB.InsertCommand(obj);
        }

        public static bool Update(Unit_Tbl obj)
        {
            return MeltaTor.AccessDB.UpdateCommand(obj);
        }

        public static bool Delete(int ID)
        {
            // Deleting a unit still used by goods makes those goods drop out of
            // Goods_Tbl.SelectAll, which inner-joins on UnitID.
            return MeltaTor.AccessDB.DeleteCommand<Unit_Tbl>(ID);
        }

        public static int GetCount()
        {
            return MeltaTor.AccessDB.GetTableRowsCount<Unit_Tbl>();
        }
    }

}
