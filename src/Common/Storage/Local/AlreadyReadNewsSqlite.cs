/*
 * Defines the per-news read-flag record, whose default is unread with an undefined id, and the
 * storage singleton that persists it.
 */
namespace Belretec.Common.Storage.Local {
	/// <Summary>
	/// ニュース既読フラグ保存用
	/// </Summary>
	public class AlreadyReadNewsData : BaseLocalData {

		/// <Summary>
		/// ニュースの既読かどうか
		/// </Summary>
		public bool IsAlreadRead;

		public override void SetDefault () {
			base.SetDefault ();
	      IsAlreadRead = false;
		}
	}

	public class AlreadyReadNewsSqlite : BaseLocalStorage<AlreadyReadNewsSqlite, AlreadyReadNewsData> { }
}
