using System;
using System.Collections.Generic;
using Belretec.Common.Storage.Local;
using Belretec.Network.API.Models;
using Elrezo;
using System.Linq;

namespace Belretec.Common.Storage
{
	/// <summary>
	/// チュートリアルユーザーデフォルトストレージデータ
	/// </summary>
	public class TutorialUserDefaultData : BaseStorageData
	{
		/// <summary>
		/// レート
		/// </summary>
		public int rate;
		/// <summary>
		/// 糧
		/// </summary>
		public int ration;
		/// <summary>
		/// ゴールド
		/// </summary>
		public int gold;
		/// <summary>
		/// レイジウム
		/// </summary>
		public int gem;
	}

	/// <summary>
	/// チュートリアルユーザーデフォルトストレージ
	/// </summary>
	public class TutorialUserDefaultStorage : BaseStorage<TutorialUserDefaultStorage, TutorialUserDefaultData>
	{
		/// <summary>
		/// 合成用のダミーデータを作成
		/// （チュートリアルでは常に成功する）
		/// </summary>
		/// <returns>合成後ユーザー情報</returns>
		public UserInfo GetUserInfoForComposition()
		{
			// Only the first row is used, and First throws if the storage is empty; the rate fills
			// both the rate and the last UserInfo argument.
			TutorialUserDefaultData defaultData = GetAll().First();
			return new UserInfo(
				// ユーザーID
				-1,
				// ユーザー名
				TutorialStatusStorage.Instance.GetTutorialStatusData().userName,
				// ユーザネーム（下部）
				string.Empty,
				// スタミナ
				200,
				// スタミナ最大値
				50,
				// スタミナ回復経過時間
				0,
				// クイックスタミナ回数
				0,
				// レート値
				defaultData.rate,
				// 所属クラン
				string.Empty,
				// デリートフラグ
				0,
				// ミレー値
				defaultData.rate);
		}

		/// <summary>
		/// 合成用のユーザー状態情報を作成
		/// </summary>
		/// <returns>合成後ユーザー状態情報</returns>
		public UserStatusInfo GetUserStatusInfoForComposition()
		{
			TutorialUserDefaultData defaultData = GetAll().First();
			// Adds the evolution gold of rarity ID 1, or 500 when that row is missing, so stored
			// gold 1000 becomes 1500.
			Int32 gold = defaultData.gold + BaseStorage<RarityStorage, RarityData>.Instance.GetDataById(1)
				.Map(a => a.evolutionGold)
				.GetOrElse(500);

			// Gem is passed twice, and the ration timestamp is the current local time.
			return new UserStatusInfo(
				new UserTreasureInfo(new RationInfo(defaultData.ration, DateTime.Now), gold, defaultData.gem, defaultData.gem, 0,
					new List<OwnedItemInfo>()), new List<BoostInfo>());
		}

		/// <summary>
		/// 進化用のユーザー情報を作成
		/// （チュートリアルでは常に成功する）
		/// </summary>
		/// <returns>合成後ユーザー情報</returns>
		public UserInfo GetUserInfoForEvolution()
		{
			// Evolution reuses the composition user data unchanged.
			return GetUserInfoForComposition();
		}

		/// <summary>
		/// 進化用のユーザ状態情報を作成
		/// </summary>
		/// <returns>合成後ユーザー状態情報</returns>
		public UserStatusInfo GetUserStatusInfoForEvolution()
		{
			return GetUserStatusInfoForComposition();
		}

		/// <summary>
		/// 進化API結果用のユーザ情報を作成
		/// </summary>
		/// <returns>合成後ユーザー情報</returns>
		public UserInfo GetUserInfoForEvolutionResult()
		{
			return GetUserInfoForEvolution();
		}

		/// <summary>
		/// 進化API結果用のユーザ状態情報を作成
		/// </summary>
		/// <returns>合成後ユーザー状態情報</returns>
		public UserStatusInfo GetUserStatusInfoForEvolutionResult()
		{
			// Gold is the stored value without the evolution amount, so it is lower than the
			// pre-evolution value by exactly that amount.
			TutorialUserDefaultData defaultData = GetAll().First();
			return new UserStatusInfo(
				new UserTreasureInfo(new RationInfo(defaultData.ration, DateTime.Now), defaultData.gold, defaultData.gem, defaultData.gem, 0,
					new List<OwnedItemInfo>()), new List<BoostInfo>());
		}
	}
}
