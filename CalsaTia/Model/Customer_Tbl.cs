/*
 * Holds a customer row with a type code, identity numbers and contact details. All storage goes
 * through MeltaTor.AccessDB. TypeName turns the type code into a label, and SearchName joins name
 * and national ID for searching.
 */
using System.Collections.Generic;

namespace CalsaTia.Model
{
    public class Customer_Tbl
    {
        public int ID { get; set; }
        /// <summary>
        /// Type 1 and 2 each have a label in TypeName, and any other value falls back to a third
        /// label.
        /// </summary>
        public int Type { get; set; }
        public string Name { get; set; }
        public string EconomicalNo { get; set; }
        public string NationalID { get; set; }
        public string RegistrationNo { get; set; }
        public string Province { get; set; }
        public string City { get; set; }
        public string Address { get; set; }
        public string PostalCode { get; set; }
        public string PhoneNo { get; set; }
        public string FaxNo { get; set; }
        public string Description { get; set; }


        #region "BINDING SOURCES"
        public string TypeName { get { switch (Type) { case 1: return "حقیقی"; case 2: return "حقوقی"; default: return "نامشخص"; } } }
        public string SearchName { get => Name + " " + NationalID; }
        #endregion

        public static List<Customer_Tbl> SelectAll()
        {
            return MeltaTor.AccessDB.SelectAll<Customer_Tbl>();
        }

        public static bool Insert(Customer_Tbl obj)
        {
            return MeltaTor.AccessDB.InsertCommand(obj);
        }

        public static bool Update(Customer_Tbl obj)
        {
            return MeltaTor.AccessDB.UpdateCommand(obj);
        }

        /// <summary>
        /// Factor_Tbl.SelectByCustomerID tells whether an invoice still uses this customer;
        /// invoices with a missing customer drop out of the inner-joined invoice queries.
        /// </summary>
        public static bool Delete(int ID)
        {
            return MeltaTor.AccessDB.DeleteCommand<Customer_Tbl>(ID);
        }

        public static int GetCount()
        {
            return MeltaTor.AccessDB.GetTableRowsCount<Customer_Tbl>();
        }
    }

}
