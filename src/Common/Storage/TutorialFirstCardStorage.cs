using System.Collections.Generic;
using Belretec.Common.Enum;

namespace Belretec.Common.Storage
{
	/// <summary>
	/// チュートリアルファーストカードストレージデータ
	/// </summary>
	public class TutorialFirstCardData : BaseStorageData
	{
		/// <summary>
		/// ファーストキャプテン
		/// </summary>
		public int firstCaptain;
		/// <summary>
		/// カードID
		/// </summary>
		public long cardId;
		/// <summary>
		/// ファーストカード説明文
		/// </summary>
		public string explanation;
	}

	/// <summary>
	/// チュートリアルファーストカードストレージ
	/// </summary>
	public class TutorialFirstCardStorage : BaseStorage<TutorialFirstCardStorage, TutorialFirstCardData>
	{
		/// <summary>
		/// 指定ファーストキャプテンのデータを取得
		/// </summary>
		/// <returns>ファーストカードデータ</returns>
		/// <param name="firstCaptain">ファーストキャプテン</param>
		public TutorialFirstCardData GetDataByFirstCaptain(FirstCaptain firstCaptain)
		{
			// Loads every row, then takes the first one for this captain.
			List<TutorialFirstCardData> tutorialFirstCardDataList = GetAll();
			// Find returns null when no row matches, so callers must check the result.
			return tutorialFirstCardDataList.Find(a => a.firstCaptain == (int) firstCaptain);
		}
	}
}
