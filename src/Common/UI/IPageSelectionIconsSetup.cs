/*
 * Callback that receives an item count and an action that updates one icon by int.
 */
using System;

namespace Belretec.Common.UI
{
	public interface IPageSelectionIconsSetup
	{
		void OnUpdateIcon(int itemCount, Action<int> updateIcon);
	}
}
