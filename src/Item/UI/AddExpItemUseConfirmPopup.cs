/*
 * Confirmation popup for using an experience-giving item on one owned card. OpenPopup opens the
 * prefab through the scene's CanvasStack and calls Init, which stores the card, item type and OK
 * callback, wires the buttons, and starts InitAsync as a coroutine. InitAsync builds the frame,
 * the item display and the count selector, then shows the popup. Each count change rebuilds the
 * target card preview, whose SurplusExperience chooses the bottom message. The OK button reads
 * that value again to decide between calling onOK directly and asking for a second confirmation.
 */
using Belretec.Common.Cache;
using Belretec.Common.Enum;
using Belretec.Common.Storage;
using Belretec.Common.UI;
using Belretec.Common.UI.UICanvas;
using Belretec.Network.API.Models;
using Belretec.Network.API.Models.Responses;
using System;
using System.Collections;
using Elrezo;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Belretec.Item.UI
{
    public class AddExpItemUseConfirmPopup : UseItemConfirmPopup
    {
        /// <summary>
        /// Built once when the type loads, wrapping the warning text in a color tag through Fmt; it
        /// replaces the effect message whenever the previewed card would gain surplus experience.
        /// </summary>
        private static readonly string MessageWarning = "<color={0}>※アイテムを余計に消費しています</color>".Fmt("#B63C08FF");
        private const string Title = "アイテム使用確認";


        [SerializeField]
        private RectTransform windowRectTransform;
        [SerializeField]
        private RectTransform counterPlateRectTransform;
        [SerializeField]
        private Text bottomMessage;

        [SerializeField]
        private UseItemBuilder useItemBuilder;
        [SerializeField]
        private UseItemTargetCardBuilder cardBuilder;
        [SerializeField]
        private CountSelector countSelector;


        private int itemType;
        private OwnedCardInfo ownedCardInfo;


        /// <summary>
        /// Receives the count from the selector, either directly or after the surplus confirmation.
        /// </summary>
        private Action<int> onOK;

        // 開く
        public static AddExpItemUseConfirmPopup OpenPopup(OwnedCardInfo ownedCardInfo, int itemType, int useQuantity, Scene scene, Action<int> onOK = null, Action onCancel = null)
        {
            var popup = CanvasStack.GetInstance(scene).OpenCanvasByDirName<AddExpItemUseConfirmPopup>(UseItemConfirmPopup.PrefabDir);
            popup.Init(ownedCardInfo, itemType, useQuantity, onOK, onCancel);
            return popup;
        }

        protected void Init(OwnedCardInfo ownedCardInfo, int itemType, int useQuantity, Action<int> onOK = null, Action onCancel = null)
        {
            this.itemType = itemType;
            this.ownedCardInfo = ownedCardInfo;
            this.onOK = onOK;

            // OK goes to AddExpOKAction rather than straight to the caller, so the surplus check
            // runs first; the cancel callback is passed through unchanged.
            InitButton(AddExpOKAction, onCancel);
            CoroutineRunner.Instance.SafeStartCoroutine(InitAsync(useQuantity));

        }

        private IEnumerator InitAsync(int useQuantity)
        {
            // 枠
            Window window = WindowInstantiater.CreateWindow(windowRectTransform, Title);
            window.ShowBottomBar(true);
            MarblePlate plate = MarblePlateInstantiater.CreatePlate(counterPlateRectTransform).SetHalfGrayColor();
            CornerDecorationInstantiater.CreateDecoration(plate.CornerDecorationParent)
                .SetDecoration(CornerDecoration.Corner.TopLeft, CornerDecoration.Pattern.SmallGrass)
                .HideDecoration(CornerDecoration.Corner.TopRight)
                .HideDecoration(CornerDecoration.Corner.BottomLeft)
                .SetDecoration(CornerDecoration.Corner.BottomRight, CornerDecoration.Pattern.SmallGrass)
                .SetHalfGrayColor();
            // Waits one frame after the frame and plate are created, before the item display and
            // selector are built.
            yield return null;

            useItemBuilder.Build((ItemType)itemType);
            useItemBuilder.UpdateUseQuantity(useQuantity);

            // 枚数を決める
            int ownedQuantity = 1;
            Option<ItemData> itemOption = ItemStorage.Instance.GetDataByItemType(itemType);
            if (itemOption.IsDefined)
            {
                ItemData itemData = itemOption.Get();
                ownedQuantity = itemData.OwnedQuantity;
            }

            // Subscribed before Init, so every change the selector reports from then on refreshes
            // the item display, the card preview and the message.
            countSelector.onCountChanged += CountChanged;
            countSelector.Init(1, ownedQuantity, useQuantity);

            Show();
        }

        private void CountChanged(int oldValue, int newValue)
        {
            useItemBuilder.UpdateUseQuantity(newValue);
            cardBuilder.Build(ownedCardInfo.id, itemType, newValue);
            // Example: if 3 items are selected and the rebuilt preview reports 120 surplus
            // experience, the warning is shown; dropping to 2 with a surplus of 0 brings back the
            // effect text for 2 items.
            string message = cardBuilder.SurplusExperience <= 0
                ? ItemMessages.ItemEffectMessage((ItemType)itemType, newValue)
                : MessageWarning;
            bottomMessage.text = message;
        }

        private void AddExpOKAction()
        {
            // The popup closes before either branch, so cancelling the surplus confirmation leaves
            // this popup closed and calls nothing.
            WindowClose();
            // Uses the SurplusExperience from the last preview build, which is the one made for
            // the last count change.
            if (cardBuilder.SurplusExperience <= 0)
            {
                onOK.SafeCall(countSelector.Count);
            }
            else
            {
                //余剰経験値が発生する場合
                TooMuchExperienceConfirmPopup.Open(
                    title: Title,
                    description: "アイテムを使用しますがよろしいでしょうか？",
                    message: "余分にアイテムを使用しています！",
                    surplusExperience: cardBuilder.SurplusExperience,
                    scene: gameObject.scene,
                    onOk: () => onOK.SafeCall(countSelector.Count),
                    onCancel: () => { });
            }
        }

        protected override void WindowClose() => CanvasStack.GetInstance(gameObject.scene).CloseCanvas(this);
    }
}
