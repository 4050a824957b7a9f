/*
 * Confirmation popup for choosing how many of an owned item to use, with no target card. OpenPopup
 * opens the prefab from the shared popup directory, and Init builds the frame, item display and
 * count selector synchronously before showing it. The OK callback takes no arguments, so callers
 * read the chosen amount from Count. Each count change updates the quantity display and the bottom
 * effect message.
 */
using Belretec.Common.Cache;
using Belretec.Common.Enum;
using Belretec.Common.Storage;
using Belretec.Common.UI;
using Belretec.Common.UI.UICanvas;
using Belretec.Constants;
using Belretec.Network.API.Models;
using Belretec.Network.API.Models.Responses;
using System;
using Elrezo;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Belretec.Item.UI
{
    public class BoostItemUseConfirmPopup : UseItemConfirmPopup
    {
        private const string Title = "アイテム使用確認";

        [SerializeField]
        private RectTransform windowRectTransform;
        [SerializeField]
        private RectTransform counterPlateRectTransform;
        [SerializeField]
        private CountSelector countSelector;
        [SerializeField]
        private UseItemBuilder useItemBuilder;

        [SerializeField]
        private Text bottomMessageText;

        private ItemType itemType;
        /// <summary>
        /// Read by the OK handler the caller passed to OpenPopup, because onOK receives no count.
        /// </summary>
        public int Count => countSelector.Count;

        public static BoostItemUseConfirmPopup OpenPopup(ItemData data, Scene scene, Action onOK = null, Action onCancel = null)
        {
            var popup = CanvasStack.GetInstance(scene).OpenCanvasByDirName<BoostItemUseConfirmPopup>(UseItemConfirmPopup.PrefabDir);
            popup.Init(data, onOK, onCancel);
            return popup;
        }

        protected void Init(ItemData data, Action onOK, Action onCancel)
        {
            // The item id is cast to ItemType and kept for the effect message.
            itemType = (ItemType)data.id;

            InitButton(onOK, onCancel);

            // 枠
            Window window = WindowInstantiater.CreateWindow(windowRectTransform, Title);
            window.ShowBottomBar(true);
            // 数表示
            MarblePlate plate = MarblePlateInstantiater.CreatePlate(counterPlateRectTransform).SetHalfGrayColor();

            CornerDecorationInstantiater.CreateDecoration(plate.CornerDecorationParent)
                .SetDecoration(CornerDecoration.Corner.TopLeft, CornerDecoration.Pattern.SmallGrass)
                .HideDecoration(CornerDecoration.Corner.TopRight)
                .HideDecoration(CornerDecoration.Corner.BottomLeft)
                .SetDecoration(CornerDecoration.Corner.BottomRight, CornerDecoration.Pattern.SmallGrass)
                .SetHalfGrayColor();

            useItemBuilder.Build((ItemType)data.id);
            InitCountSelector(data);
            Show();
        }

        private void InitCountSelector(ItemData data)
        {
            // The owned count comes from OwnedItemsCache. If the item is missing there, a warning
            // is logged and the selector is neither subscribed nor initialized, so count changes
            // do not update the message.
            var cache = OwnedItemsCache.Instance.SafeGetById(data.id);
            if (cache.IsEmpty)
            {
                Debug.LogWarning(ItemMessages.NotFoundOwnedItemInfo(data.itemType));
                return;
            }
            int ownedQuantity = cache.Get().quantity;
            // 枚数を決める
            countSelector.onCountChanged += UpdateCount;
            // The selector is given 1, the owned quantity, and 1 as its starting arguments.
            countSelector.Init(1, ownedQuantity, 1);
        }
        private void UpdateCount(int oldCount, int newCount)
        {
            useItemBuilder.UpdateUseQuantity(newCount);
            UpdateMessage(newCount);
        }

        protected override void WindowClose() => CanvasStack.GetInstance(gameObject.scene).CloseCanvas(this);

        /// <summary>
        /// Re-reads ownership by id. If the item is no longer cached, the popup backs out through
        /// ClickBackButton; otherwise the item display is rebuilt and the selector is
        /// re-initialized with the new quantity, passing the current Count as its third argument.
        /// </summary>
        private void OnShopClose(long itemType)
        {
            var cache = OwnedItemsCache.Instance.SafeGetById(itemType);
            if (cache.IsEmpty)
            {
                ClickBackButton();
                return;
            }
            OwnedItemInfo ownedInfo = cache.Get();
            useItemBuilder.Build((ItemType)itemType);
            int quantity = ownedInfo.quantity;
            countSelector.Init(1, quantity, countSelector.Count);
        }

        private void UpdateMessage(int quantity)
        {
            // Shared by every count change.
            bottomMessageText.text = ItemMessages.ItemEffectMessage(itemType, quantity);
        }
    }
}
