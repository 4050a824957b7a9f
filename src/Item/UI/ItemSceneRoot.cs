/*
 * Scene-root singleton that, when Unity calls Start, opens the item selector canvas in its own
 * scene.
 */
using UnityEngine;
using Belretec.Item.UI;
using Belretec.Item.UI.ItemSelector;
using Belretec.Common;

namespace Belretec.Item.UI
{
	public class ItemSceneRoot : SingletonMonoBehaviour<ItemSceneRoot>
	{
		private void Start()
		{
			ItemSelectorUI.SafeOpenCanvas(gameObject.scene);
		}
	}
}
