/*
 * Keeps app-wide flags in a single record with the fixed id Application (1). SetDefault restores
 * that id after the base resets it, and Save writes the record through the storage singleton.
 */
namespace Belretec.Common.Storage.Local {
	/// <Summary>
	/// アプリケーション（テンカプ）自体で必要になる各種情報の保存用
	/// </Summary>
	public class ApplicationData : BaseLocalData {
		public const long Application = 1;

		//利用規約に同意したか
		public bool isUserPolicyAccepted;

		public override void SetDefault () {
			base.SetDefault ();

			id = Application;
			isUserPolicyAccepted = false;
		}

		public void Save () {
			ApplicationStorage.Instance.Save (this);
		}
	}

	public class ApplicationStorage : BaseLocalStorage<ApplicationStorage, ApplicationData> { }
}
