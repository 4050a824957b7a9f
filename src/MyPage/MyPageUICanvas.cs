/*
 * MyPage canvas; it reports itself as a prefab to MyPageUICanvasBase.
 */
namespace Belretec.MyPage
{
	public class MyPageUICanvas : MyPageUICanvasBase
	{
		public override bool IsPrefab
		{
			get { return true; }
		}
	}
}
