/*
 * Screen root for picking the card that will receive an item. Start refreshes the owned card,
 * flaunt and deck caches one after another, builds the decorative UI and the scroll view, then
 * reads the SelectorParameter from the plane parent to set the item and the use callback; the
 * screen is marked prepared one frame later. Children report picks through CardSelected, which
 * raises OnSelectedCardChanged for the scroll items, the preview and the use button. UseItem then
 * hands the card, item type and quantity to the stored callback.
 */
using Belretec.Card.UI.BackButton;
using Belretec.Card.UI.HomeButton;
using UnityEngine;
using System.Collections.Generic;
using System;
using Belretec.Common;
using Belretec.Common.Enum;
using Belretec.Common.UI;
using Elrezo;
using Belretec.Network.API.Models.Responses;
using Belretec.Network.API.Models;
using Belretec.Common.Cache;
using Belretec.Common.Storage.Local;
using Belretec.Network;
using Belretec.Home;
using System.Collections;
using Belretec.Common.Storage;

namespace Belretec.Item.UI.CardSelector
{
    /// <summary>
    /// State ids for the root; Normal is both the default state and the key of the single child
    /// added in SetChildRoot.
    /// </summary>
    public class CardSelectorState
    {
        public const int Normal = 1;
    }

    public class CardSelectorUIRoot : OwnedCardUIPrefabRoot<
        CardSelectorUIRoot,
        CardSelectorUIChild,
        CardSelectorScrollView>,
        IBackButtonOwner,
        IHomeButtonOwner,
        IHomeSingletonMonoBehaviour,
        IPlaneUIStarter
    {
        /// <summary>
        /// 個別パラメータ
        /// </summary>
        public class SelectorParameter
        {
            /// <summary>
            /// Called by UseItem with the chosen card, the item type and the use quantity.
            /// </summary>
            public Action<OwnedCardInfo, int, int> onSelected;

            /// <summary>
            /// Read by Start to build the item display and set itemType.
            /// </summary>
            public ItemData itemData;
        }

        /// <summary>
        /// Shared access point that the scroll items, builders and responders use to reach this
        /// root.
        /// </summary>
        public static CardSelectorUIRoot Instance => OneSceneSingletonMonoBehaviourInstanceGetter<CardSelectorUIRoot>.GetInstance();

        public override int DefaultState => CardSelectorState.Normal;
        public override UIUsingSortAndFilter UIId => UIUsingSortAndFilter.CardSelector;

        [SerializeField]
        private RectTransform titleParentTransform;
        [SerializeField]
        private RectTransform paletteParentTransform;
        [SerializeField]
        private RectTransform plateParentTransform;
        [SerializeField]
        private UseItemBuilder itemBuilder;
        [SerializeField]
        private CardSelectorSelectedCardBuilder selectedCardBuilder;
        [SerializeField]
        private RectTransform itemDescriptionTransform;

        private int itemType;
        /// <summary>
        /// Starts at 1. UpdateItem sends it to the item display and to OnUseQuantityChanged, and
        /// UseItem passes it to the callback.
        /// </summary>
        private int useQuantity = 1;
        private long? selectedOwnedCardId;
        public long? SelectedOwnedCardId
        {
            get => selectedOwnedCardId;
            private set { selectedOwnedCardId = value; }
        }
        private Action<OwnedCardInfo, int, int> onItemUseClick;

        /// <summary>
        /// Raised with null once the scroll view is built, then with each id from CardSelected;
        /// listeners treat null as no selection.
        /// </summary>
        public event Action<long?> OnSelectedCardChanged;
        /// <summary>
        /// Carries the item type and the use quantity, and is raised by UpdateItem.
        /// </summary>
        public event Action<int, int> OnUseQuantityChanged;

        protected override void Awake()
        {
            base.Awake();
            // Enters the default state in Awake, before Start's cache refresh begins.
            ChangeState(CardSelectorState.Normal);
        }

        public IEnumerator Start()
        {
            // UI setup waits until this coroutine finishes, because the filter, the card lookups
            // and the deck ribbons all read these caches.
            yield return StartCoroutine(
                NetworkMaster.Instance.MultiManager.WrappedSequentialCR(
                    OwnedCardsCache.Instance.UpdateCacheRequest(),
                    FlauntCardsCache.Instance.UpdateCacheRequest(),
                    DecksCache.Instance.UpdateCacheRequest()));

            InitUI();
            InitScrollView();

            // With no argument from the plane parent, itemType stays 0 and onItemUseClick stays
            // unset until UpdateItem or SetOnItemUseClick is called.
            Option<SelectorParameter> param = PlaneParentUIRoot.GetInstance(gameObject.scene).GetUIArgument<SelectorParameter>();
            if (param.IsDefined)
            {
                SelectorParameter p = param.Get();
                UpdateItem(p.itemData);
                onItemUseClick = p.onSelected;
            }
            yield return null;
            // Set one frame after the setup finishes.
            isPrepared = true;
        }

        private void InitUI()
        {
            // window
            var window = PaperWindowInstantiater.CreateWindow(itemDescriptionTransform);
            // Moved to first sibling so it draws behind the other children of
            // itemDescriptionTransform.
            window.transform.SetAsFirstSibling();

            var plate = MarblePlateInstantiater.CreatePlate(plateParentTransform).SetHalfGrayColor();
            CornerDecorationInstantiater.CreateDecoration(plate.CornerDecorationParent)
                .SetDecoration(CornerDecoration.Corner.TopLeft, CornerDecoration.Pattern.SmallGrass)
                .SetDecoration(CornerDecoration.Corner.TopRight, CornerDecoration.Pattern.Normal)
                .SetDecoration(CornerDecoration.Corner.BottomLeft, CornerDecoration.Pattern.Normal)
                .SetDecoration(CornerDecoration.Corner.BottomRight, CornerDecoration.Pattern.SmallGrass)
                .SetHalfGrayColor();
        }

        private void InitScrollView()
        {
            InstantiatePaletteScrollView();
            // The filter is assigned before the view is reset, so item setup can read it.
            mainScrollView.AvalableFilter = AvalableFilter;
            ResetScrollView();
            // Broadcasts the empty selection so listeners start in the no-card state; for example,
            // the use button is disabled.
            OnSelectedCardChanged?.Invoke(null);
        }

        private void OnBenchUpdated(List<long?> bench) => Debug.Log(bench);

        // スクロールビューを未選択状態にリセットする
        public void ResetScrollView() => InitMainScrollView(null);

        private void InstantiatePaletteScrollView()
        {
            var cardScrollViewParameters = new CardScrollViewParameters
            {
                sortAndFilterButtonParent = titleParentTransform,
            };
            InstantiateMainScrollView(cardScrollViewParameters, paletteParentTransform);
        }

        /// <summary>
        /// Cards missing from OwnedCardsCache or already at MaxLevel cannot be selected; for
        /// example, a card at level 50 of a maximum 50 is grayed out.
        /// </summary>
        private bool AvalableFilter(long ownedCardId)
        {
            Option<OwnedCardInfo> cache = OwnedCardsCache.Instance.GetById(ownedCardId);
            if (cache.IsEmpty) return false;
            OwnedCardInfo ownedCard = cache.Get();
            if (ownedCard.MaxLevel == ownedCard.Level) return false;
            return true;
        }

        public void SetOnItemUseClick(Action<OwnedCardInfo, int, int> onItemUseClick) => this.onItemUseClick = onItemUseClick;
        /// <summary>
        /// Only logs a warning when itemBuilder is unassigned. Otherwise it stores the item type,
        /// rebuilds the item display at the current quantity, and notifies listeners such as the
        /// selected card preview, which then recomputes the experience per item.
        /// </summary>
        public void UpdateItem(ItemData itemData)
        {
            if (itemBuilder == null)
            {
                Debug.LogWarning("missing itemBuilder.");
                return;
            }
            itemType = itemData.itemType;
            itemBuilder.Build((ItemType)itemData.itemType);
            itemBuilder.UpdateUseQuantity(useQuantity);
            OnUseQuantityChanged?.Invoke(itemType, useQuantity);
        }

        public void CardSelected(long? selectedOwnedCardId)
        {
            Debug.Log("CardSelected" + selectedOwnedCardId);

            // Stores the id before raising the event, so handlers that read SelectedOwnedCardId
            // see the new value.
            SelectedOwnedCardId = selectedOwnedCardId;
            OnSelectedCardChanged?.Invoke(SelectedOwnedCardId);
        }
        /// <summary>
        /// Guards against a press with no selection or with a card no longer in OwnedCardsCache; in
        /// both cases an error is logged and the callback is not called.
        /// </summary>
        public void UseItem()
        {
            if (SelectedOwnedCardId == null)
            {
                Debug.LogError("Undefined state: undefined OwnedCardId");
                return;
            }
            Option<OwnedCardInfo> ownedCardCache = OwnedCardsCache.Instance.SafeGetById((long)SelectedOwnedCardId);
            if (ownedCardCache.IsEmpty)
            {
                Debug.LogError("Undefined state: no OwnedCardInfo");
                return;
            }
            onItemUseClick?.Invoke(ownedCardCache.Get(), itemType, useQuantity);
        }

        protected override void SetChildRoot()
        {
            // Adds the child as a component on this game object under the Normal key.
            childDictionary.Add(CardSelectorState.Normal, gameObject.AddComponent<CardSelectorUIChild>());
        }

        public override void ClickBackButton()
        {
            // Back opens the UseItemSelect plane UI in this scene.
            PlaneParentUIRoot.TransitionAndOpenUI(PlaneUIName.UseItemSelect, gameObject.scene);
        }

        public override void ClickHomeButton()
        {
            PlaneParentUIRoot.TransitionAndOpenHomeUI(gameObject.scene);
        }
    }
}
