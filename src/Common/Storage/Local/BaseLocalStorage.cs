/*
 * Generic cache over one SQLite table per record type. Each storage subclass is created lazily as
 * a component on the LocalStorageRoot object and creates its table on first access. Reads check
 * the id-keyed dictionary first and then fall back to the database. After LoadAll the cache counts
 * as complete, so a miss returns None without a query. Saves replace the cached entry and then
 * upsert the row, and every database call goes through Operation, which reopens the connection
 * first.
 */
namespace Belretec.Common.Storage.Local {
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Reflection;
	using UnityEngine;
	using UnityEngine.SceneManagement;
	using Elrezo;
	using Elrezo.FileIO;
	using Elrezo.Sqlite;

	/// <summary>
	/// 総称型クラスを使ってデータベースのデータアクセス処理を行うクラス
	/// プロジェクトのリソースに依存しないローカルデータを保存する。
	/// リソースに依存しないだけで、環境には依存することに注意！
	/// </summary>
	public class BaseLocalStorage<TStorage, TData> : MonoBehaviour, BaseLocalStorageGeneric where TStorage : BaseLocalStorage<TStorage, TData> where TData : BaseLocalData, new() {
		/// <summary>
		/// Cache of records keyed by id. It holds records that were read or saved, and after
		/// LoadAll it holds every row of the table.
		/// </summary>
		protected Dictionary<long, TData> dataDictionary = new Dictionary<long, TData> ();
		/// <summary>
		/// True only after LoadAll; from then on, a cache miss means the row does not exist.
		/// </summary>
		protected bool isAllDataLoaded = false;
		protected DB database;

		static TStorage instance;

		class ComparerById : IComparer<TData> {
			public int Compare (TData model1, TData model2) {
				// Orders by id difference: ids 5 and 3 give 2, so 5 sorts after 3.
				return (int)(model1.id - model2.id);
			}
		}

		protected string DBPath {
			get {
				return Dir.ResourceDir.GetAbsolutePath ("Local.sqlite");
			}
		}

		public static TStorage Instance {
			get {
				if (instance != null) {
					return instance;
				}

				// The first access adds the subclass as a component on the shared root object and
				// creates its table. Later accesses return that same component.
				instance = LocalStorageRoot.Instance.gameObject.AddComponent<TStorage> ();

				if (instance != null) {
					instance.InitDBTable ();

					return instance;
				}

				Debug.LogError ("cannot create local sqlite object: " + typeof (TStorage).Name);

				return instance;
			}
		}

		protected DB Database {
			get {
				return LocalStorageRoot.Database;
			}
		}

		void InitDBTable () {
			Operation (tableOperation => {
				tableOperation.CreateTable ();
			});
		}

		/// <summary>
		/// 要素ソート規則
		/// IDで昇順
		/// </summary>
		protected virtual void Sort (List<TData> list) {
			list.Sort (new ComparerById ());
		}

		/// <summary>
		/// Every database step runs here: the action receives the table operation for TData and is
		/// invoked through SafeCall after the reopen.
		/// </summary>
		public void Operation (Action<TableOperation<TData>> action) {
			//再度接続しなおした方が良いタイミングがあるかもしれないので。
			Database.Reopen ();

			//DBの情報の1つのテーブルがTableという概念。
			var tableOperation = Database.GetOperation<TData> ();

			action.SafeCall (tableOperation);
		}

		public virtual void ClearCache () {
			this.isAllDataLoaded = false;
			dataDictionary = new Dictionary<long, TData> ();
		}

		//主キーの値xxIdが用いられる。
		public virtual Option<TData> GetDataById (long id) {
			if (dataDictionary.ContainsKey (id)) {
				return new Some<TData> (dataDictionary[id]);
			}

			//一度全てのデータをデータベースからロードした後は、(キャッシュに無い=データベースに無い)
			if (isAllDataLoaded) {
				return new None<TData> ();
			}

			//データを主キーでDBから取得する。
			TData data = null;
			Operation (tableOperation => {
				data = tableOperation.GetByPK (id);
			});

			if (data == null) {
				return new None<TData> ();
			}

			AddDataToCache (data);

			return new Some<TData> (data);
		}

		/// <summary>
		/// A missing record is built with SetDefault, then given the requested id. The id is set
		/// after SetDefault because SetDefault would overwrite it. The record is then saved and
		/// returned.
		/// </summary>
		public virtual TData GetOrAddDataById (long id) {
			//newは始めて作る時しかしていない
			var data = GetDataById (id);
			if (data.IsDefined) {
				return data.Get ();
			}

			TData d = new TData ();
			d.SetDefault ();
			d.id = id;
			Save (d);

			return d;
		}

		protected virtual void AddDataToCache (TData data) {
			// Dictionary.Add throws on a duplicate id, which is why both Save overloads remove an
			// existing entry before calling this.
			dataDictionary.Add (data.id, data);
		}

		//辞書型としてデータのloadした分を全部返す
		public virtual Dictionary<long, TData> GetAll () {

			//一度読み込んだ後はキャッシュを返すだけで良い
			if (isAllDataLoaded) {
				return dataDictionary;
			}

			LoadAll ();

			return dataDictionary;
		}

		protected virtual void LoadAll () {
			if (isAllDataLoaded) {
				return;
			}
			// Clearing first drops partially cached entries, so adding the full table cannot hit a
			// duplicate key.
			ClearCache ();

			List<TData> dataList = null;
			Operation (tableOperation => {
				dataList = tableOperation.GetAll ();
			});

			//読み込んだデータをキャッシュに突っ込む
			foreach (var data in dataList) {
				AddDataToCache (data);
			}

			isAllDataLoaded = true;
		}

		public virtual void Remove (long id) {
			// GetDataById loads the row into the cache if needed, so an unknown id returns without
			// issuing a delete.
			var dataOption = GetDataById (id);

			if (dataOption.IsEmpty) {
				return;
			}

			Operation (tableOperation => {
				tableOperation.Delete (dataOption.Get ());
			});

			dataDictionary.Remove (id);
		}


		//データをデータベースに書き込む。
		public virtual void Save (TData data) {
			//キャッシュのデータを上書きする

			if (dataDictionary.ContainsKey (data.id)) {
				dataDictionary.Remove (data.id);
			}

			AddDataToCache (data);

			Operation (tableOperation => {
				tableOperation.UpdateOrInsert (data);
			});
		}


		/// <summary>
		/// Refreshes the cache for every record first, then upserts all of them inside one
		/// Operation call.
		/// </summary>
		public virtual void Save (List<TData> dataList) {
			//キャッシュのデータを上書きする
			foreach (var data in dataList) {

				if (dataDictionary.ContainsKey (data.id)) {
					dataDictionary.Remove (data.id);
				}

				AddDataToCache (data);
			}

			Operation (tableOperation => {
				//データを格納していきます。
				foreach (var data in dataList) {
					tableOperation.UpdateOrInsert (data);
				}
			});
		}

		/// <summary>
		/// Writes back only the cached records, which are those read or saved so far unless LoadAll
		/// has run.
		/// </summary>
		public virtual void SaveAll () {
			Operation (tableOperation => {
				//データを格納していきます。
				foreach (var data in this.dataDictionary.Values) {
					tableOperation.UpdateOrInsert (data);
				}
			});
		}
	}
}
