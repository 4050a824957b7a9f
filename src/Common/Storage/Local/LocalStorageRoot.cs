/*
 * Holds the one shared SQLite connection for local storage, opened lazily on "Local.sqlite" in the
 * resource directory and kept in a static field. CloseDB closes the connection, clears the cache
 * of each BaseLocalStorageGeneric component on this GameObject and destroys those components.
 * OnDestroy runs CloseDB when the singleton goes away. After CloseDB, the next read of Database
 * opens a new connection.
 */
using System;
using UnityEngine;
using Elrezo;
using Sqlite = Elrezo.Sqlite;
using FileIO = Elrezo.FileIO;

namespace  Belretec.Common.Storage.Local
{
	public class LocalStorageRoot : IndependentSingletonMonoBehaviour<LocalStorageRoot>,IAutoCreate   
	{
        /// <summary>
        /// Static, so it is shared across instances; null means no connection is open.
        /// </summary>
        static Sqlite.DB database;


				public static string StorageSqlitePath {
            get {
                return MakeSqlitePath("Local.sqlite");
            }
        }

        static string MakeSqlitePath(string name)
        {
            return FileIO.Dir.ResourceDir.GetAbsolutePath(name);
        }

				/// <summary>
        /// ユーザーデータベースが有りますか
        /// </summary>
        /// <returns><c>true</c>, if storage exists was ised, <c>false</c> otherwise.</returns>
        public static bool IsStorageExists()
        {
            return System.IO.File.Exists(StorageRoot.StorageSqlitePath);
        }


        /// <summary>
        /// データベース
        /// </summary>
        /// <value>The database.</value>
        public static Sqlite.DB Database
        {
            get
            {
                if (database != null)
                {
                    return database;
                }

                // Opened on first read and reused until CloseDB sets the field back to null.
                database = new Sqlite.DB(StorageSqlitePath);
                return database;
            }
        }

        /// <summary>
        /// 終了処理
        /// </summary>
        protected override void OnDestroy()
        {
            // Runs before the base teardown, so the connection and the storage caches are released
            // first.
            CloseDB();
            base.OnDestroy();
        }

        public void CloseDB()
        {
            // Calling this a second time, or before any open, does nothing and leaves the storage
            // components in place.
            if (database == null)
            {
                return;
            }
            
            database.Close();
            database = null;

            var comps = GetComponents<BaseLocalStorageGeneric>();
            foreach(var comp in comps)
            {
                comp.ClearCache();
                var c = comp as MonoBehaviour;
                if(comp == null)
                {
                    continue;
                }
                UnityEngine.Object.Destroy(c);
            }
        }
	}
}
