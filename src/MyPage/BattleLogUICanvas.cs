/*
 * Battle log canvas; it reports itself as a prefab to MyPageUICanvasBase.
 */
namespace Belretec.MyPage
{
	public class BattleLogUICanvas : MyPageUICanvasBase
	{
		public override bool IsPrefab
		{
			get { return true; }
		}
	}
}
