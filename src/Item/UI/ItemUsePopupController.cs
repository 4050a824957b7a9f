/*
 * Runs the item-use flow for one item in one scene: find the item data, check some is owned, let a
 * target selector choose what to use it on, call the server, then show the outcome. Scene, item
 * data, selector and callbacks are set at construction and read by later steps through lambdas.
 * The canceled callback goes to every dialog or step that can abort; used runs only after a
 * successful API call.
 */
using System;
using Belretec.Card.UI.BackButton;
using Belretec.Card.UI.CardDetail;
using Belretec.Card.UI.PowerupResult;
using Belretec.Common.Cache;
using Belretec.Common.Enum;
using Belretec.Common.Storage;
using Belretec.Common.UI;
using Belretec.Common.UI.PartsBuilder;
using Belretec.Home;
using Belretec.Network.API.Models;
using Belretec.Network.API.Models.Requests;
using Belretec.Network.API.Models.Responses;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Belretec.Item.UI
{
	public class ItemUsePopupController
	{
		private Scene scene;
		private ItemData itemData = null;
		private ITargetSelector targetSelector = null;
		private System.Action onUsed;
		private System.Action onCanceled;

		
		private ItemUsePopupController(
			Scene scene, ItemData itemData
			, System.Action used, System.Action canceled)
		{
			this.scene = scene;
			this.itemData = itemData;
			SetTargetSelector();
			this.onUsed = used;
			this.onCanceled = canceled;
		}


		public static ItemUsePopupController UseItem(
			Scene scene, int itemType
			, ItemTarget target = null
			, System.Action used = null, System.Action canceled = null)
		{
			var itemDataOpt = ItemStorage.Instance.GetDataByItemType(itemType);
			// Missing item data is logged and yields null, with no dialog opened and no callback
			// run.
			if (itemDataOpt.IsEmpty) {
				Debug.LogError(ItemMessages.NotFoundItemData(itemType));
				return null;
			}
			
			return UseItem(scene, itemDataOpt.Get(), target, used, canceled);
		}
		
		public static ItemUsePopupController UseItem(
			Scene scene, ItemData itemData
			, ItemTarget target = null
			, System.Action used = null, System.Action canceled = null)
		{
			var popupController = new ItemUsePopupController(scene, itemData, used, canceled);
			
			var ownedItemOpt = itemData.OwnedItem;
			// First check against the quantity recorded on the item data; no owned record, or zero
			// owned, shows the shortage dialog, which then runs canceled.
			if (ownedItemOpt.IsDefined && popupController.HasItem(ownedItemOpt.Get())) {
				popupController.SelectTarget();
			} else {
				PopUp.OpenDialog(ItemMessages.LackItemWithoutTransitionShop, scene, canceled);
			}
			
			return popupController;
		}
		
		private bool HasItem(OwnedItemInfo ownedItemInfo)
		{
			return ownedItemInfo.quantity > 0;
		}
		
		private bool IsLackItem(OwnedItemInfo ownedItemInfo, ItemTarget target)
		{
			// A missing record or target counts as a shortage; owning 3 while the target asks for
			// 5 is a shortage, while owning exactly 5 is not.
			if (ownedItemInfo == null || target == null) { return true; }
			
			return ownedItemInfo.quantity < target.GetQuantity();
		}
		
		private void SetTargetSelector()
		{
			this.targetSelector = ItemMaster.GetTargetSelector(scene, itemData);
		}
		
		private void SelectTarget()
		{
			ItemMaster.SelectTarget(
				itemData, targetSelector
				, target => {
					// Reads the owned count from the cache again at selection time and compares it
					// with the quantity the target asks for, not just against zero.
					var ownedItemOpt = OwnedItemsCache.Instance.GetById(itemData.itemType);
					if (ownedItemOpt.IsDefined && !IsLackItem(ownedItemOpt.Get(), target)) {
						UseItem(target);
					} else {
						PopUp.OpenDialog(ItemMessages.LackItemWithoutTransitionShop, scene, onCanceled);
					}
				}
				, onCanceled);
		}
		
		private void UseItem(ItemTarget target)
		{
			// Null when the target is not a card, which later selects the plain dialog instead of
			// the result screen.
			var targetCardInfo = (target as ItemTargetCard)?.selectedCardInfo;
			ItemMaster.CallAPI(
				itemData
				, target
				, scene
				, () => {
					if (targetCardInfo != null) {
						// ホーム > アイテム選択 > 使用確認 > 結果（鍛える・強化ならばここまで戻る）
						PlaneParentUIRoot.TransitionAndOpenUI(
							PlaneUIName.UseItemSelect, scene);
						
						// 武将を必ず鍛えている・強化しているので、鍛える・強化の結果画面を出す
						var target2 = OwnedCardsCache.Instance.SafeGetById(targetCardInfo.id).GetOrElse(targetCardInfo);
						PowerupResultUI.OpenPowerupResult(
							PowerupResultType.UseItem, targetCardInfo, target2, itemData, target.GetQuantity(), scene);
					} else {
						// Non-card targets get a dialog naming the item and the quantity used.
						PopUp.OpenDialog(ItemMessages.ItemUsed.Fmt(itemData.name, target.GetQuantity()), scene, null);
					}
					// Runs after either branch has opened its screen, and only on API success.
					onUsed.SafeCall();
				}
				, onCanceled);
		}
	}
}
