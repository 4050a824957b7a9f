/*
 * Test component that refreshes the owned item cache on start. When Open is called, it runs the
 * item use flow with a fixed item type and a constructed owned card, passing no callbacks.
 */
using UnityEngine;
using Belretec.Common.Cache;
using Belretec.Network.API.Models.Responses;
using Belretec.Network.API.Models;
using Elrezo;
using Belretec.Item.UI;

namespace Belretec.Item.Test
{
    public class UseItemDebug : MonoBehaviour
    {
        private void Start()
        {
            StartCoroutine(OwnedItemsCache.Instance.UpdateCache(null));
        }

        public void Open()
        {
            ItemUsePopupController.UseItem(gameObject.scene, 101, new ItemTargetCard(new OwnedCardInfo(1001L, 31L, 0L, 0, false, 0L)), null, null);
        }
    }
}
