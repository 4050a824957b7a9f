using Belretec.Treasure;

namespace Belretec.Common.Storage
{

	/// <summary>
	/// ログインボーナスstorageデータ
	/// </summary>
	public class LoginBonusData : BaseStorageData, ITreasureIconOwner
	{
		/// <summary>
		/// ログインボーナス通し番号
		/// </summary>
		public int sequence;
		/// <summary>
		/// 種別
		/// </summary>
		public int treasureType;
		/// <summary>
		/// 数量
		/// </summary>
		public int quantity;
		/// <summary>
		/// タイトル
		/// </summary>
		public string title;
		/// <summary>
		/// 文章
		/// </summary>
		public string body;

		#region ITreasureIconOwner

		/// <summary>
		/// 報酬種別
		/// </summary>
		public int TreasureType {
			get {
				return treasureType;
			}
		}

		/// <summary>
		/// アイテム種別
		/// </summary>
		public int TreasureItemType {
			get {
				// The item type applies only to treasureType 5; every other type reports -1.
				if (treasureType != 5)
				{
					return -1;
				}
				// Looked up by this row's id, not by sequence; gives -1 when no item row exists.
				return LoginBonusItemStorage.Instance.GetDataByLoginBonusId(id)
					.Map(data => data.itemType)
					.GetOrElse(-1);
			}
		}


		/// <summary>
		/// カードID
		/// </summary>
		public long TreasureCardId {
			get {
				// The card ID applies only to treasureType 3, and -1 means none.
				if (treasureType != 3)
				{
					return -1;
				}
				// Gives -1 when no card row has this login bonus ID.
				return LoginBonusCardStorage.Instance.GetDataByLoginBonusId(id)
					.Map(data => data.cardId)
					.GetOrElse(-1L);
			}
		}

		/// <summary>
		/// タイルID
		/// </summary>
		public long TreasureTileId {
			get {
				// The tile ID applies only to treasureType 4, and -1 means none.
				if (treasureType != 4)
				{
					return -1;
				}
				return LoginBonusTileStorage.Instance.GetDataByLoginBonusId(id)
					.Map(data => data.tileId)
					.GetOrElse(-1L);
			}
		}

		#endregion

	}

	/// <summary>
	/// ログインボーナスストレージ
	/// </summary>
	public class LoginBonusStorage : BaseStorage<LoginBonusStorage, LoginBonusData>
	{
		/// <summary>
		/// 通し番号からログインボーナスを取得
		/// </summary>
		/// <param name="sequence">ログインボーナス通し番号</param>
		/// <returns>ログインボーナスデータ</returns>
		public Elrezo.Option<LoginBonusData> GetDataBySequence(int sequence)
		{
			// LoadAll fills dataList; the first row with this sequence wins, and the result is
			// empty if none matches.
			LoadAll();
			return dataList.FirstOpt(data => data.sequence == sequence);
		}
	}
}
