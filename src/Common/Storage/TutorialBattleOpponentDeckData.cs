/*
 * Row type pairing a card and a color with a first captain for the tutorial opponent's deck.
 */
namespace Belretec.Common.Storage
{
	public class TutorialBattleOpponentDeckData : BaseStorageData
	{
		public int firstCaptain; // 初期キャプテン

		public long cardId; // カード

		public int color; // 色カットID
	}
}
