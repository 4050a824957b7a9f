/*
 * Defines the per-gacha read-flag record, keyed by id, and the storage singleton that caches it
 * and persists it in its SQLite table.
 */
namespace Belretec.Common.Storage.Local {
	/// <Summary>
	/// ガチャ既読フラグ保存用
	/// </Summary>
	public class AlreadyReadGachaData : BaseLocalData {
		/// <Summary>
		/// ガチャの既読かどうか
		/// </Summary>
		public bool isAlreadyRead;


		public AlreadyReadGachaData () {

		}

		public AlreadyReadGachaData (long id, bool isAlreadyRead) {
			this.id = id;
			this.isAlreadyRead = isAlreadyRead;
		}
	}

	public class AlreadyReadGachaSqlite : BaseLocalStorage<AlreadyReadGachaSqlite, AlreadyReadGachaData> { }
}
