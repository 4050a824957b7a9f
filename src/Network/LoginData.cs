/*
 * Keeps the logged-in account and a session key in memory, and persists the account's four fields
 * in a local SQLite table KVS, one row per integer id 1 to 4. The constructor runs Init, which
 * creates the table and loads any saved account. Every later read or write reopens the database,
 * works, and closes it again under one static lock. The session key is held in memory only.
 */
using UnityEngine;
using System;
using Belretec.Network.API;
using Elrezo.Concurrent;
using Elrezo.Json;
using Elrezo.Sqlite;
using static Elrezo.FileIO.Dir;

// ログイン認証用情報。
namespace Belretec.Network
{
	public class LoginData
	{
		Account account;

		private DB database = null;
		private string sessionKey;

		//DBの中には、ユーザーの各種数値とは別に、ローカル保存データを放り込むことがある。それらのカラム指定用。
		private int ID_UserId = 1;
		/// <summary>
		/// A non-empty value under this id is what marks a saved account; the other three rows are
		/// read only after it is found.
		/// </summary>
		private int ID_ConsumerKey = 2;
		private int ID_ConsumerSecret = 3;
		private int ID_UserName = 4;

		//
		// コンストラクタ
		//
		public LoginData()
		{
			Init();
		}


		////////////////////
		//
		// ローカルDBメソッド
		//
		////////////////////


		//
		// DB読み込んだり初期化したりするメソッド
		//
		private static object lockObject = new UnityEngine.Object();
		/// <summary>
		/// In dummy mode any loaded account is replaced by a blank Account, so ExistAccessToken is
		/// true while the id is 0 and key, secret and name are null.
		/// </summary>
		protected void Init() {

			string dbname = "login.sqlite";

			//書き込み権限がある場所に、SQliteデータベース用のディレクトリを作る。
			database = new DB (ResourceDir.GetAbsolutePath(dbname));


			//読み書きするローカルデータが1つでもあれば、それ専用のTABLEを作る。
			database.Database.ExecuteNonQuery ("CREATE TABLE IF NOT EXISTS KVS(id INTEGER PRIMARY KEY, value TEXT)");

			//データベースを閉じないと、データが消えることがある。
			database.Close ();


			//データベースから、保存されている情報を分解して読み込み
			LoadFromDatabase();

			if( NetworkMaster.Instance.IsDummyMode ) {
				account = new Account();
			}

		}


		//
		// ログイン用のデータベースを削除する。
		//
		public void DeleteLoginData () {

			//ディレクトリ以下の、必要なすべてのデータを削除する。
			database.DeleteDBFile();


			// Init recreates an empty table, and loading then finds no key and leaves the previous
			// account in place, which is why account is cleared afterwards.
			Init();


			//公開中のデータは初期化する。
			account = null;

		}



		//
		// ローカルに保存していた情報を取り出して変数に代入
		//
		void LoadFromDatabase()
		{
			// The lock is static, so all LoginData instances serialize their open-use-close cycles
			// on the same object.
			lock (LoginData.lockObject) {

				//データベースを開ける
				database.Reopen();

				//ローカル情報がなければ、新規プレイヤー。
				var consumerKeyResult = GetValue( ID_ConsumerKey, string.Empty );
				if( !consumerKeyResult.IsNullOrEmpty() ){
					var loadedAccount = new Account();
					// A missing id row yields "0", giving id 0; stored text that is not a valid
					// long makes long.Parse throw.
					loadedAccount.id = long.Parse( GetValue( ID_UserId, "0" ) );
					loadedAccount.consumerKey = consumerKeyResult;
					loadedAccount.consumerSecret = GetValue( ID_ConsumerSecret, string.Empty );
					loadedAccount.userName = GetValue( ID_UserName, string.Empty );
					account = loadedAccount;
				}

				//データベースを閉じる
				database.Close();
			}
		}
		string GetValue( int id, string defaultValue ){
			//データーベースから、情報読み取り指定
			DataTable dt = database.Database.ExecuteQuery2 ("SELECT value FROM KVS WHERE id = {0}".SQLFormat(id));

			//ローカル情報を取得
			if (dt.Rows.Count > 0) {
				// Only the first matching row is read; the caller must already have reopened the
				// database.
				return dt.Rows [0].GetAsString ("value");

			}else{
				return defaultValue;
			}
		}

		//
		// DBに保存する
		//
		void SaveToDatabase (Account accountData)
		{
			lock (LoginData.lockObject) {

				//データベースを開ける
				database.Reopen();


				SetValue( ID_UserId, accountData.id.ToString() );
				SetValue( ID_ConsumerKey, accountData.consumerKey );
				SetValue( ID_ConsumerSecret, accountData.consumerSecret );
				SetValue( ID_UserName, accountData.userName );


				//データベースを閉じる
				database.Close();
			}
		}
		/// <summary>
		/// REPLACE INTO overwrites the row with the same primary key, so repeated saves keep
		/// exactly one row per id.
		/// </summary>
		void SetValue( int id, string value ){
			//保存するための通信文を作る
			database.Database.ExecuteNonQuery ("REPLACE INTO KVS VALUES ({0}, {1});".SQLFormat(id, value));
		}



		////////////////////
		//
		// データ操作
		//
		////////////////////


		//
		// Setter、Getter
		//
		public void SetAccount( Account accountData ){
			account = accountData;
			SaveToDatabase (accountData);
		}
		public void SetUserName (string userName)
		{
			// Without an account nothing is changed or written.
			if( account == null ) return;

			account.userName = userName;

			lock (LoginData.lockObject) {

				//データベースを開ける
				database.Reopen();

				SetValue (ID_UserName, userName);

				//データベースを閉じる
				database.Close();
			}
		}
		public void SetSessionKey( string sessionKey ){
			this.sessionKey = sessionKey;
		}
		public bool ExistAccessToken { get { return account != null; }}
		/// <summary>
		/// These getters dereference account, so they throw NullReferenceException while
		/// ExistAccessToken is false.
		/// </summary>
		public long UserId { get { return account.id; }}
		public string ConsumerKey { get { return account.consumerKey; }}
		public string ConsumerSecret { get { return account.consumerSecret; }}
		public string UserName { get { return account.userName; }}
		public string SessionKey { get { return sessionKey; }}

	}
}
