/*
 * The argument passed when opening MyPage: the state to start in and, for another player's page,
 * that player's id. MyPage() leaves otherUserId at 0, while OtherUserPage sets OtherPlayer with
 * the given id. MyPageUIRoot reads both fields in Start.
 */
using UnityEngine;
using UnityEngine.UI;
using Belretec.Common;
using Belretec.Common.UI;
using Belretec.Common.UI.PartsBuilder;
using Belretec.Card.UI.CardDetail;
using Belretec.Mission;
using Belretec.Network;
using Belretec.Network.API.Models;
using Belretec.Network.API.Models.Responses;
using Belretec.Common.Storage;
using Belretec.Common.Enum;
using Belretec.Home;

namespace Belretec.MyPage
{
	public class MyPageUIArgument
	{
		public int state;
		public long otherUserId;

		protected MyPageUIArgument()
		{
		}

		public MyPageUIArgument(int state)
		{
			this.state = state;
		}

		public MyPageUIArgument(int state, long otherUserId)
		{
			this.state = state;
			this.otherUserId = otherUserId;
		}

		public static MyPageUIArgument MyPage()
		{
			return new MyPageUIArgument(MyPageState.Normal);
		}

		public static MyPageUIArgument OtherUserPage(long otherUserId)
		{
			return new MyPageUIArgument(MyPageState.OtherPlayer, otherUserId);
		}
	}
}
