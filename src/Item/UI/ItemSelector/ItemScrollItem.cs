/*
 * Scroll row parts for the item list. Each row holds the ItemData it shows. Its builder fills the
 * row from ItemStorage by id, shows the use button only for items usable in this scene, and
 * forwards a button press to ItemSelectorRoot. Taps are handled by that button rather than the
 * responder. Each builder also subscribes to the root's onItemUpdated, so every row reloads its
 * data after an item is used.
 */
using Belretec.Common.UI.SavingScroll;
using Belretec.Common.Storage;
using UnityEngine.UI;
using System;
using UnityEngine.EventSystems;
using UnityEngine;
using UnityEngine.Events;
using Elrezo;
using Belretec.Common;

namespace Belretec.Item.UI.ItemSelector
{
    /// <summary>
    /// ItemScrollViewに渡すスクロールアイテム
    /// </summary>
    public class ItemScrollItem : AutoMoveScrollItem
    {
        /// <summary>
        /// 内部で利用するアイテムデータ
        /// </summary>
        [HideInInspector]
        public ItemData itemData;
    }

    /// <summary>
    /// ItemScrollItemのビルド
    /// </summary>
    public class ItemScrollItemBuilder : AutoMoveScrollItemBuilder<ItemScrollItem>
    {
        [SerializeField]
        private UseItemBuilder useItemBuilder;
        [SerializeField]
        private Button useButton;

        private bool isInitialized;

        /// <summary>
        /// The event subscription and button listener are set up once per builder.
        /// RemoveAllListeners also drops any listener wired in the prefab before SelectItem is
        /// added.
        /// </summary>
        private void Init()
        {
            //2回呼ばれないように制御
            if (isInitialized) { return; }
            isInitialized = true;
            OneSceneSingletonMonoBehaviour<Item.UI.ItemSelector.ItemSelectorRoot>.Instance.onItemUpdated += () => UpdateQuantity();
            useButton.onClick.RemoveAllListeners();
            useButton.onClick.AddListener(SelectItem);
        }

        /// <summary>
        /// UpdateQuantity must run before UpdateUseButton, which reads the itemData it sets.
        /// </summary>
        protected override void Init(long id)
        {
            Init();
            UpdateQuantity();
            UpdateUseButton();
        }

        public void UpdateQuantity()
        {
            // If the id is not in storage, the row keeps its previous itemData and icon.
            var itemMasterOption = ItemStorage.Instance.GetDataById(Id);
            if (itemMasterOption.IsDefined)
            {
                scrollItem.itemData = itemMasterOption.Get();
                useItemBuilder.Build((Common.Enum.ItemType)scrollItem.itemData.itemType);
            }
        }

        private void UpdateUseButton()
        {
            var use = scrollItem.itemData.isUseInUseItemScene;
            useButton.gameObject.SetActive(use);
        }

        public override void ReleaseResources()
        {
        }

        private void SelectItem()
        {
            if (scrollItem.itemData.isUseInUseItemScene)
            {
                OneSceneSingletonMonoBehaviour<Item.UI.ItemSelector.ItemSelectorRoot>.Instance.OnItemSelected(scrollItem.itemData);
            }
        }

        protected override void Hide()
        {
        }
    }

    /// <summary>
    /// Itemを選択できるようにするスコープ
    /// 親クラスを参照
    /// </summary>
    public class ItemScrollItemResponder : AutoMoveScrollItemResponder<ItemScrollItem>
    {
        /// <summary>
        /// プレハブでイベントハンドリングしたかったが
        /// プレハブの継承が機能しなくてできなかったので
        /// ビルドでやる
        /// </summary>
        protected override void OnPointerClick(PointerEventData eventData)
        {
        }
    }

    public class ItemScrollStorekeeper : AutoMoveScrollStorekeeper<ItemScrollView, ItemScrollItem>
    {
    }

    public class ItemScrollView : AutoMoveScrollView
    {
    }
}
