/*
 * Tracks whether each beginner help item has been shown, keyed by its id. A missing record reads
 * as not shown, and SetShown creates the record on demand before saving the flag.
 */
namespace Belretec.Common.Storage.Local {
	/// <Summary>
	///　初心者ヘルプを既読かどうか判定する。
	/// </Summary>
	public class BeginnerHelpOpenStatusData : BaseLocalData {

		public bool IsAlreadyShown;

		public override void SetDefault () {
			base.SetDefault ();

			IsAlreadyShown = false;
		}
	}

	public class BeginnerHelpOpenStatusStorage : BaseLocalStorage<BeginnerHelpOpenStatusStorage, BeginnerHelpOpenStatusData> {

		public bool IsAreadyShown (long firstHelpUrlDataId) {
			var data = GetDataById (firstHelpUrlDataId);

			//データがない場合はまだ表示していないと判断
			if (data.IsEmpty) {
				return false;
			}

			return data.Get ().IsAlreadyShown;
		}

		public void SetShown (long firstHelpUrlDataId, bool shown) {
			// GetOrAddDataById already saves a default record for a new id, so a first-time
			// SetShown writes that row twice.
			var d = GetOrAddDataById (firstHelpUrlDataId);
			d.IsAlreadyShown = shown;
			Save (d);
		}
	}
}
