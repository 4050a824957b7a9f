/*
 * Provides a lazily created GameObject named LocalStorage and the base record type that every
 * storage record extends.
 */
namespace Belretec.Common.Storage.Local {
	using UnityEngine;

	/// <summary>
	/// プロジェクトに依存しないローカルデータを保存するゲームオブジェクト
	/// 初回参照時に一度だけ作成する。
	/// </summary>
	public class LocalSqliteRoot : MonoBehaviour {
		static GameObject obj;

		public static GameObject GameObject {
			get {
				if (obj != null) {
					return obj;
				}

				obj = new GameObject ();
				obj.name = "LocalStorage";

				return obj;
			}
		}
	}

	public class BaseLocalData {
		/// <summary>
		/// Ids below zero count as invalid. SetDefault sets -1, so a record fresh from SetDefault
		/// fails IsValidId until it is given an id.
		/// </summary>
		public static long undefinedId = -1;

		public long id;

		public static bool IsValidId(long id) {
			return id >= 0;
		}

		/// <summary>
		/// ID以外のパラメータと初期値を設定する
		/// </summary>
		public virtual void SetDefault () {
			//この値は有効なIDではない
			id = undefinedId;
		}
	}
}
