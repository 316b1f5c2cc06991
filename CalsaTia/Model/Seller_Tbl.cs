/*
 * Holds a seller row: identity numbers, contact details and key strings. Every method passes the
 * whole object or its ID to MeltaTor.AccessDB. SearchName gives one text for matching the seller
 * by name or national ID.
 */
using System.Collections.Generic;

namespace CalsaTia.Model
{
    public class Seller_Tbl
    {
        public int ID { get; set; }
        public string Name { get; set; }
        public string EconomicalNo { get; set; }
        public string NationalID { get; set; }
        public string RegistrationNo { get; set; }
        public string UniqueID { get; set; }
        public string PostalCode { get; set; }
        public string PhoneNo { get; set; }
        public string FaxNo { get; set; }
        public string Address { get; set; }
        public string Province { get; set; }
        public string City { get; set; }

        /// <summary>
        /// These strings are saved and loaded with the rest of the row by InsertCommand and
        /// UpdateCommand.
        /// </summary>
        public string CSR { get; set; }
        public string PrivateKey { get; set; }
        public string PublicKey { get; set; }
        public string Description { get; set; }


        #region "BINDING SOURCES"
        /// <summary>
        /// Joins name and national ID with a space, so either one can be matched in a search.
        /// </summary>
        public string SearchName { get => Name + " " + NationalID; }
        #endregion

        public static List<Seller_Tbl> SelectAll()
        {
            return MeltaTor.AccessDB.SelectAll<Seller_Tbl>();
        }

        public static bool Insert(Seller_Tbl obj)
        {
            return MeltaTor.AccessDB.InsertCommand(obj);
        }

        public static bool Update(Seller_Tbl obj)
        {
            return MeltaTor.AccessDB.UpdateCommand(obj);
        }

        /// <summary>
        /// Factor_Tbl.SelectBySellerID tells whether an invoice still refers to the seller;
        /// invoices whose seller is gone drop out of the inner-joined invoice queries.
        /// </summary>
        public static bool Delete(int ID)
        {
            return MeltaTor.AccessDB.DeleteCommand<Seller_Tbl>(ID);
        }

        public static int GetCount()
        {
            return MeltaTor.AccessDB.GetTableRowsCount<Seller_Tbl>();
        }
    }

}
