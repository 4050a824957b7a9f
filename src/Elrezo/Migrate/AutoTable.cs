/*
 * Creates the table for a mapped type and keeps a fingerprint of its column layout in a
 * bookkeeping table, with one row per table name. Each call compares the fingerprint from the
 * current converter with the stored one. On a mismatch it throws, returns, or drops the table
 * first, depending on the chosen action. After CreateTable the stored fingerprint is replaced with
 * the current one.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Elrezo.Sqlite;

namespace Elrezo.Migrate
{
    /// <summary>
    /// クラスの定義に合わせてテーブルを作る。作ったときの列定義のハッシュを記録し、
    /// 次回定義が変わっていれば HashMismatchAction に従う。
    /// </summary>
    public class AutoTable
    {
        const string HashTable = "ElrezoMigrateHash";

        readonly DB db;

        public AutoTable(DB db)
        {
            this.db = db;
        }

        public void AutoCreate<T>(HashMismatchAction onMismatch = HashMismatchAction.ThrowException)
        {
            var operation = db.GetOperation<T>();
            var converter = operation.Converter;
            var hash = Hash(converter);
            var database = db.Database;
            database.ExecuteNonQuery("CREATE TABLE IF NOT EXISTS " + HashTable + " (tableName TEXT PRIMARY KEY, hash TEXT)");
            var rows = database.ExecuteQuery2("SELECT hash FROM " + HashTable + " WHERE tableName = @p0", converter.TableName).Rows;
            // With no stored row, as on a first run, the code goes on to CreateTable and records
            // the hash.
            if (rows.Count > 0 && rows[0].GetAsString("hash") != hash)
            {
                switch (onMismatch)
                {
                    case HashMismatchAction.ThrowException:
                        throw new InvalidOperationException("The table " + converter.TableName + " does not match " + typeof(T));
                    // Ignore returns before CreateTable and leaves the old hash stored, so the
                    // same mismatch is found on the next call.
                    case HashMismatchAction.Ignore:
                        return;
                    case HashMismatchAction.RecreateTable:
                        // The drop discards the table's rows, and the code then falls through to
                        // create the table again.
                        operation.DropTable();
                        break;
                }
            }
            operation.CreateTable();
            database.ExecuteNonQuery("INSERT OR REPLACE INTO " + HashTable + " (tableName, hash) VALUES (@p0, @p1)", converter.TableName, hash);
        }

        static string Hash<T>(TableConverter<T> converter)
        {
            // Only the column name, SQL type, and primary-key and auto-increment flags are hashed,
            // joined in column order, as in "Id INTEGER PK AI,Name TEXT". Reordering columns
            // changes the hash.
            var definition = string.Join(",", converter.Columns.Select(c => c.Name + " " + c.SqlType + (c.IsPrimary ? " PK" : "") + (c.AutoIncrement ? " AI" : "")));
            using (var sha = SHA1.Create())
            {
                // The SHA-1 digest as 40 lowercase hex characters.
                return string.Concat(sha.ComputeHash(Encoding.UTF8.GetBytes(definition)).Select(b => b.ToString("x2")));
            }
        }
    }
}
