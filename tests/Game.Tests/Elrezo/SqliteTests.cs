/*
 * Checks the SQLite layer in two ways: through the game's storages over the scene's shared
 * database, and through a database file opened directly in a temporary directory. Tables are made
 * from model classes, rows are written with insert, update-or-insert and update, and rows are read
 * by key, all at once and through queries. Each test instance gets a fresh temporary directory and
 * deletes it on Dispose, so a file written by one test does not reach another.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Belretec.Common;
using Belretec.Common.Storage;
using Belretec.Payment.Models;
using Elrezo.Migrate;
using Elrezo.Sqlite;
using Xunit;

namespace Game.Tests.Elrezo
{
    [Collection("Engine")]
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

        [Fact]
        public void StorageRowsAreReadByPrimaryKeyAllAtOnceAndThroughAQuery()
        {
            // The island's master holds three leagues: Bronze from rate 0, Silver from 100, Gold
            // from 200.
            Game.Tests.Island.IslandMaster.Make();
            var db = OneSceneSingletonMonoBehaviour<StorageRoot>.Instance.Database;
            // The table is made from the class before any rows are written; the league rows come
            // from the island master made above.
            new AutoTable(db).AutoCreate<CardAppearanceData>();
            db.GetOperation<CardAppearanceData>().UpdateOrInsert(new CardAppearanceData { id = 1, cardId = 10, appearanceId = 100 });
            db.GetOperation<CardAppearanceData>().UpdateOrInsert(new CardAppearanceData { id = 2, cardId = 20, appearanceId = 200 });
            db.GetOperation<CardAppearanceData>().UpdateOrInsert(new CardAppearanceData { id = 3, cardId = 30, appearanceId = 300 });
            var leagues = LeagueStorage.Instance;

            var silver = leagues.GetDataById(2).Get();
            Assert.Equal("Silver", silver.name);
            Assert.Equal(100, silver.lowerBoundRate);
            Assert.False(silver.isBeginner);
            // Id 4 is not in the master, so the lookup returns an empty result rather than
            // throwing.
            Assert.True(leagues.GetDataById(4).IsEmpty);

            var all = leagues.GetAll();
            Assert.Equal(new long[] { 1, 2, 3 }, all.Select(l => l.id));
            Assert.True(all[0].isBeginner);
            Assert.Equal(900000000000L, all[0].aiParameterId);

            // LeagueStorage's query, and BaseStorage's builder ("cardId In (10,30)").
            Assert.Equal(2, leagues.GetLeague(120));
            Assert.Equal(new long[] { 100, 300 }, CardAppearanceStorage.Instance.GetDataByCardIds(new List<long> { 10, 30 }).Select(a => a.appearanceId).OrderBy(a => a));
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
            // Insert writes the generated id back into the object, so an id of 0 becomes positive.
            Assert.True(first.id > 0);

            first.state = 2;
            Assert.Equal(1, operation.Update(first));
            db.Close();

            db = new DB(path);
            // Making the table again on the reopened file keeps the rows that are already there.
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
    }
}
