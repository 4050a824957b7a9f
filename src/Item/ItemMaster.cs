/*
 * Runs the item use flow in three steps, each chosen by a switch on the item type.
 * GetTargetSelector picks a selector, SelectTarget runs it and turns its Option result into the
 * success or failure callback, and CallAPI sends the request. ExpBoost, GoldBoost and RationBoost
 * items need only a count. AddExp items also need a chosen card. Ration goes through the shop
 * purchase flow instead of the item API. The three switches must group the types the same way,
 * because SelectTarget and CallAPI cast the selector and the target down to the kind chosen for
 * that type.
 */
using Belretec.Common;
using Belretec.Common.Enum;
using Belretec.Network;
using Belretec.Network.API.Models.Responses;
using Belretec.Common.UI;
using Elrezo;
using Belretec.Common.Storage;
using UnityEngine;
using UnityEngine.SceneManagement;
using System;

namespace Belretec.Item
{
    public class ItemMaster
    {
        /// <summary>
        /// Chooses the selector class from the item type. An unlisted type logs a warning and falls
        /// back to the count-only selector.
        /// </summary>
        public static ITargetSelector GetTargetSelector(Scene scene, ItemData itemData)
        {
            ItemType itemType = (ItemType)itemData.itemType;
            switch (itemType)
            {
                case ItemType.ExpBoost1:
                case ItemType.ExpBoost2:
                case ItemType.ExpBoost3:
                case ItemType.ExpBoost4:
                case ItemType.GoldBoost1:
                case ItemType.GoldBoost2:
                case ItemType.GoldBoost3:
                case ItemType.GoldBoost4:
                case ItemType.RationBoost1:
                case ItemType.RationBoost2:
                case ItemType.RationBoost3:
                case ItemType.RationBoost4:
                    return new TargetSelectorNon(scene);
                case ItemType.AddExp1:
                case ItemType.AddExp2:
                case ItemType.AddExp3:
                case ItemType.AddExp4:
                    return new TargetSelectorCard(scene);
                case ItemType.Ration:
                    return new TargetSelectorRation(scene);
                default:
                    Debug.LogWarning(Item.UI.ItemMessages.UnexpectedItemtype((int)itemType));
                    return new TargetSelectorNon(scene);
            }
        }

        /// <summary>
        /// Expects the selector that GetTargetSelector built for the same itemData. Each branch
        /// casts it with as to the selector type matching the item type, and a mismatch gives null.
        /// A type matched by no case does nothing, so neither callback runs.
        /// </summary>
        public static void SelectTarget(ItemData itemData, ITargetSelector selector, Action<ItemTarget> success, Action failure)
        {
            switch ((ItemType)itemData.itemType)
            {
                case ItemType.ExpBoost1:
                case ItemType.ExpBoost2:
                case ItemType.ExpBoost3:
                case ItemType.ExpBoost4:
                case ItemType.GoldBoost1:
                case ItemType.GoldBoost2:
                case ItemType.GoldBoost3:
                case ItemType.GoldBoost4:
                case ItemType.RationBoost1:
                case ItemType.RationBoost2:
                case ItemType.RationBoost3:
                case ItemType.RationBoost4:
                    SelectTarget(itemData, selector as TargetSelector<ItemTargetNon>, success, failure);
                    break;
                case ItemType.AddExp1:
                case ItemType.AddExp2:
                case ItemType.AddExp3:
                case ItemType.AddExp4:
                    SelectTarget(itemData, selector as TargetSelector<ItemTargetCard>, success, failure);
                    break;
                case ItemType.Ration:
                    SelectTarget(itemData, selector as TargetSelector<ItemTargetRation>, success, failure);
                    break;
            }
        }

        /// <summary>
        /// Adapts the typed Option result to the untyped callbacks. An empty result, which the
        /// shown selectors report only on cancel, calls failure. A defined result passes the
        /// target, upcast to ItemTarget, to success.
        /// </summary>
        private static void SelectTarget<T>(ItemData itemData, TargetSelector<T> selector, Action<ItemTarget> success, Action failure) where T : ItemTarget
        {
            selector.Run(itemData,
                (Option<T> result) =>
                {
                    if (result.IsEmpty)
                    {
                        failure.SafeCall();
                        return;
                    }

                    success(result.Get());
                });
        }

        /// <summary>
        /// The target must be the subtype its selector produced, since the card and ration branches
        /// cast it down and read its fields.
        /// </summary>
        public static void CallAPI(ItemData itemData, ItemTarget target, Scene scene, Action success, Action failure)
        {
            switch ((ItemType)itemData.itemType)
            {
                case ItemType.ExpBoost1:
                case ItemType.ExpBoost2:
                case ItemType.ExpBoost3:
                case ItemType.ExpBoost4:
                case ItemType.GoldBoost1:
                case ItemType.GoldBoost2:
                case ItemType.GoldBoost3:
                case ItemType.GoldBoost4:
                case ItemType.RationBoost1:
                case ItemType.RationBoost2:
                case ItemType.RationBoost3:
                case ItemType.RationBoost4:
                    // Count-only items send just the type and the chosen quantity. The request
                    // runs as a coroutine, so this method returns before the server answers.
                    CoroutineRunner.Instance.SafeStartCoroutine(NetworkMaster.Instance.ItemManager.UseEnumerator(itemData.itemType, target.GetQuantity(), OnCompleteAPI<UseResponseInfo>(itemData, scene, success, failure)));
                    break;
                case ItemType.AddExp1:
                case ItemType.AddExp2:
                case ItemType.AddExp3:
                case ItemType.AddExp4:
                    // The card id tells the server which owned card the item is used on.
                    var itemTargetCard = target as ItemTargetCard;
                    var cardInfoId = itemTargetCard.selectedCardInfo.id;
                    CoroutineRunner.Instance.SafeStartCoroutine(NetworkMaster.Instance.ItemManager.UseForCardEnumerator(itemData.itemType, target.GetQuantity(), cardInfoId, OnCompleteAPI<UseForCardResponseInfo>(itemData, scene, success, failure)));
                    break;
                case ItemType.Ration:
                    var itemTargetRation = target as ItemTargetRation;
                    // Ration is bought through the shop purchase popup using the product model and
                    // quantity chosen in the supply popup, so the item API is not called.
                    SingletonMonoBehaviour<Shop.ShopPurchasePopupController>.GetInstance(scene).Buy(itemTargetRation.model, itemTargetRation.quantity,
                        onFinish: null,
                        onSuccess: (onFinish) =>
                       {
                           // The caller's success runs before the shop's own finish callback.
                           success.SafeCall();
                           onFinish.SafeCall();
                       },
                        onFailure: (onFinish) =>
                          {
                              // On failure, failure and onFinish run only after the user closes
                              // the error dialog.
                              PopUp.SafeOpenDialog("サーバとの通信に失敗しました", scene, () =>
                              {
                                  failure.SafeCall();
                                  onFinish.SafeCall();
                              });
                          });
                    break;
            }
        }

        /// <summary>
        /// Builds the completion callback shared by both API branches. R only fixes the response
        /// type; the response content is not read.
        /// </summary>
        private static Action<Elrezo.Concurrent.Result<R>> OnCompleteAPI<R>(ItemData itemData, Scene scene, Action success, Action failure) where R : InfoBase
        {
            return (result) =>
            {
                if (result.HasError)
                {
                    // Unlike the ration branch, failure runs right away without waiting for the
                    // dialog to close.
                    PopUp.SafeOpenDialog("サーバとの通信に失敗しました", scene);
                    failure.SafeCall();
                    return;
                }

                Debug.Log("item use succeed " + itemData.itemType);
                success.SafeCall();
            };
        }
    }

    /// <summary>
    /// A target selector of any item kind; SelectTarget casts it back to the kind it was made for.
    /// </summary>
    public interface ITargetSelector
    {
    }

    /// <summary>
    /// Base selector: Run shows the UI for choosing what the item applies to and reports an Option
    /// through onSelected. The base Run does nothing, so it never reports.
    /// </summary>
    public class TargetSelector<T> : ITargetSelector
        where T : ItemTarget
    {
        /// <summary>
        /// Scene in which subclasses open their popups and planes.
        /// </summary>
        protected Scene scene;

        public TargetSelector(Scene scene)
        {
            this.scene = scene;
        }

        public virtual void Run(ItemData itemData, Action<Option<T>> onSelected)
        {
        }
    }

    public class TargetSelectorCard : TargetSelector<ItemTargetCard>
    {
        /// <summary>
        /// Kept between Run and the user's card pick, which arrive in separate calls.
        /// </summary>
        protected Action<Option<ItemTargetCard>> onSelected;
        protected ItemTargetCard target;

        public TargetSelectorCard(Scene scene) : base(scene) { }

        public override void Run(ItemData itemData, Action<Option<ItemTargetCard>> onSelected)
        {
            // A fresh target for each run, so an earlier pick is not carried over.
            this.target = new ItemTargetCard();
            this.onSelected = onSelected;

            Item.UI.CardSelector.CardSelectorUIRoot.SelectorParameter parameter = new Item.UI.CardSelector.CardSelectorUIRoot.SelectorParameter
            {
                onSelected = OnItemUseClick,
                itemData = itemData
            };
            // Opens the card list plane; the user's pick arrives later in OnItemUseClick.
            Home.PlaneParentUIRoot.TransitionAndOpenUI(Home.PlaneUIName.UseItemTargetCard, scene, parameter);
        }

        /// <summary>
        /// Called by the card list with the chosen card and count, and asks for confirmation before
        /// reporting. The confirm popup hands back its own count, which overwrites quantity.
        /// Cancelling reports nothing, so neither callback in ItemMaster runs.
        /// </summary>
        protected void OnItemUseClick(Network.API.Models.OwnedCardInfo ownedCardInfo, int itemType, int useQuantity)
        {
            target.selectedCardInfo = ownedCardInfo;
            target.quantity = useQuantity;

            Item.UI.AddExpItemUseConfirmPopup.OpenPopup(ownedCardInfo, itemType, useQuantity, scene,
                (int quantity) =>
                {
                    target.quantity = quantity;
                    onSelected(new Some<ItemTargetCard>(target));
                },
                () => { });
        }
    }

    public class TargetSelectorNon : TargetSelector<ItemTargetNon>
    {
        /// <summary>
        /// Held so the confirm callback can read the count the user set.
        /// </summary>
        Item.UI.BoostItemUseConfirmPopup selectCountPopup;

        public TargetSelectorNon(Scene scene) : base(scene) { }

        public override void Run(ItemData itemData, Action<Option<ItemTargetNon>> callback)
        {
            // The confirm lambda reads selectCountPopup. It works only if the popup invokes it
            // after OpenPopup has returned and this field is assigned.
            selectCountPopup = Item.UI.BoostItemUseConfirmPopup.OpenPopup(itemData, scene,
                () =>
                {
                    if (callback != null)
                    {
                        callback(new Some<ItemTargetNon>(new ItemTargetNon { quantity = selectCountPopup.Count }));
                    }
                },
                () =>
                {
                    callback(new None<ItemTargetNon>());
                });
        }
    }

    public class TargetSelectorRation : TargetSelector<ItemTargetRation>
    {
        public TargetSelectorRation(Scene scene) : base(scene) { }

        public override void Run(ItemData itemData, Action<Option<ItemTargetRation>> callback)
        {
            Shop.UI.Canvas.RationSupplyPopupUI.Open(scene, Shop.UI.Canvas.RationSupplyCost.Item,
                (model) =>
                {
                    if (callback != null)
                    {
                        // Quantity is fixed at 1. The chosen product model is what CallAPI later
                        // passes to the shop purchase.
                        callback(new Some<ItemTargetRation>(new ItemTargetRation(model) { quantity = 1 }));
                    }
                },
                () =>
                {
                    callback(new None<ItemTargetRation>());
                });
        }
    }


    /// <summary>
    /// アイテムの使い道を入れるコンテナ
    /// </summary>
    public abstract class ItemTarget
    {
        /// <summary>
        /// Defaults to 1, so a target that never sets a count still uses one item. CallAPI reads it
        /// through GetQuantity.
        /// </summary>
        public int quantity = 1;

        public int GetQuantity()
        {
            return quantity;
        }
    }

    /// <summary>
    /// カードに経験値を与える時、どのカードに与えるのかを入れる
    /// </summary>
    public class ItemTargetCard : ItemTarget
    {
        public Network.API.Models.OwnedCardInfo selectedCardInfo;

        /// <summary>
        /// Used by TargetSelectorCard, which fills in the card and count after the user picks.
        /// </summary>
        public ItemTargetCard() { }

        public ItemTargetCard(Network.API.Models.OwnedCardInfo ownedCardInfo)
        {
            selectedCardInfo = ownedCardInfo;
        }
    }

    /// <summary>
    /// 何もターゲットに指定する必要が無いときのターゲット。
    /// </summary>
    public class ItemTargetNon : ItemTarget { }

    /// <summary>
    /// レーション補給の時にどの指令を選択したか入れるコンテナ
    /// </summary>
    public class ItemTargetRation : ItemTarget
    {
        public Shop.Repository.ShowcaseProductModel model;

        public ItemTargetRation() { }

        public ItemTargetRation(Shop.Repository.ShowcaseProductModel model)
        {
            this.model = model;
        }
    }
}
