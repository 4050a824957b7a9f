/*
 * Tutorial battle color rows map a first captain's card color before and after the tutorial
 * change. The storage looks up a captain's original color from the row whose tutorial color is 0.
 */
using System.Linq;

namespace Belretec.Common.Storage
{
	public class TutorialBattleColorData : BaseStorageData
	{
		public int firstCaptain; // 初期キャプテン

		public int originalColor; // 変更前のカード持ち色

		public int tutorialColor; // 変更後のカード持ち色
	}

	public class TutorialBattleColorStorage : BaseStorage<TutorialBattleColorStorage, TutorialBattleColorData>
	{
		public TutorialBattleColorStorage() { }


		#region Utility

		public int GetFirstCaptainColor(Belretec.Common.Enum.FirstCaptain firstCaptain)
		{
			// First throws InvalidOperationException when no row matches the captain with a
			// tutorial color of 0.
			return GetAll().Where(data => data.firstCaptain == (int)firstCaptain)
						   .Where(data => data.tutorialColor == 0)
						   .Select(data => data.originalColor)
						   .First();
		}
		#endregion
	}
}
