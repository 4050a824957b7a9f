using System;
using System.IO;
using System.Linq;
using Belretec.Common.Storage;
using Belretec.Payment.Models;
using Elrezo.Migrate;
using Elrezo.Sqlite;
using Xunit;

namespace Game.Tests.Elrezo
{
    public class SqliteTests : IDisposable
    {
        readonly string dir = Path.Combine(Path.GetTempPath(), "elrezo-sqlite-" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            if (Directory.Exists(dir))
            {
                Directory.Delete(dir, true);
            }
        }

        string MasterFile()
        {
            var path = Path.Combine(dir, "Resource.sqlite");
            var db = new DB(path);
            db.Database.ExecuteNonQuery("CREATE TABLE LeagueData (id INTEGER PRIMARY KEY, name TEXT, lowerBoundRate INTEGER, winExp INTEGER, killExp INTEGER, isBeginner INTEGER, turnTime INTEGER, upStartRate INTEGER, downStartRate INTEGER, winAddRate INTEGER, loseAddRate INTEGER, pairingRateRange INTEGER, castleId INTEGER, aiParameterId INTEGER)");
            db.Database.ExecuteNonQuery("INSERT INTO LeagueData VALUES (1, 'Bronze', 0, 10, 1, 1, 30, 0, 0, 20, -10, 100, 5, 900000000000)");
            db.Database.ExecuteNonQuery("INSERT INTO LeagueData VALUES (2, 'Silver', 100, 12, 2, 0, 25, 0, 0, 18, -12, 150, 6, 7)");
            db.Close();
            return path;
        }

        [Fact]
        public void StorageRowsAreReadByPrimaryKeyAllAtOnceAndThroughAQuery()
        {
            var db = new DB(MasterFile(), "password from the key database");
            var operation = db.GetOperation<LeagueData>();

            var silver = operation.GetByPK(2L);
            Assert.Equal("Silver", silver.name);
            Assert.Equal(100, silver.lowerBoundRate);
            Assert.False(silver.isBeginner);
            Assert.Null(operation.GetByPK(3L));

            var all = operation.GetAll();
            Assert.Equal(new long[] { 1, 2 }, all.Select(l => l.id).OrderBy(i => i));
            var bronze = all.Single(l => l.id == 1);
            Assert.True(bronze.isBeginner);
            Assert.Equal(900000000000L, bronze.aiParameterId);

            // LeagueStorage's query, and BaseStorage's reader handed to the converter
            var rows = db.Database.ExecuteQuery2("SELECT * , MAX(lowerBoundRate) FROM LeagueData WHERE lowerBoundRate <= '" + 120 + "'").Rows;
            Assert.Equal(2, rows[0].GetAsInt("id"));
            using (var reader = db.Database.ExecuteQuery("Select * From LeagueData Where id In (1)"))
            {
                Assert.True(reader.Next());
                Assert.Equal("Bronze", operation.Converter.FromRow(reader).name);
                Assert.False(reader.Next());
            }
            db.Close();
        }

        [Fact]
        public void PurchaseHistoryTableIsMadeAndItsRowsKeptAcrossOpenings()
        {
            var path = Path.Combine(dir, "Payment.sqlite");
            var db = new DB(path);
            new AutoTable(db).AutoCreate<PurchaseHistory>();
            var operation = db.GetOperation<PurchaseHistory>();

            var first = new PurchaseHistory(0, "tx-1", "item's id", 1);
            operation.Insert(first);
            operation.Insert(new PurchaseHistory(0, "tx-2", "gem", 1));
            Assert.True(first.id > 0);

            first.state = 2;
            Assert.Equal(1, operation.Update(first));
            db.Close();

            db = new DB(path);
            new AutoTable(db).AutoCreate<PurchaseHistory>();
            var history = db.GetOperation<PurchaseHistory>().GetAll();
            Assert.Equal(2, history.Count);
            var read = history.Single(h => h.identifier == "tx-1");
            Assert.Equal(first.id, read.id);
            Assert.Equal("item's id", read.itemId);
            Assert.Equal(2, read.state);
            Assert.Equal(1, db.GetOperation<PurchaseHistory>().Delete(read));
            Assert.Single(db.GetOperation<PurchaseHistory>().GetAll());
            db.Close();
        }

        [Fact]
        public void AChangedTableDefinitionFollowsTheMismatchAction()
        {
            var path = Path.Combine(dir, "Local.sqlite");
            var db = new DB(path);
            db.Database.ExecuteNonQuery("CREATE TABLE ElrezoMigrateHash (tableName TEXT PRIMARY KEY, hash TEXT)");
            db.Database.ExecuteNonQuery("INSERT INTO ElrezoMigrateHash VALUES ('PurchaseHistory', 'an older definition')");
            db.Database.ExecuteNonQuery("CREATE TABLE PurchaseHistory (id INTEGER PRIMARY KEY, identifier TEXT)");

            Assert.Throws<InvalidOperationException>(() => new AutoTable(db).AutoCreate<PurchaseHistory>());

            new AutoTable(db).AutoCreate<PurchaseHistory>(HashMismatchAction.RecreateTable);
            db.GetOperation<PurchaseHistory>().UpdateOrInsert(new PurchaseHistory(5, "tx", "item", 3));
            Assert.Equal(3, db.GetOperation<PurchaseHistory>().GetByPK(5L).state);
            db.Close();
        }

        [Fact]
        public void FormattedSqlKeepsQuotesNullsAndNumbersAsValues()
        {
            var db = new DB(Path.Combine(dir, "login.sqlite"));
            db.Database.ExecuteNonQuery("CREATE TABLE IF NOT EXISTS KVS(id INTEGER PRIMARY KEY, value TEXT)");
            db.Database.ExecuteNonQuery("REPLACE INTO KVS VALUES ({0}, {1});".SQLFormat(1, "O'Brien"));
            db.Database.ExecuteNonQuery("REPLACE INTO KVS VALUES ({0}, {1});".SQLFormat(2, null));
            db.Database.ExecuteNonQuery("REPLACE INTO KVS VALUES ({0}, {1});".SQLFormat(3, "x'); DROP TABLE KVS; --"));

            Assert.Equal("O'Brien", db.Database.ExecuteQuery2("SELECT value FROM KVS WHERE id = {0}".SQLFormat(1)).Rows[0].GetAsString("value"));
            Assert.True(db.Database.ExecuteQuery2("SELECT value FROM KVS WHERE id = {0}".SQLFormat(2)).Rows[0].IsNull("value"));
            Assert.Equal(3, db.Database.ExecuteQuery2("SELECT * FROM KVS").Rows.Count);
            db.Close();
        }
    }
}
