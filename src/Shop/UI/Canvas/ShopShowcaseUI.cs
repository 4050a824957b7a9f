/*
 * Shows the shop's category-tabbed product shelf and keeps its gem counters current. Start reads
 * an optional ShopShowcaseUIArgument for the first category, refreshes shop and payment products,
 * and waits for the repository. It then builds the side pillars and the UI, and last of all sets
 * IsPrepared. The category buttons call back into OnClickCategory, which shows the wide list for
 * Recommend and the normal list for every other category. Handlers for user status overwrites and
 * repository updates are subscribed once and removed in OnDestroy.
 */
using System.Collections;
using UnityEngine;
using Belretec.Card.UI.BackButton;
using Belretec.Card.UI.HomeButton;
using Belretec.Constants;
using Belretec.Common;
using Belretec.Common.Cache;
using Belretec.Common.Enum;
using Belretec.Common.UI;
using Belretec.Home;
using Elrezo;
using Belretec.Network;
using Belretec.Network.API.Models;
using Belretec.Network.API.Models.Responses;
using Belretec.Shop.Repository;
using Belretec.Shop.UI.Parts;
using Belretec.Common.UI.SceneTransition;
using Belretec.Common.UI.UICanvas;
using Belretec.Common.Sounds;

namespace Belretec.Shop.UI.Canvas
{
    /// <summary>
    /// ショップ棚
    /// </summary>
    public class ShopShowcaseUI : Belretec.Home.HomeSingletonMonoBehaviour<ShopShowcaseUI>, IBackButtonOwner, IHomeButtonOwner, IPlaneUIStarter, IShowcaseCategoryButtonClick
    {
        /// <summary>
        /// ショーケースのワークスペース
        /// </summary>
        [SerializeField]
        private RectTransform showcaseTransform;

        [SerializeField]
        private ShowcaseCategoryButtons categoryButtons;

        /// <summary>
        /// 商品スクロール
        /// </summary>
        [SerializeField]
        private ShowcaseProductScrollView normalItemScrollView;
        [SerializeField]
        private ShowcaseProductScrollView wideItemScrollView;

        /// <summary>
        /// ジェム表示（無償）
        /// </summary>
        [SerializeField]
        private CountUpText freeGemText;

        /// <summary>
        /// ジェム表示（有償）
        /// </summary>
        [SerializeField]
        private CountUpText paidGemText;

	    // イベントハンドラが追加されているか
	    private bool areEventHandlersAdded = false;

        // 準備完了したか
        private bool isPrepared = false;
        public bool IsPrepared { get {return this.isPrepared; }}

        /// <summary>
        /// 初期化
        /// </summary>
        private IEnumerator Start()
        {
            // デフォルトのタイプ
            var category = ShopShowCaseType.Recommend;
            {
                // シーン遷移引数を読む
                var opt = SingletonMonoBehaviour<PlaneParentUIRoot>.GetInstance(this.gameObject.scene).GetUIArgument<ShopShowcaseUIArgument>();
                // Without an argument, the shelf opens on Recommend.
                if (opt.IsDefined)
                {
                    category = opt.Get().Category;
                }
            }

            var showcase = SingletonMonoBehaviour<ShowcaseModelRepository>.GetInstance(gameObject.scene);
            // ユーザーステータスと商品情報が最新になってるか確認する
            yield return StartCoroutine(NetworkMaster.Instance.MultiManager.WrappedSequentialCR(
                showcase.UpdateShopProductsRequest(),
                showcase.UpdatePaymentProductsRequest()
                )
            );

            // Polls once per frame until the repository's product data is ready.
            while (!showcase.IsPrepared)
            {
                yield return null;
            }
            CreateShortPillar(showcaseTransform);

            // If the chosen category has no product ids, Gem opens instead; for example, an empty
            // Recommend shelf falls back to Gem.
            if (showcase.GetByCategory(category).ShowcaseProductIdList.IsNullOrEmpty())
            {
                category = ShopShowCaseType.Gem;
            }

            InitUI(category);

            // Set only after InitUI, so IsPrepared stays false while data is still loading.
            isPrepared = true;
        }

        /// <summary>
        /// UI非同期初期化処理
        /// </summary>
        private void InitUI(ShopShowCaseType defaultCategory)
        {
            // Both lists get the same empty-state message, since either one may be shown.
            normalItemScrollView.SetEmptyScrollViewMessage(normalItemScrollView.gameObject.transform as RectTransform, "該当する商品はありません");
            wideItemScrollView.SetEmptyScrollViewMessage(wideItemScrollView.gameObject.transform as RectTransform, "該当する商品はありません");

            // Passes this object as the click target, so category selections arrive in
            // OnClickCategory.
            categoryButtons.InitCategoryButtons(defaultCategory, this);
            AddEventHandlers();
            // Called once directly so the gem counters show the cached values without waiting for
            // the next overwrite event.
            OnOverwriteUserStatusCache();
		}

        /// <summary>
        /// 短いPillar生成
        /// 文言が増えて縦に長くなる想定で
        /// </summary>
        private static void CreateShortPillar(RectTransform rootTransform)
        {
            // 左側
            {
                // Each pillar is anchored to a top corner with a top-centre pivot and made 25
                // units taller than the workspace. For example, a 600-high workspace gets 625-high
                // pillars that reach 25 below its bottom edge.
                var pillarUpL = CommonUIInstantiater.LeftCardListPillar(rootTransform);

                pillarUpL.anchorMin = new Vector2(0, 1);
                pillarUpL.anchorMax = new Vector2(0, 1);
                pillarUpL.pivot = new Vector2(0.5f, 1);
                pillarUpL.anchoredPosition = new Vector2(0, 0);
                pillarUpL.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, rootTransform.rect.height + 25f);
            }

            // 右側
            {
                var pillarUpR = CommonUIInstantiater.RightCardListPillar(rootTransform);

                pillarUpR.anchorMin = new Vector2(1, 1);
                pillarUpR.anchorMax = new Vector2(1,1);
                pillarUpR.pivot = new Vector2(0.5f, 1);
                pillarUpR.anchoredPosition = new Vector2(0, 0);
                pillarUpR.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, rootTransform.rect.height + 25f);
            }
        }

        /// <summary>
        /// イベントハンドラ登録
        /// </summary>
        public void AddEventHandlers()
        {
            // The flag keeps a second call from subscribing the same handlers twice.
            if (areEventHandlersAdded) return;
            areEventHandlersAdded = true;

            BaseCache<UserStatusCache, Belretec.Network.API.Models.Responses.UserStatusResponseInfo>.Instance.OnOverwrite += OnOverwriteUserStatusCache;
            SingletonMonoBehaviour<ShowcaseModelRepository>.GetInstance(gameObject.scene).OnUpdated += OnShowcaseModelUpdated;
        }

        /// <summary>
        /// イベントハンドラ削除
        /// </summary>
        public void RemoveEventHandlers()
        {
            if (!areEventHandlersAdded) return;
            areEventHandlersAdded = false;
            // Each unsubscribe is guarded, so it is skipped when the cache instance or the
            // repository is null at destruction time.
            if (BaseCache<UserStatusCache, Belretec.Network.API.Models.Responses.UserStatusResponseInfo>.Instance != null)
            {
                BaseCache<UserStatusCache, Belretec.Network.API.Models.Responses.UserStatusResponseInfo>.Instance.OnOverwrite -= OnOverwriteUserStatusCache;
            }

            if(SingletonMonoBehaviour<ShowcaseModelRepository>.GetInstance(gameObject.scene) != null)
            {
                SingletonMonoBehaviour<ShowcaseModelRepository>.GetInstance(gameObject.scene).OnUpdated -= OnShowcaseModelUpdated;
            }
        }

        protected override void OnDestroy()
        {
            // Handlers are removed before base teardown so the cache and the repository stop
            // calling into this object.
            RemoveEventHandlers();
            base.OnDestroy();
        }

        /// <summary>
        /// ユーザーステータス更新ハンドラ
        /// </summary>
        private void OnOverwriteUserStatusCache()
        {
            // If the cache holds nothing, both counters are given 0 as their destination;
            // otherwise they get the free and paid gem amounts from the user's treasure info.
            var userTreasures =
                BaseCache<UserStatusCache, Belretec.Network.API.Models.Responses.UserStatusResponseInfo>
                    .Instance
                    .SafeGet()
                    .Map(us => us.userStatusInfo.userTreasureInfo);

            freeGemText.SetDestination(
                userTreasures
                    .Map(ut => ut.freeGem)
                    .GetOrElse(0));

            paidGemText.SetDestination(
                userTreasures
                    .Map(ut => ut.paidGem)
                    .GetOrElse(0));
        }

        /// <summary>
        /// 商品モデル更新ハンドラ
        /// </summary>
        private void OnShowcaseModelUpdated()
        {
            // After a repository update, reselects the current category through the category
            // buttons.
            OpenShowcase(categoryButtons.CurrentType);
        }

        /// <summary>
        /// 戻るボタンクリックハンドラ Triggerから呼ばれる
        /// </summary>
        private void OnPushBackButton()
        {
            ClickBackButton();
        }

        /// <summary>
        /// 戻るボタン押下時の処理
        /// </summary>
        public void ClickBackButton()
        {
            // Pops back to the HomeEntrance plane UI.
            SingletonMonoBehaviour<Belretec.Home.PlaneParentUIRoot>.GetInstance(gameObject.scene).PopUI(PlaneUIName.HomeEntrance);
        }

        /// <summary>
        /// ホームボタン押下時の処理
        /// </summary>
        public void ClickHomeButton()
        {
            PlaneParentUIRoot.TransitionAndOpenHomeUI(gameObject.scene);
        }

        /// <summary>
        /// 指定したカテゴリを開く
        /// </summary>
        /// <param name="showcaseId">Showcase identifier.</param>
        public void OpenShowcase(ShopShowCaseType showcaseId)
        {
            categoryButtons.SelectButton(showcaseId);
        }

        #region IShowcaseCategoryButtonClick

        public void OnClickCategory(ShopShowCaseType categoryId)
        {
            // Only one scroll view is active at a time, and only the active one receives the
            // category argument.
            if (categoryId == ShopShowCaseType.Recommend)
            {
                normalItemScrollView.gameObject.SetActive(false);
                wideItemScrollView.gameObject.SetActive(true);
                wideItemScrollView.OnClickCategory(ShopShowCaseArgument.Type(categoryId));
            }
            else
            {
                normalItemScrollView.gameObject.SetActive(true);
                wideItemScrollView.gameObject.SetActive(false);
                normalItemScrollView.OnClickCategory(ShopShowCaseArgument.Type(categoryId));
            }
        }

        #endregion
    }
}
