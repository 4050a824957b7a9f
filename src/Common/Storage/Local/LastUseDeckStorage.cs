/*
 * Remembers the last deck id used per screen, with Battle (1) and MyPage (2) as the record ids.
 */
namespace Belretec.Common.Storage.Local {
	/// <Summary>
	///前回ユーザがバトルやマイページで編成していたデッキIDを保存する
	/// </Summary>
	public class LastUseDeckData : BaseLocalData {
      public const long DefaultLastUseDeckId = 1;

      public const long Battle = 1;
      public const long MyPage = 2;

      /// <summary>
      /// 前回使用したデッキID
      /// </summary>
      public long lastUseDeckId;

      public LastUseDeckData () {
			SetDefault ();
		}

      public LastUseDeckData (long index) {
			SetDefault ();
			id = index;
      }

		public LastUseDeckData (long index, long lastUseDeckId) {
			SetDefault ();

			id = index;
			this.lastUseDeckId = lastUseDeckId;
	  }

		/// <summary>
		/// SetDefault resets id to Battle, so the constructors assign the given index after calling
		/// it; the default deck id is 1.
		/// </summary>
		public override void SetDefault () {
			base.SetDefault ();

			id = Battle;
			lastUseDeckId = DefaultLastUseDeckId;
	  }
	}

	public class LastUseDeckStorage : BaseLocalStorage<LastUseDeckStorage, LastUseDeckData> { }
}
