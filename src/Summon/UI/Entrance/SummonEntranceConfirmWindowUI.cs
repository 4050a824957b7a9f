/*
 * Shows a confirmation window before a summon. ShowWindow stores the gacha model and its
 * callbacks, fills in the texts and the OK button, and subscribes to user status overwrites. An
 * overwrite only sets a flag; the next Update then rebuilds the texts and buttons so they follow
 * the new balance. When the cost can't be paid, OK instead offers to buy gems or gold. For other
 * treasure types it runs a shop lookup whose product goes to the shop callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Belretec.Common;
using Belretec.Common.Cache;
using Belretec.Common.Enum;
using Belretec.Common.Storage.Local;
using Belretec.Common.UI;
using Belretec.Common.UI.Input;
using Belretec.Constants;
using Belretec.Network;
using Belretec.Shop.Repository;
using Belretec.Summon.UI.Models;
using UnityEngine;
using UnityEngine.UI;

namespace Belretec.Summon.UI.Entrance
{
    public partial class SummonEntranceConfirmWindowUI : AnimationUICanvasBehaviour
    {
        /// <summary>
        /// Groups digits with commas, e.g. a cost of 12345 shows as 12,345.
        /// </summary>
        const string CountFormat = "{0:#,0}";
        const string Title       = "召喚確認";
        const string Label       = "{0}を消費して召喚を行います";
        const string Message     = "召喚を<color=#DA5B10FF>{0}</color>回行います";
        const string Warning     = "※{0}の数が足りません";
        const string CostType    = "消費{0}数";

        [SerializeField] RectTransform windowTransform;
        [SerializeField] RectTransform paperTransform;
        [SerializeField] Text          labelText;
        [SerializeField] Text          mainMessageText;
        [SerializeField] Text          shortageText;
        [SerializeField] Text          summonCostTypeText;
        [SerializeField] Text          summonCostText;

        [SerializeField] Image summonGemCostIcon;
        [SerializeField] Image summonGoldCostIcon;

        [SerializeField] ButtonEventTrigger okButtonTrigger;
        [SerializeField] Image              okTargetImage;
        [SerializeField] Sprite             okButtonSprite;
        [SerializeField] Sprite             buyGemSprite;
        [SerializeField] Sprite             buyGoldSprite;
        [SerializeField] Sprite             goShopSprite;
        [SerializeField] ButtonEventTrigger cancelButton;

        GachaModel model;

        MessageWindow messageWindow;

        Action                 onOK;
        Action                 onBuyGem;
        Action                 onBuyGold;
        Action                 onCancel;
        Action<ShowcaseProductModel> onGoShop;
        bool                   needUpdate;

        /// <summary>
        /// Builds the frame and the paper background; as the first sibling, the paper draws behind
        /// the window's other children.
        /// </summary>
        public void Init()
        {
            var window = WindowInstantiater.CreateWindow(windowTransform, Title);
            window.ShowBottomBar(true);
            var paper = PaperWindowInstantiater.CreateWindow(paperTransform);
            paper.SetAsFirstSibling();
        }

        public void ShowWindow(
            GachaModel gachaModel,
            Action onOK, Action onCancel,
            Action onBuyGem, Action onBuyGold,
            Action<ShowcaseProductModel> onGoShop)
        {
            model = gachaModel;
            this.onOK = onOK;
            this.onCancel = onCancel;
            this.onBuyGem = onBuyGem;
            this.onBuyGold = onBuyGold;
            this.onGoShop = onGoShop;

            SetupMessages();

            // Each ShowWindow adds one handler and each HideWindow removes one, so the two calls
            // must be paired.
            UserStatusCache.Instance.OnOverwrite += OnUserStatusCacheOverride;
            Show();
        }

        void SetupMessages()
        {
            var treasureType = (TreasureEnum) model.treasureType;
            var itemType     = model.itemType;
            var treasureName = SummonMessage.TreasureName(treasureType, itemType);

            labelText.text = Label.Fmt(treasureName);
            mainMessageText.text = Message.Fmt(model.summonTotal);
            shortageText.text = Warning.Fmt(treasureType.Name());
            summonCostTypeText.text = CostType.Fmt(treasureType.Name());
            summonCostText.text = CountFormat.Fmt(model.cost);

            summonGemCostIcon.enabled = treasureType == TreasureEnum.Gem;
            summonGoldCostIcon.enabled = treasureType == TreasureEnum.Gold;
            // The shortage warning shows only when the model reports the cost can't be paid.
            shortageText.enabled = !model.CanBuy();
            // Buttons are rebuilt on every setup, so their listeners match current affordability.
            InitButton();
        }

        public void HideWindow()
        {
            UserStatusCache.Instance.OnOverwrite -= OnUserStatusCacheOverride;
            Hide();
        }

        public override void CloseScreen()
        {
        }

        /// <summary>
        /// Deferring the rebuild to Update means several overwrites within one frame cause a single
        /// rebuild.
        /// </summary>
        void Update()
        {
            if (needUpdate)
            {
                needUpdate = false;
                SetupMessages();
            }
        }

        void OnUserStatusCacheOverride()
        {
            needUpdate = true;
        }

        /// <summary>
        /// 指定したモデルの商品の購入情報を反映するIEnumerator
        /// </summary>
        IEnumerator GetShopProductEnumerator(TreasureEnum treasureType, long shopGoodsId)
        {
            var repository = ShowcaseModelRepository.GetInstance(
                gameObject.scene);
            // Sends the shop product update through the sequential network wrapper, then polls
            // each frame until the repository reports it is prepared.
            yield return StartCoroutine(NetworkMaster.Instance.MultiManager.WrappedSequentialCR(repository.UpdateShopProductsRequest()));

            while (!repository.IsPrepared)
            {
                yield return null;
            }

            // Find yields null when no product has that id, and onGoShop then receives null.
            var product = repository.GetByTreasureType(treasureType).Find(goods => goods.shopProductId == shopGoodsId);
            onGoShop.SafeCall(product);
            // Restores the listeners that GoToTicketShop cleared before the request.
            InitButton();
        }

        /// <summary>
        /// OK summons when the cost can be paid; otherwise it leads to what is short: gems, gold, or
        /// the ticket in the shop.
        /// </summary>
        void InitButton()
        {
            // Clearing first keeps repeated rebuilds from stacking listeners, since every status
            // change calls this again.
            okButtonTrigger.onClick.RemoveAllListeners();
            cancelButton.onClick.RemoveAllListeners();
            cancelButton.onClick.AddListener(() => onCancel.SafeCall());

            if (model.CanBuy())
            {
                okTargetImage.sprite = okButtonSprite;
                okButtonTrigger.onClick.AddListener(() => onOK.SafeCall());
                return;
            }

            // Gems and gold get their own buy actions; every other treasure type goes to the
            // ticket shop.
            switch ((TreasureEnum) model.treasureType)
            {
                case TreasureEnum.Gem:
                    okTargetImage.sprite = buyGemSprite;
                    okButtonTrigger.onClick.AddListener(() => onBuyGem.SafeCall());
                    break;
                case TreasureEnum.Gold:
                    okTargetImage.sprite = buyGoldSprite;
                    okButtonTrigger.onClick.AddListener(() => onBuyGold.SafeCall());
                    break;
                default:
                    okTargetImage.sprite = goShopSprite;
                    okButtonTrigger.onClick.AddListener(GoToTicketShop);
                    break;
            }
        }

        void GoToTicketShop()
        {
            // Both buttons are emptied while the shop request runs, so neither responds until
            // InitButton runs again after the lookup.
            okButtonTrigger.onClick.RemoveAllListeners();
            cancelButton.onClick.RemoveAllListeners();
            StartCoroutine(GetShopProductEnumerator(TreasureEnum.Item, 1002));
        }
    }
}
