/*
 * In the normal battle log state, the back button transitions to MyPage.
 */
using Belretec.Home;

namespace Belretec.MyPage
{
	public class BattleLogNormal : BattleLogUIChildRoot
	{
		public override void ClickBackButton()
		{
			PlaneParentUIRoot.TransitionAndOpenUI(PlaneUIName.MyPage, gameObject.scene);
		}
	}
}
