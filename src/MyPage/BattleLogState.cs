/*
 * State id for the battle log screen's only state, Normal.
 */
using Belretec.Common.UI;

namespace Belretec.MyPage
{
	public class BattleLogState
	{
		public const int Normal = 11;
	}
}
