/*
 * Base child-root type for battle log states; it adds nothing to UIPrefabChildRoot.
 */
using Belretec.Common.UI;

namespace Belretec.MyPage
{
	public class BattleLogUIChildRoot : UIPrefabChildRoot
	{
	}
}
