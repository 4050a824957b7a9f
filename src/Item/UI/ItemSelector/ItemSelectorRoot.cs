/*
 * Controls the owned-item screen. On first start it adds the pillar decorations and fills the
 * scroll view with the ids of owned items in item-type order. It also handles the back and home
 * buttons. A row's use button calls OnItemSelected, which runs the item use flow and, after a
 * successful use, raises onItemUpdated so every row reloads its data. IsPrepared turns true once
 * setup has finished.
 */
using UnityEngine;
using System.Collections;
using Belretec.Common;
using Belretec.Home;
using Belretec.Common.Cache;
using Belretec.Network.API.Models;
using Belretec.Common.UI;
using System.Collections.Generic;
using Belretec.Common.Storage;
using Belretec.Common.Sounds.CriWare;
using Belretec.Constants;

namespace Belretec.Item.UI.ItemSelector
{
    public class ItemSelectorRoot : HomeSingletonMonoBehaviour<ItemSelectorRoot>, IAutoCreate,
        Card.UI.BackButton.IBackButtonOwner, Card.UI.HomeButton.IHomeButtonOwner, IPlaneUIStarter
    {
        [SerializeField]
        private ItemScrollView scrollView;
        [SerializeField]
        private RectTransform scrollViewParent;

        private bool is_prepared = false;
        public bool IsPrepared { get => is_prepared; }
        private bool is_started = false;

        public event System.Action onItemUpdated;

        /// <summary>
        /// Runs Start as a coroutine so the caller can wait on it. Unity also calls Start itself,
        /// but the setup runs only once; a later call waits until it is prepared.
        /// </summary>
        public Coroutine Init()
        {
            return StartCoroutine(Start());
        }

        /// <summary>
        /// is_started is set before the one-frame wait, so a call arriving during that frame waits
        /// for is_prepared instead of building the parts twice.
        /// </summary>
        public IEnumerator Start()
        {
            if (is_started)
            {
                while (!is_prepared)
                {
                    yield return null;
                }
                yield break;
            }
            is_started = true;
            yield return null;

            InitUIParts();
            InitScrollView();

            is_prepared = true;
            yield break;
        }

        /// <summary>
        /// UIパーツの初期化
        /// </summary>
        private void InitUIParts()
        {
            CreateShortPillar(scrollViewParent);
        }

        private static void CreateShortPillar(RectTransform rootTransform)
        {
            // 左列柱
            var leftPillarTransform = CommonUIInstantiater.LeftCardListPillar(rootTransform);
            leftPillarTransform.anchorMin = new Vector2(0, 1);
            leftPillarTransform.anchorMax = new Vector2(0, 1);
            leftPillarTransform.pivot = new Vector2(0.5f, 1);
            leftPillarTransform.anchoredPosition = new Vector2(0, 0);
            // Pillars hang from the parent's top corners, centred on its left and right edges, and
            // run 20 units longer than its current height.
            leftPillarTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, rootTransform.rect.height + 20f);

            // 右列柱
            var rightPillarTransform = CommonUIInstantiater.RightCardListPillar(rootTransform);
            rightPillarTransform.anchorMin = new Vector2(1, 1);
            rightPillarTransform.anchorMax = new Vector2(1, 1);
            rightPillarTransform.pivot = new Vector2(0.5f, 1);
            rightPillarTransform.anchoredPosition = new Vector2(0, 0);
            rightPillarTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, rootTransform.rect.height + 20f);
        }

        /// <summary>
        /// スクロールビューの初期化
        /// </summary>
        private void InitScrollView()
        {
            var itemInfoList = GetItemList();
            // Sets the message the scroll view shows when no owned item is listed.
            scrollView.SetEmptyScrollViewMessage(scrollViewParent, "<size=48>現在アイテムを所持していません。\n</size><size=40>ショップに行って買ったり、対戦を行うことにより\nアイテムを入手することができます。</size>");
            scrollView.Init(itemInfoList);
        }

        /// <summary>
        /// 所持しているアイテムを種類順に並べて
        /// そのIDのリストを返す
        /// </summary>
        private List<long> GetItemList()
        {
            // Only items with a positive owned quantity are listed. The subtraction comparator
            // sorts by item type ascending, and since List.Sort is not stable, items sharing a
            // type keep no fixed order.
            var originalInfo = ItemStorage.Instance.GetAll().FindAll(data => (data.OwnedQuantity > 0));
            originalInfo.Sort((a, b) => a.itemType - b.itemType);
            return originalInfo.ConvertAll<long>(data => data.id);
        }

        /// <summary>
        /// ItemScrollItemBuilderで選択されたアイテムを受け取って使用する
        /// </summary>
        /// <param name="itemData"></param>
        public void OnItemSelected(ItemData itemData)
        {
            // Passes no target and no failure callback. After a successful use it plays the use
            // sound and raises onItemUpdated.
            ItemUsePopupController.UseItem(gameObject.scene, itemData.itemType, null,
                () =>
                {
                    ISoundPlayableExtension.Play(SoundConst.UseItemSEPath);
                    onItemUpdated?.Invoke();
                },
                null);
        }

        public void ClickBackButton()
        {
            // Back returns to the home entrance plane, while the home button opens the home UI.
            PlaneParentUIRoot.TransitionAndOpenUI(PlaneUIName.HomeEntrance, gameObject.scene);
        }

        public void ClickHomeButton()
        {
            PlaneParentUIRoot.TransitionAndOpenHomeUI(gameObject.scene);
        }
    }
}
