/*
 * Writes and reads the single key row (id 1) of a small SQLite key file, under one lock shared by
 * both operations. CreateDB writes the file under streaming assets, while GetKey reads the file at
 * the resource directory path, so the two touch different files.
 */
using System.IO;
using Elrezo.Sqlite;
using UnityEngine;

namespace Belretec.Common.Storage
{
    public static class ResourceKey
    {
        static readonly object lockObject = new object();

        /// <summary>
        /// True when the streaming-assets key file is missing or zero bytes long.
        /// </summary>
        public static bool NeedToCreateResourceKey
        {
            get
            {
                var fileInfo = new FileInfo(StorageRoot.StorageKeyStreamingPath);
                if (!fileInfo.Exists || fileInfo.Length == 0)
                {
                    return true;
                }
                return false;
            }
        }

        public static void CreateDB(string value)
        {
            lock (lockObject)
            {
                var resourceKeyFilePath = StorageRoot.StorageKeyStreamingPath;
                var database = new DB(resourceKeyFilePath);
                // The table is created as Resourcekey but written as ResourceKey; SQLite matches
                // table names case-insensitively, so both names refer to the same table.
                database.Database.ExecuteNonQuery("CREATE TABLE IF NOT EXISTS Resourcekey(id INTEGER PRIMARY KEY, key TEXT)");
                // REPLACE overwrites any earlier row 1, so repeated calls keep exactly one key
                // row.
                database.Database.ExecuteNonQuery(@"REPLACE INTO ResourceKey VALUES (1, {0});".SQLFormat(value));
                database.Close();
            }
        }

        public static string GetKey()
        {
            lock (lockObject)
            {
                // Main Sqliteファイルの復号化パスワードを暗号化したファイルからの入手方法
                var dbPath = StorageRoot.StorageKeySqlitePath;
                var database = new DB(dbPath);
                var keyValue = GetValue(database, string.Empty);
                database.Close();

                return keyValue;
            }
        }

        static string GetValue(DB database, string defaultValue)
        {
            // Without a row 1 the caller's default comes back, and GetKey passes string.Empty.
            var table = database.Database.ExecuteQuery2("SELECT key FROM Resourcekey WHERE id = 1;");
            if (table.Rows.Count > 0)
            {
                return table.Rows[0].GetAsString("key");
            }
            return defaultValue;
        }
    }
}
