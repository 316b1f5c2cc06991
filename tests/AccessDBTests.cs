/*
 * Tests run the static AccessDB helper against a new Access file that each test builds in its own
 * temp folder. The constructor points AccessDB at that folder and creates a Person table whose
 * columns match the Person class in name and order. Dispose deletes the folder afterwards. The
 * tests check schema reads, inserts and reads mapped by property name, updates and deletes by ID,
 * and backup and restore. They also check the fixed failure values (null, false, 0, -1, empty)
 * that a table with no match in the database gives.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MeltaTor;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Each property matches one column of the Person table by name. Age is nullable so that a
    /// database null can come back as null, and ID is filled by the COUNTER column rather than by
    /// the caller.
    /// </summary>
    public class Person
    {
        public int ID { get; set; }
        public string Name { get; set; }
        public int? Age { get; set; }
        public decimal Salary { get; set; }
        public string Note { get; set; }
    }

    /// <summary>
    /// AccessDB keeps one static connection, so every test that uses it runs in this collection,
    /// one at a time.
    /// </summary>
    [CollectionDefinition("AccessDB", DisableParallelization = true)]
    public class AccessDBCollection { }

    [Collection("AccessDB")]
    public class AccessDBTests : IDisposable
    {
        /// <summary>
        /// xUnit makes a new instance for every test, so every test gets a fresh folder and an
        /// empty database.
        /// </summary>
        readonly string folder = Path.Combine(Path.GetTempPath(), "accessdb-" + Guid.NewGuid().ToString("N"));

        public AccessDBTests()
        {
            Directory.CreateDirectory(folder);
            // Every later AccessDB call goes through this static connection, so it has to be set
            // before the CREATE TABLE below runs.
            AccessDB.SetConnectionString("secret", "test.mdb", false, folder);
            // COUNTER makes ID number rows from 1 upward, and the tests rely on this when they
            // expect IDs 1, 2 and 3.
            Assert.True(AccessDB.ExecuteCommand("CREATE TABLE Person (ID COUNTER PRIMARY KEY, Name Text(50), Age Long, Salary Currency, Note Memo)"));
        }

        /// <summary>
        /// The recursive delete takes the database file and any backup written into the folder with
        /// it.
        /// </summary>
        public void Dispose() => Directory.Delete(folder, true);

        /// <summary>
        /// An expression-bodied property, so every read builds a new object with ID 0. The
        /// leading-zero Note "007" checks that the Memo column keeps it as text.
        /// </summary>
        static Person Ann => new Person { Name = "Ann", Age = 30, Salary = 1500.5m, Note = "007" };

        [Fact]
        public void ReadsTheSchema()
        {
            Assert.Equal(new[] { "ID", "Name", "Age", "Salary", "Note" }, AccessDB.GetTableColumnNames("Person"));
            Assert.Equal(5, AccessDB.GetTableColumnCount("Person"));
            // GetTableColumns gives one row per column, so five columns give five rows.
            Assert.Equal(5, AccessDB.GetTableColumns("Person").Rows.Count);
            Assert.Contains("Person", AccessDB.GetTables().Rows.Cast<System.Data.DataRow>().Select(r => r["TABLE_NAME"].ToString()));
        }

        [Fact]
        public void InsertsAndSelectsRows()
        {
            Assert.True(AccessDB.InsertCommand(Ann));
            var ann = AccessDB.SelectAll<Person>().Single();
            Assert.Equal(1, ann.ID);
            Assert.Equal(30, ann.Age);
            Assert.Equal(1500.5m, ann.Salary);
            Assert.Equal("007", ann.Note);
            Assert.Equal(1, AccessDB.GetTableRowsCount<Person>());
            Assert.Equal(1, AccessDB.ExecuteCommandScalar("SELECT COUNT(*) FROM Person WHERE Name = 'Ann'"));

            // A type without a property for every column, and a row with nulls in number columns.
            Assert.True(AccessDB.InsertCommand(new NameOnly.Person { Name = "Eve" }));
            // Eve is inserted second, so she is the last row. Her Age reads back as null because
            // NameOnly.Person has no Age to write.
            var eve = AccessDB.SelectAll<Person>().Last();
            Assert.Equal("Eve", eve.Name);
            Assert.Null(eve.Age);
        }

        [Fact]
        public void ExecuteCommandReadsANullNumberAsNull()
        {
            // Only Name and Salary are set, so the stored Age is null. ExecuteCommand<T> must map
            // that null to null rather than to 0.
            AccessDB.InsertCommand(new Person { Name = "Bob", Salary = 2 });
            var bob = AccessDB.ExecuteCommand<Person>("SELECT TOP 1 * FROM Person WHERE Name = 'Bob'").Single();
            Assert.Null(bob.Age);
            Assert.Equal(2m, bob.Salary);
        }

        [Fact]
        public void InsertsADataTableLeavingTheKeyToTheDatabase()
        {
            AccessDB.InsertCommand(Ann);
            // Both rows carry ID 99. If InsertDataTable wrote the ID column, the second row would
            // clash on the primary key.
            var rows = new List<Person> { new Person { ID = 99, Name = "Cy", Age = 5, Salary = 1 }, new Person { ID = 99, Name = "Di", Age = 6, Salary = 2 } };
            Assert.True(AccessDB.InsertDataTable(Utils.ToDataTable(rows)));
            var all = AccessDB.SelectAll<Person>();
            // Ann takes ID 1 from the counter, then Cy gets 2 and Di gets 3.
            Assert.Equal(new[] { 1, 2, 3 }, all.Select(p => p.ID));
            Assert.Equal("Di", all.Last().Name);
        }

        [Fact]
        public void UpdatesAndDeletesByID()
        {
            AccessDB.InsertCommand(Ann);
            AccessDB.InsertCommand(new Person { Name = "Bob", Age = 40, Salary = 2 });
            // Bob was inserted after Ann, so Last() gives him with ID 2.
            var bob = AccessDB.SelectAll<Person>().Last();
            bob.Name = "Robert";
            bob.Age = null;
            // The row is found by bob.ID, and the new Name and the null Age both have to reach the
            // database.
            Assert.True(AccessDB.UpdateCommand(bob));
            var read = AccessDB.ExecuteCommand<Person>("SELECT * FROM Person WHERE ID = " + bob.ID).Single();
            Assert.Equal("Robert", read.Name);
            Assert.Null(read.Age);
            // Ann's row is unchanged, which shows the update touched only the row with Bob's ID.
            Assert.Equal("Ann", AccessDB.ExecuteCommand<Person>("SELECT * FROM Person WHERE ID = 1").Single().Name);

            Assert.Equal(2, AccessDB.GetLastID<Person>());
            Assert.True(AccessDB.DeleteCommand<Person>(1));
            Assert.Equal(1, AccessDB.GetTableRowsCount<Person>());
            Assert.True(AccessDB.DeleteAllCommand<Person>());
            Assert.Equal(0, AccessDB.GetTableRowsCount<Person>());
            // On an empty table GetLastID gives -1, the same value it gives for a table that does
            // not exist.
            Assert.Equal(-1, AccessDB.GetLastID<Person>());
        }

        [Fact]
        public void BacksUpAndRestoresTheFile()
        {
            AccessDB.InsertCommand(Ann);
            var backup = Path.Combine(folder, "copy.bac");
            Assert.True(AccessDB.CreateDatabaseBackup(backup));
            AccessDB.DeleteAllCommand<Person>();

            // This name differs from the backup only in the extension's case. The restore must
            // report false and leave the emptied table as it is.
            Assert.False(AccessDB.DatabaseRestore(Path.Combine(folder, "copy.BAC")));
            Assert.Equal(0, AccessDB.GetTableRowsCount<Person>());

            Assert.True(AccessDB.DatabaseRestore(backup));
            Assert.Equal("Ann", AccessDB.SelectAll<Person>().Single().Name);

            // A missing backup gives false and keeps the restored data (Ann) in place.
            Assert.False(AccessDB.DatabaseRestore(Path.Combine(folder, "none.bac")));
            Assert.Equal("Ann", AccessDB.SelectAll<Person>().Single().Name);
        }

        [Fact]
        public void ABadTableNameGivesTheFailureValues()
        {
            // Missing maps to a table that is not in the database. Each call below returns its
            // failure value instead of throwing.
            Assert.Null(AccessDB.SelectAll<Missing>());
            Assert.Null(AccessDB.ExecuteCommand<Person>("SELECT * FROM Missing"));
            Assert.False(AccessDB.ExecuteCommand("DELETE FROM Missing"));
            Assert.False(AccessDB.InsertCommand(new Missing()));
            Assert.False(AccessDB.UpdateCommand(new Missing()));
            Assert.False(AccessDB.InsertDataTable(Utils.ToDataTable(new List<Missing> { new Missing() })));
            Assert.Equal(0, AccessDB.GetTableColumnCount("Missing"));
            Assert.Empty(AccessDB.GetTableColumnNames("Missing"));
            Assert.Equal(0, AccessDB.GetTableRowsCount<Missing>());
            // After all those failures the connection still works, so Ann inserts and the count is
            // 1.
            Assert.True(AccessDB.InsertCommand(Ann));
            Assert.Equal(-1, AccessDB.GetLastID<Missing>());
            Assert.Equal(1, AccessDB.GetTableRowsCount<Person>());
        }

        /// <summary>
        /// The type name picks the table, and no table is called Missing.
        /// </summary>
        public class Missing
        {
            public int ID { get; set; }
            public string Name { get; set; }
        }

        /// <summary>
        /// Its class is also named Person, so it maps to the same table. With only ID and Name, an
        /// insert leaves the other columns null.
        /// </summary>
        public static class NameOnly
        {
            public class Person
            {
                public int ID { get; set; }
                public string Name { get; set; }
            }
        }
    }
}
