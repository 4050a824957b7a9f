/*
 * Builds the tutorial opponent's captain list for one first captain by keeping only the stored
 * rows whose firstCaptain equals the enum's integer value. Each row maps to a BattleCaptainInfo
 * with its card ID, its color cast to UnitColor, and 0. A captain with no rows yields an empty
 * list.
 */
using System.Collections.Generic;
using Belretec.Common.Enum;
using Belretec.Battle;
using System.Linq;

namespace Belretec.Common.Storage
{
	/// <summary>
	/// チュートリアルバトル対戦相手デッキストレージ
	/// </summary>
	public class TutorialBattleOpponentDeckStorage : BaseStorage<TutorialBattleOpponentDeckStorage, TutorialBattleOpponentDeckData>
	{
		/// <summary>
		/// 指定したファーストキャプテンの色情報を取得する
		/// </summary>
		/// <returns>色情報</returns>
		/// <param name="firstCaptain">ファーストキャプテン</param>
		public List<BattleCaptainInfo> GetBattleCaptainInfosByFirstCaptain(FirstCaptain firstCaptain)
		{
			int firstCaptainId = (int)firstCaptain;
			return GetAll()
			.Where(data => data.firstCaptain == firstCaptainId)
			.Select(data => new BattleCaptainInfo(data.cardId, (UnitColor)data.color, 0))
			.ToList();
		}
	}
}
