/*
 * Base child-root type for MyPage states; it adds nothing to UIPrefabChildRoot.
 */
using Belretec.Common.UI;

namespace Belretec.MyPage
{
	public class MyPageUIChildRoot : UIPrefabChildRoot
	{
	}
}
