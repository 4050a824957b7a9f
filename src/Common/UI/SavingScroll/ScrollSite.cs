/*
 * Manages one slot of a recycling scroll list: a sized placeholder GameObject under the scroll
 * view's content that holds a before-init object until the real item is created. The constructor
 * builds the placeholder and positions it for its IndexedId, Reset re-targets a recycled or kept
 * slot to a new IndexedId, and Hide parks it far away. Init runs after construction or Reset: it
 * creates the item on first use, lets the storekeeper set its parameters, initializes it with the
 * id and hides the before-init object. The storekeeper reads IsInited, IsInstantiated and
 * IsBeforeInitObjectShowing to decide which slots to initialize and which stack to recycle them
 * into.
 */
using UnityEngine;

namespace Belretec.Common.UI.SavingScroll
{
    public class ScrollSite<TView, TItem>
        where TView : SavingScrollView
        where TItem : ScrollItem
    {
        /// <summary>
        /// Local position a hidden site's foundation is parked at; Hide writes it and the next
        /// Reset replaces it with the computed position.
        /// </summary>
        protected const float InvisiblePositionX = 4096.0f;
        protected const float InvisiblePositionY = 4096.0f;
        protected GameObject foundation;
        protected GameObject beforeInitObject;
        /// <summary>
        /// Stays null until the first Init and is kept across Hide and Reset, which is what lets an
        /// instantiated site be reused without a new Instantiate.
        /// </summary>
        protected TItem item;
        protected IndexedId indexedId;
        protected IScrollStorekeeper<TView, TItem> storekeeper;

        public ScrollSite(IndexedId indexedId, IScrollStorekeeper<TView, TItem> storekeeper, ScrollViewUpdateState state)
        {
            IsInited = false;
            this.item = null;
            this.indexedId = indexedId;
            this.storekeeper = storekeeper;
            IsHidden = false;

            // CreateSite must run before ResetPosition, because ResetPosition writes to the
            // foundation's transform.
            CreateSite();
            ResetPosition(state, isNewId: true);
        }

        public bool IsInited { get; private set; }
        public bool IsInstantiated { get { return item != null; } }
        public bool IsBeforeInitObjectShowing { get { return beforeInitObject.activeSelf; } }
        public bool IsHidden { get; private set; }

        protected virtual void CreateSite()
        {
            foundation = new GameObject();
            foundation.transform.SetParent(storekeeper.ScrollView.ContentRectTransform, false);
            foundation.name = GetObjectName(indexedId);

            var foundationRect = foundation.AddComponent<RectTransform>();
            foundationRect.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, storekeeper.ScrollView.itemWidth);
            foundationRect.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, storekeeper.ScrollView.itemHeight);

            // Without a prefab an empty GameObject is used, so beforeInitObject is never null
            // afterwards and IsBeforeInitObjectShowing can read its activeSelf.
            if (storekeeper.BeforeInitObjectPrefab != null)
            {
                beforeInitObject = GameObject.Instantiate(storekeeper.BeforeInitObjectPrefab);
            }
            else
            {
                beforeInitObject = new GameObject();
                beforeInitObject.name = "before init object (should set before init object to scroll storekeeper)";
            }

            beforeInitObject.transform.SetParent(foundation.transform, false);
        }

        protected string GetObjectName(IndexedId indexedId)
        {
            return indexedId.Id.ToString();
        }

        public void Reset(IndexedId newIndexedId, ScrollViewUpdateState state)
        {
            IsInited = false;
            // A hidden site came out of a recycle stack, so it counts as new even if the id
            // matches; e.g. an already initialized, visible site kept at Id 7 gives false, its
            // before-init object stays off and the storekeeper's Update skips it.
            var isNewId = IsHidden || newIndexedId.Id != indexedId.Id;
            if (isNewId && beforeInitObject != null)
            {
                beforeInitObject.SetActive(true);
            }

            indexedId = newIndexedId;
            IsHidden = false;

            ResetPosition(state, isNewId);
        }

        /// <summary>
        /// 新しいIndexedIdなら順番が変わっているかもしれないので再設定
        /// 見た目のスクロールは状態保存しているのである程度保証されている
        /// </summary>
        protected virtual void ResetPosition(ScrollViewUpdateState state, bool isNewId)
        {
            foundation.transform.localPosition = GetSitePosition();
        }

        protected Vector2 GetSitePosition()
        {
            return ScrollViewUtility.GetSitePosition(indexedId, storekeeper.ScrollView);
        }

        public void Init()
        {
            // 遅延インスタンス化
            if (item == null)
            {
                item = InstantiateItem();
            }

            // 最初(このアイテムが初期表示される前)にセットしたいパラメータをここで取得してセット
            storekeeper.SetItemParametersToInit(item);

            InitItem();

            IsInited = true;

            if (beforeInitObject != null)
            {
                beforeInitObject.SetActive(false);
            }
        }

        protected virtual TItem InstantiateItem()
        {
            var instantiatedItem = GameObject.Instantiate(storekeeper.ItemPrefab);
            instantiatedItem.transform.SetParent(foundation.transform, false);
            instantiatedItem.SetScrollView(storekeeper.ScrollView);

            // Making the item the first child draws it beneath the before-init object in UI order,
            // so the placeholder covers it while still active.
            instantiatedItem.transform.SetAsFirstSibling();
            return instantiatedItem;
        }

        protected virtual void InitItem()
        {
            item.Init(indexedId.Id);
        }

        public virtual void Hide()
        {
            IsHidden = true;
            foundation.transform.localPosition = new Vector3(InvisiblePositionX, InvisiblePositionY, 0);
            if (item != null)
            {
                item.Hide();
            }
        }

        /// <summary>
        /// 各アイテムの初期化処理どうしの間にやりたい処理、
        /// 優先度
        /// * InitItem() ≦ PreInit() ＝ PostInit()
        /// </summary>
        public virtual void PreInit() { }

        /// <summary>
        /// 各アイテムの初期化処理どうしの間にやりたい処理、
        /// 優先度
        /// * InitItem() ≦ PreInit() ＝ PostInit()
        /// </summary>
        public virtual void PostInit() { }
    }
}
