/*
 * Builds the SQLite file paths and owns the one connection to the main resource database. The
 * connection opens on the first Database read. It uses a key that ResourceKey reads from
 * StorageKeySqlitePath, which is then decrypted. The connection stays cached until CloseDB or
 * OnDestroy closes it.
 */
using System.IO;
using Elrezo.FileIO;
using Elrezo.Sqlite;
using UnityEngine;

namespace Belretec.Common.Storage
{
    public class StorageRoot : IndependentSingletonMonoBehaviour<StorageRoot>, IAutoCreate
    {
        static string MakeSqlitePath(string path)
        {
            return Dir.ResourceDir.GetAbsolutePath(path);
        }

        public static string StorageSqlitePath
        {
            get { return MakeSqlitePath("Resource.sqlite"); }
        }

        public static string StorageKeySqlitePath
        {
            get { return MakeSqlitePath("ResourceKey.sqlite"); }
        }

        /// <summary>
        /// Sits under streaming assets, unlike the two resource directory paths above.
        /// </summary>
        public static string StorageKeyStreamingPath
        {
            get
            {
                string resourceKeyFilePath = Application.streamingAssetsPath + "/Release/ResourceKey.sqlite";
                return resourceKeyFilePath;
            }
        }

        public static bool IsStorageExists()
        {
            return File.Exists(StorageSqlitePath);
        }

        DB database;

        public DB Database
        {
            get
            {
                // Later reads reuse the cached connection without touching the key file.
                if (database != null)
                {
                    return database;
                }

                // Main Sqliteファイルの復号化パスワード
                var base64Password = GetEncryptedPassword();
                database = new DB(StorageSqlitePath, base64Password);
                return database;
            }
        }

        private string GetEncryptedPassword()
        {
            return ObfuscationUtil.Decrypt(ResourceKey.GetKey());
        }

        protected override void OnDestroy()
        {
            if (database != null)
            {
                database.Close();
            }

            base.OnDestroy();
        }

        /// <summary>
        /// Nulls the field so the next Database read reopens the file, then detaches this object
        /// from its owner. OnDestroy also closes the connection but does not clear the field.
        /// </summary>
        public void CloseDB()
        {
            if (database == null) return;

            database.Close();
            database = null;

            this.RemoveFromOwner();
        }
    }
}
