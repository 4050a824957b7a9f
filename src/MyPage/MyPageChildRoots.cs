/*
 * Child roots for the three MyPage states. Back from the own page pops to whatever the home
 * decider picks. Back from another player's page pops to the battle log. The deck-opening state
 * ignores both the back and home buttons.
 */
using UnityEngine;
using Belretec.Common;
using Belretec.Common.UI;
using Belretec.Home;
using Belretec.Network;
using Belretec.Network.API.Models.Responses;

namespace Belretec.MyPage
{
	public class MyPageNormal : MyPageUIChildRoot
	{
		public override void ClickBackButton()
		{
			SingletonMonoBehaviour<PlaneParentUIRoot>.GetInstance(gameObject.scene).PopUI(PlaneUIDecider.HomeDecider());
		}
	}
	public class MyPageOtherPlayer : MyPageUIChildRoot
	{
		public override void ClickBackButton()
		{
			SingletonMonoBehaviour<PlaneParentUIRoot>.GetInstance(gameObject.scene).PopUI(PlaneUIName.BattleLog, null);
		}
	}
	public class MyPageOpenDeck : MyPageUIChildRoot
	{
		public override void ClickBackButton()
		{
		}

		public override void ClickHomeButton()
		{
            // Do Nothing
		}
    }
}
