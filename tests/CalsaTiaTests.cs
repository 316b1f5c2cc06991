/*
 * Tests for the CalsaTia model, the tax-service calls and the import helpers, each run on a new
 * database that Database.Create builds in a unique temp folder. DatabaseTest sets the AccessDB
 * connection to that file. It provides a sample seller, customer and goods, plus SaveParties,
 * which inserts them and reads back their IDs. SaveInvoice inserts an invoice header, reads back
 * its ID, stamps that ID on each line and inserts the lines as one DataTable. Order matters: the
 * parties need their IDs before an invoice refers to them, and the header needs its ID before its
 * lines are written. ModelTests cover settings, CRUD, line arithmetic, joins and the working-list
 * filter. TaxTests send invoices and inquire by reference, and ImportTests read and write Excel
 * workbooks and read the tables of an Access file.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using CalsaTia.Model;
using CalsaTia.Sources;
using MeltaTor;
using Newtonsoft.Json;
using Xunit;

namespace Tests
{
    /// <summary>
    /// A new database made from the program's schema in a temp folder, as the start makes it.
    /// </summary>
    [Collection("AccessDB")]
    public abstract class DatabaseTest : IDisposable
    {
        /// <summary>
        /// Each test instance gets its own folder, so every test starts from an untouched database.
        /// </summary>
        protected readonly string Folder = Path.Combine(Path.GetTempPath(), "calsatia-" + Guid.NewGuid().ToString("N"));
        protected string DatabasePath => Path.Combine(Folder, "CalsaTia.mdb");

        protected DatabaseTest()
        {
            Directory.CreateDirectory(Folder);
            // The connection uses the same file name in Folder that Database.Create builds at
            // DatabasePath.
            AccessDB.SetConnectionString("secret", "CalsaTia.mdb", false, Folder);
            Assert.True(Database.Create(DatabasePath, "secret"));
        }

        /// <summary>
        /// Removes the database together with any workbook written into Folder.
        /// </summary>
        public void Dispose() => Directory.Delete(Folder, true);

        /// <summary>
        /// The seller's UniqueID is what TaxTests expect at the start of a sent invoice's TaxID.
        /// </summary>
        protected static Seller_Tbl NewSeller() => new Seller_Tbl { Name = "Shop", NationalID = "10101010101", UniqueID = "A11A1B", PrivateKey = "key" };
        protected static Customer_Tbl NewCustomer() => new Customer_Tbl { Type = 1, Name = "Ann", NationalID = "20202020202", PostalCode = "1234567890" };
        /// <summary>
        /// UnitID 1 points at the first unit a new database holds. Reads of the goods then give
        /// that unit's code through a join.
        /// </summary>
        protected static Goods_Tbl NewGoods() => new Goods_Tbl { Code = "G1", Name = "Pen", UniqueID = "2720000000011", Price = 1500, ValueRate = 9m, UnitID = 1 };

        /// <summary>
        /// Saves an invoice with its lines as FactorFrm saves it: the header, its new ID, then the
        /// lines as one table.
        /// </summary>
        protected static Factor_Tbl SaveInvoice(Seller_Tbl seller, Customer_Tbl customer, List<FactorDetail_Tbl> lines, int subject = 1, int parentID = 0)
        {
            // Header totals are sums over the lines: NetFee into TotalAmount, DiscountAmount into
            // TotalDiscount, Fee into TotalAmountBeforeDiscount, TaxRate into TotalTaxAmount and
            // TaxVop into TotalTaxShare. With no lines every total is 0.
            var factor = new Factor_Tbl
            {
                SellerID = seller.ID, CustomerID = customer.ID, DateStr = PersianDate.MiladyToShamsi(DateTime.Now), FactorNo = "1001",
                Type = 1, Pattern = 1, Subject = subject, PaymentType = 1, ParentID = parentID, Result = (int)FactorResultEnum.NoSend,
                TotalAmount = lines.Sum(l => l.NetFee), TotalDiscount = lines.Sum(l => l.DiscountAmount),
                TotalAmountBeforeDiscount = lines.Sum(l => l.Fee), TotalTaxAmount = lines.Sum(l => l.TaxRate), TotalTaxShare = lines.Sum(l => l.TaxVop)
            };
            // Insert does not give the ID back, so it is read with GetLastID straight after.
            Assert.True(Factor_Tbl.Insert(factor));
            factor.ID = AccessDB.GetLastID<Factor_Tbl>();
            // Each line needs the header's ID before it is written, or it would not belong to this
            // invoice.
            lines.ForEach(l => l.FactorID = factor.ID);
            // Tests also call this with an empty list of lines and still expect true.
            Assert.True(AccessDB.InsertDataTable(Utils.ToDataTable(lines)));
            return factor;
        }

        protected (Seller_Tbl, Customer_Tbl, Goods_Tbl) SaveParties()
        {
            var seller = NewSeller();
            var customer = NewCustomer();
            var goods = NewGoods();
            Seller_Tbl.Insert(seller);
            Customer_Tbl.Insert(customer);
            Goods_Tbl.Insert(goods);
            // The three tables are counted separately, so reading each table's last ID after all
            // three inserts still gives each new row's own ID.
            seller.ID = AccessDB.GetLastID<Seller_Tbl>();
            customer.ID = AccessDB.GetLastID<Customer_Tbl>();
            goods.ID = AccessDB.GetLastID<Goods_Tbl>();
            return (seller, customer, goods);
        }
    }

    public class ModelTests : DatabaseTest
    {
        [Fact]
        public void ANewDatabaseHasTheSettingsRowAndUnits()
        {
            // A new database holds one settings row with these default credentials.
            var settings = Settings_Tbl.Select();
            Assert.Equal("admin", settings.AppUsername);
            Assert.Equal("1", settings.AppPassword);
            Assert.Equal("عدد", Unit_Tbl.SelectAll().First().Name);
            Assert.Equal(1, Unit_Tbl.SelectAll().First().ID);
        }

        [Fact]
        public void ChangesThePassword()
        {
            var settings = Settings_Tbl.Select();
            settings.AppUsername = "boss";
            settings.AppPassword = "s3cret";
            Assert.True(Settings_Tbl.Update(settings));
            Assert.Equal("s3cret", Settings_Tbl.Select().AppPassword);
            Assert.Equal("boss", Settings_Tbl.Select().AppUsername);
        }

        [Fact]
        public void KeepsCustomersSellersGoodsAndUnits()
        {
            var (seller, customer, goods) = SaveParties();
            Assert.True(Unit_Tbl.Insert(new Unit_Tbl { Row = 9, Code = "999", Name = "Box" }));

            customer.City = "Tabriz";
            Assert.True(Customer_Tbl.Update(customer));
            Assert.Equal("Tabriz", Customer_Tbl.SelectAll().Single().City);
            Assert.Equal("Shop", Seller_Tbl.SelectAll().Single().Name);
            var read = Goods_Tbl.SelectAll().Single();
            Assert.Equal(9m, read.ValueRate);
            // The goods row stores only UnitID. UnitCode comes from the joined unit row for ID 1.
            Assert.Equal("1627", read.UnitCode);
            Assert.Equal(1, Goods_Tbl.GetCount());
            Assert.Contains(Unit_Tbl.SelectAll(), u => u.Name == "Box");

            Assert.True(Goods_Tbl.Delete(goods.ID));
            Assert.True(Seller_Tbl.Delete(seller.ID));
            Assert.True(Customer_Tbl.Delete(customer.ID));
            Assert.Equal(0, Goods_Tbl.GetCount() + Seller_Tbl.GetCount() + Customer_Tbl.GetCount());
        }

        [Fact]
        public void LineAmounts()
        {
            // 9.5% of 1001 × 1 is 95.095, and TaxRate comes out as the whole number 95.
            var line = new FactorDetail_Tbl { GoodsPrice = 1001, GoodsCount = 1, DiscountAmount = 0, GoodsValueRate = 9.5m };
            Assert.Equal(95, line.TaxRate);
            // Fee = 1500 × 4 = 6000, FeeDiscount = 6000 − 1000 = 5000, TaxRate = 9% of 5000 = 450,
            // and NetFee = 5000 + 450 = 5450.
            line = new FactorDetail_Tbl { GoodsPrice = 1500, GoodsCount = 4, DiscountAmount = 1000, GoodsValueRate = 9m };
            Assert.Equal(6000, line.Fee);
            Assert.Equal(5000, line.FeeDiscount);
            Assert.Equal(450, line.TaxRate);
            Assert.Equal(5450, line.NetFee);
            // TotalAmountAfterDiscount = 100000 − 5000 = 95000.
            Assert.Equal(95000, new Factor_Tbl { TotalAmountBeforeDiscount = 100000, TotalDiscount = 5000 }.TotalAmountAfterDiscount);
        }

        [Fact]
        public void SavesAnInvoiceWithItsLinesAndJoins()
        {
            var (seller, customer, goods) = SaveParties();
            var factor = SaveInvoice(seller, customer, new List<FactorDetail_Tbl> { new FactorDetail_Tbl { GoodsID = goods.ID, GoodsPrice = 1500, GoodsCount = 4, DiscountAmount = 1000, GoodsValueRate = 9m } });

            // The lines come back joined to their goods and unit, which fills GoodsName and
            // GoodsUnitCode.
            var line = FactorDetail_Tbl.Select(factor.ID).Single();
            Assert.Equal("Pen", line.GoodsName);
            Assert.Equal("1627", line.GoodsUnitCode);
            Assert.Equal(5450, line.NetFee);
            var listed = Factor_Tbl.SelectAll().Single();
            Assert.Equal("Shop", listed.SellerName);
            Assert.Equal("Ann", listed.CustomerName);
            Assert.Equal(5450, listed.TotalAmount);
            // SelectAll takes a where condition with a table-qualified column name.
            Assert.Single(Factor_Tbl.SelectAll("Factor_Tbl.Subject = 1"));
            Assert.Equal(factor.ID, Factor_Tbl.GetById(factor.ID).ID);
        }

        [Fact]
        public void OldSuccessfulInvoicesDropOutOfTheWorkingList()
        {
            var (seller, customer, goods) = SaveParties();
            var old = SaveInvoice(seller, customer, new List<FactorDetail_Tbl>());
            // The old invoice is moved 60 days back and marked NoError.
            old.DateStr = PersianDate.MiladyToShamsi(DateTime.Now.AddDays(-60));
            old.Result = (int)FactorResultEnum.NoError;
            Assert.True(Factor_Tbl.Update(old));
            var recent = SaveInvoice(seller, customer, new List<FactorDetail_Tbl>());
            recent.Result = (int)FactorResultEnum.NoError;
            // The recent invoice keeps today's date and gets NoError through UpdateResult.
            Factor_Tbl.UpdateResult(recent);
            var failed = SaveInvoice(seller, customer, new List<FactorDetail_Tbl>());
            // The failed invoice shares the old date but has HasError.
            failed.DateStr = old.DateStr;
            failed.Result = (int)FactorResultEnum.HasError;
            Factor_Tbl.Update(failed);

            // The old successful invoice drops out, while the failed one stays despite its age.
            // The failed invoice is dated 60 days back and comes before the recent one even though
            // its ID is higher.
            Assert.Equal(new[] { failed.ID, recent.ID }, Factor_Tbl.SelectAllWithOrderBy().Select(f => f.ID));
        }

        [Fact]
        public void ACancellationInTheChainIsSeenBySubject()
        {
            var (seller, customer, _) = SaveParties();
            var main = SaveInvoice(seller, customer, new List<FactorDetail_Tbl>());
            // A child invoice linked to main through ParentID, with the Deportation subject.
            SaveInvoice(seller, customer, new List<FactorDetail_Tbl>(), (int)FactorSubjectEnum.Deportation, main.ID);

            var children = Factor_Tbl.SelectByParentID(main.ID);
            // 3 is the value the test expects for the Deportation subject.
            Assert.Contains(children, p => p.Subject == 3);
            main.Subject = (int)FactorSubjectEnum.Correction;
            Assert.True(Factor_Tbl.UpdateSubject(main));
            // UpdateSubject stores Correction, which reads back as 2.
            Assert.Equal(2, Factor_Tbl.GetById(main.ID).Subject);
        }
    }

    public class TaxTests : DatabaseTest
    {
        /// <summary>
        /// Looks up the sent invoice by its reference number and the seller's UniqueID, expects
        /// exactly one reply, and reads its Data JSON into JsonResponse.
        /// </summary>
        static JsonResponse Inquire(Factor_Tbl factor, Seller_Tbl seller)
        {
            var reply = TaxLib.InquiryByReferenceID(factor.ReferenceNumber, seller.UniqueID).Single();
            return JsonConvert.DeserializeObject<JsonResponse>(reply.Data.ToString());
        }

        /// <summary>
        /// Takes the first result of the send and requires it to have no error code. It then marks
        /// the invoice as sent, keeps the Uid and ReferenceNumber the service returned, and stores
        /// them with UpdateSend, which Inquire needs afterwards.
        /// </summary>
        static void Record(Factor_Tbl factor, TaxCollectData.Library.Dto.HttpResponse<TaxCollectData.Library.Dto.Transfer.AsyncResponseModel> response)
        {
            var data = response.Body.Result.First();
            Assert.Null(data.ErrorCode);
            factor.Result = (int)FactorResultEnum.SendSuccessfully;
            factor.UID = data.Uid;
            factor.ReferenceNumber = data.ReferenceNumber;
            Assert.True(Factor_Tbl.UpdateSend(factor));
        }

        [Fact]
        public void SendsAnInvoiceAndInquiresByReference()
        {
            var (seller, customer, goods) = SaveParties();
            var factor = SaveInvoice(seller, customer, new List<FactorDetail_Tbl> { new FactorDetail_Tbl { GoodsID = goods.ID, GoodsPrice = 1500, GoodsCount = 4, DiscountAmount = 1000, GoodsValueRate = 9m } });

            // TaxLib.Init, with the seller's ID and key, comes before any send.
            TaxLib.Init(seller.UniqueID, seller.PrivateKey);
            Record(factor, TaxLib.SendInvoices(seller, customer, factor, FactorDetail_Tbl.Select(factor.ID)));

            var saved = Factor_Tbl.GetById(factor.ID);
            // 2 is the stored value of SendSuccessfully, which Record set.
            Assert.Equal(2, saved.Result);
            // SaveInvoice never set TaxID, yet after the recorded send it starts with the seller's
            // UniqueID.
            Assert.StartsWith(seller.UniqueID, saved.TaxID);
            Assert.Equal(factor.ReferenceNumber, saved.ReferenceNumber);
            var answer = Inquire(saved, seller);
            Assert.True(answer.success);
            Assert.Empty(answer.error);
        }

        [Fact]
        public void TheServiceReportsWhatItFindsWrong()
        {
            var (seller, customer, goods) = SaveParties();
            var factor = SaveInvoice(seller, customer, new List<FactorDetail_Tbl> { new FactorDetail_Tbl { GoodsID = goods.ID, GoodsPrice = 1500, GoodsCount = 2, GoodsValueRate = 9m } });
            var lines = FactorDetail_Tbl.Select(factor.ID);
            // The unit code is removed and the total pushed off by 1 after the lines were read.
            // The send is still accepted, and the inquiry reports the two problems by these codes,
            // in this order.
            lines[0].GoodsUnitCode = null;
            factor.TotalAmount += 1;

            TaxLib.Init(seller.UniqueID, seller.PrivateKey);
            Record(factor, TaxLib.SendInvoices(seller, customer, factor, lines));
            var answer = Inquire(factor, seller);
            Assert.False(answer.success);
            Assert.Equal(new[] { "mu", "tbill" }, answer.error.Select(e => e.code));
            // An unknown reference gives an empty list rather than throwing.
            Assert.Empty(TaxLib.InquiryByReferenceID("no-such-reference", seller.UniqueID));
        }

        [Fact]
        public void ABadDateStopsTheSend()
        {
            var (seller, customer, _) = SaveParties();
            TaxLib.Init(seller.UniqueID, seller.PrivateKey);
            // An invoice with an empty date string makes SendInvoices throw before it sends
            // anything.
            var factor = new Factor_Tbl { Subject = 1, DateStr = "" };
            Assert.Throws<InvalidOperationException>(() => TaxLib.SendInvoices(seller, customer, factor, new List<FactorDetail_Tbl>()));
        }
    }

    public class ImportTests : DatabaseTest
    {
        public class Row
        {
            public string Name { get; set; }
            public string City { get; set; }
        }

        [Fact]
        public void WritesAndReadsAWorkbook()
        {
            var table = new DataTable();
            table.Columns.Add("Name");
            table.Columns.Add("City");
            table.Rows.Add("Ann", "Tabriz");
            // The second row has a DBNull city, which the later mapping turns into an empty
            // string.
            table.Rows.Add("Bob", DBNull.Value);
            var path = Path.Combine(Folder, "people.xlsx");
            var file = new ExcelFile { Path = path };
            file.ExcelSheets.Add(new ExcelSheet { Name = "My People", Content = table });
            Assert.Equal(Excel.RertunValues.ExportSuccessfully, Excel.Export(file));

            var read = new ExcelFile { Path = path };
            // GetSchema fills in only the sheet names. Import then fills each sheet's Content, and
            // both write back through ref.
            Assert.Equal(Excel.RertunValues.Successfully, Excel.GetSchema(ref read));
            Assert.Equal("My People", read.ExcelSheets.Single().Name);
            Assert.Equal(Excel.RertunValues.ImportSuccessfully, Excel.Import(ref read));
            var content = read.ExcelSheets.Single().Content;
            Assert.Equal("Tabriz", content.Rows[0]["City"]);

            // The template's property values name the source columns. "[Name]" in brackets and a
            // plain "City" both reach their columns, and the empty cell comes back as "".
            var rows = Excel.CreateListForImport(new Row { Name = "[Name]", City = "City" }, content);
            Assert.Equal(new[] { "Ann", "Bob" }, rows.Select(r => r.Name));
            Assert.Equal("", rows[1].City);
        }

        [Fact]
        public void ExportsAListUnderTheTemplatesHeaders()
        {
            var user = Guid.NewGuid();
            var folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "UserFolders", user.ToString());
            try
            {
                // Template values give the headers. Name is written under "Full name", and City,
                // with "0", is left out of the sheet. The file goes under the application folder
                // in UserFolders/<user>/export with a name starting "grid".
                var result = Excel.CreateFileForExport(new Row { Name = "Full name", City = "0" }, new List<Row> { new Row { Name = "Ann", City = "Tabriz" } }, "grid", user);
                Assert.StartsWith(Path.Combine(folder, "export", "grid"), result);
                var written = new ExcelFile { Path = result };
                Excel.GetSchema(ref written);
                Excel.Import(ref written);
                var content = written.ExcelSheets.Single().Content;
                Assert.Equal(new[] { "Full name" }, content.Columns.Cast<DataColumn>().Select(c => c.ColumnName));
                Assert.Equal("Ann", content.Rows[0][0]);
            }
            finally
            {
                // The user folder is outside Folder, so Dispose would not remove it.
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void AMissingFileIsReported()
        {
            var excel = new ExcelFile { Path = Path.Combine(Folder, "none.xlsx") };
            // Both readers report a missing path as FileNotFound rather than throwing.
            Assert.Equal(Excel.RertunValues.FileNotFound, Excel.GetSchema(ref excel));
            var access = new AccessFile { Path = Path.Combine(Folder, "none.mdb") };
            Assert.Equal(Access.RertunValues.FileNotFound, Access.GetSchema(ref access));
        }

        [Fact]
        public void ReadsTheTablesOfADatabaseFile()
        {
            var (seller, customer, goods) = SaveParties();
            // A table name with a space, written in brackets, checks that the schema reader keeps
            // such names.
            Assert.True(AccessDB.ExecuteCommand("CREATE TABLE [Old Goods] (ID COUNTER PRIMARY KEY, Name Text(50))"));
            var file = new AccessFile { Path = DatabasePath };
            Assert.Equal(Access.RertunValues.Successfully, Access.GetSchema(ref file));
            var goodsTable = file.AccessTables.Single(t => t.Name == "Goods_Tbl");
            // Columns is a comma-joined list of column names in table order.
            Assert.StartsWith("ID,Code,Name", goodsTable.Columns);
            Assert.Equal("ID,Name", file.AccessTables.Single(t => t.Name == "Old Goods").Columns);

            // Only the tables left in the list are imported, and a Condition filters that table's
            // rows.
            file.AccessTables.RemoveAll(t => t.Name != "Unit_Tbl" && t.Name != "Old Goods");
            file.AccessTables.Single(t => t.Name == "Unit_Tbl").Condition = "Code = '164'";
            Assert.Equal(Access.RertunValues.Successfully, Access.Import(ref file));
            Assert.Equal("کیلوگرم", file.AccessTables.Single(t => t.Name == "Unit_Tbl").Content.Rows.Cast<DataRow>().Single()["Name"]);
            file.AccessTables.RemoveAll(t => t.Name != "Unit_Tbl");

            // A condition on a column that does not exist makes Import return ReadingError.
            file.AccessTables[0].Condition = "NoSuchColumn = 1";
            Assert.Equal(Access.RertunValues.ReadingError, Access.Import(ref file));
        }
    }
}
