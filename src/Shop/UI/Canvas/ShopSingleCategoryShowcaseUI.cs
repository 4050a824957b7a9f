/*
 * Opens a modal shop window limited to gem or gold products and keeps the owned-currency counters
 * current while it is open. Each static opener pushes the canvas onto the scene's CanvasStack and
 * calls Init. InitAsync sends one product refresh request and waits for the repository. It then
 * builds the window, fills the counters and subscribes to cache overwrites, and only then shows
 * the canvas. Overwrites only raise a flag, and LateUpdate turns that flag into one counter
 * refresh. Closing plays the hide animation before the caller's onClose runs.
 */
using System.Collections;
using System.Collections.Generic;
using Belretec.Common;
using Belretec.Common.Cache;
using Belretec.Common.Enum;
using Belretec.Common.UI;
using Belretec.Common.UI.UICanvas;
using Belretec.Network.API.Models;
using Belretec.Network.API.Models.Responses;
using Belretec.Shop.Repository;
using Belretec.Shop.UI.Parts;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Serialization;

namespace Belretec.Shop.UI.Canvas
{
    public class ShopSingleCategoryShowcaseUI : AnimationUICanvasBehaviour
    {
        /// <summary>
        /// Format string whose placeholder InitUI fills with the gem or gold label to build the
        /// window title.
        /// </summary>
        private const string Title = "{0}購入";

        /// <summary>
        /// Directory name that both static openers pass to CanvasStack.OpenCanvasByDirName.
        /// </summary>
        private const string CanvasPrefabDir = "Shop/Canvas";

        [SerializeField]
        private RectTransform windowRectTransform;

        [SerializeField]
        private RectTransform showcaseTransform;

        [SerializeField]
        private ShowcaseProductScrollView productScrollView;

        [SerializeField]
        private GameObject ownedGoldObject;

        [SerializeField]
        private GameObject ownedGemObject;

        [SerializeField]
        private CountUpText freeGemCountText;

        [SerializeField]
        private CountUpText paidGemCountText;

        [SerializeField]
        private CountUpText goldCountText;

        public override bool IsPrefab => true;
        public override bool IsModal => true;

        /// <summary>
        /// Lets AddEventHandlers subscribe to OnOverwrite at most once, and lets
        /// RemoveEventHandlers unsubscribe only after a subscription was made.
        /// </summary>
        private bool areEventHandlersAdded = false;

        /// <summary>
        /// Set by the cache event and cleared in UpdateUserStatusCache, so several overwrites
        /// within one frame cause a single counter refresh in LateUpdate.
        /// </summary>
        private bool needUpdateUserStatus = false;

        private System.Action onClose;

        public void Init(ShopShowCaseArgument arg, System.Action onClose)
        {
            // The coroutine runs on the shared CoroutineRunner, not on this component; the canvas
            // stays hidden until InitAsync reaches Show.
            CoroutineRunner.Instance.SafeStartCoroutine(InitAsync(arg, onClose), null);
        }

        /// <summary>
        /// Sends exactly one request: payment products for Gem, shop products for every other
        /// category.
        /// </summary>
        public IEnumerator InitAsync(ShopShowCaseArgument arg, System.Action onClose)
        {
            this.onClose = onClose;
            var repository = ShowcaseModelRepository.GetInstance(gameObject.scene);
            var requests = new List<Network.RequestInfoBase>();

            if (arg.Category == ShopShowCaseType.Gem)
            {
                requests.Add(repository.UpdatePaymentProductsRequest());
            }
            else
            {
                requests.Add(repository.UpdateShopProductsRequest());
            }
            // Yields until the sequential request coroutine ends, and only then starts polling the
            // repository.
            yield return StartCoroutine(Network.NetworkMaster.Instance.MultiManager.WrappedSequentialCR(requests));

            // Polls once per frame; if the repository never reports prepared, the UI is never
            // built or shown.
            while (!repository.IsPrepared)
            {
                yield return null;
            }

            // The UI is built and the counters are filled from the current cache before the
            // subscription, so only later overwrites set the refresh flag.
            InitUI(arg);
            UpdateUserStatusCache();
            AddEventHandlers();
            Show(null);
        }

        private void InitUI(ShopShowCaseArgument arg)
        {
            var title = Title.Fmt(arg.Category == ShopShowCaseType.Gem ? "ジェム" : "ゴールド");
            var window = WindowInstantiater.CreateWindow(windowRectTransform, OnCanvasClose, title);
            // SetAsFirstSibling moves the created window to the start of the sibling list, so it
            // is drawn beneath the canvas's other children.
            window.transform.SetAsFirstSibling();

            var showcase = InnerWindowInstantiater.CreateWindow(showcaseTransform);
            showcase.SetAsFirstSibling();
            // One owned-currency panel is active for Gem and the other for Gold; for any other
            // category both stay inactive.
            ownedGoldObject.SetActive(arg.Category == ShopShowCaseType.Gold);
            ownedGemObject.SetActive(arg.Category == ShopShowCaseType.Gem);
            productScrollView.SetEmptyScrollViewMessage(showcaseTransform, "該当する商品はありません");
            productScrollView.OnClickCategory(arg);
        }

        public void AddEventHandlers()
        {
            if (areEventHandlersAdded)
            {
                return;
            }
            areEventHandlersAdded = true;

            UserStatusCache.Instance.OnOverwrite += OnOverwriteUserStatusCache;
        }

        public void RemoveEventHandlers()
        {
            if (!areEventHandlersAdded)
            {
                return;
            }
            areEventHandlersAdded = false;

            // The null check skips unsubscribing when no cache instance exists at removal time.
            if (UserStatusCache.Instance != null)
            {
                UserStatusCache.Instance.OnOverwrite -= OnOverwriteUserStatusCache;
            }
        }

        private void LateUpdate()
        {
            if (needUpdateUserStatus)
            {
                UpdateUserStatusCache();
            }
        }

        private void OnOverwriteUserStatusCache()
        {
            needUpdateUserStatus = true;
        }

        private void UpdateUserStatusCache()
        {
            // The flag is cleared first. If the cache holds no user status, both gem counters
            // target 0.
            needUpdateUserStatus = false;
            var masterUserTreasure = UserStatusCache.Instance.SafeGet().Map(userStatus => userStatus.userStatusInfo.userTreasureInfo);
            freeGemCountText.SetDestination(masterUserTreasure.Map(ut => ut.freeGem).GetOrElse(0));
            paidGemCountText.SetDestination(masterUserTreasure.Map(ut => ut.paidGem).GetOrElse(0));
            goldCountText.SetDestination(UserStatusCache.Instance.GetTreausreByEnum(TreasureEnum.Gold));
        }

        /// <summary>
        /// The gem argument carries the price. The canvas becomes visible only after InitAsync
        /// finishes.
        /// </summary>
        public static void OpenCanvasForGem(Scene scene, int price, System.Action onClose = null)
        {
            var canvasStack = CanvasStack.GetInstance(scene);
            var ui = canvasStack.OpenCanvasByDirName<ShopSingleCategoryShowcaseUI>(CanvasPrefabDir);
            ui.Init(ShopShowCaseArgument.Gem(price), onClose);
        }

        public static void OpenCanvasForGold(Scene scene, System.Action onClose = null)
        {
            var canvasStack = CanvasStack.GetInstance(scene);
            var ui = canvasStack.OpenCanvasByDirName<ShopSingleCategoryShowcaseUI>(CanvasPrefabDir);
            ui.Init(ShopShowCaseArgument.Type(ShopShowCaseType.Gold), onClose);
        }

        /// <summary>
        /// onClose is invoked only after the Hide animation completes, and is skipped when it is
        /// null.
        /// </summary>
        public override void OnCanvasClose()
        {
            Hide(() =>
            {
                onClose?.Invoke();
            });
        }

        /// <summary>
        /// The system back action closes the canvas the same way the window's close button does,
        /// then returns false.
        /// </summary>
        public override bool OnSystemBackWhenOpening()
        {
            OnCanvasClose();
            return false;
        }

        /// <summary>
        /// Drops the cache subscription so the event no longer calls into a destroyed component.
        /// </summary>
        void OnDestroy()
        {
            RemoveEventHandlers();
        }
    }

    // Shop一覧で購入ボタンを押された場合に遷移した時、一種類しか商品が並ばないのでそれに対応するもの
    public class ShopShowCaseArgument
    {
        /// <summary>
        /// The constructor is private, so instances come only from the Gem and Type factories.
        /// </summary>
        private ShopShowCaseArgument(ShopShowCaseType category, int price)
        {
            this.Category = category;
            this.Price = price;
        }

        public ShopShowCaseType Category { get; protected set; }
        public int Price { get; protected set; }

        public static ShopShowCaseArgument Gem(int price)
        {
            return new ShopShowCaseArgument(ShopShowCaseType.Gem, price);
        }

        /// <summary>
        /// Arguments built here carry price 0. Only Gem stores a caller-supplied price.
        /// </summary>
        public static ShopShowCaseArgument Type(ShopShowCaseType type)
        {
            return new ShopShowCaseArgument(type, 0);
        }
    }
}
