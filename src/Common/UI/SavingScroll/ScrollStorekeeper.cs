/*
 * Keeps one scroll site per visible Id and recycles the rest. UpdateScrollItems applies the init
 * parameter, hides and stacks every site whose Id is no longer visible, then gives each visible Id
 * a site, preferring one that already holds an item, then an empty one, and only then building a
 * new one, and resets every visible site. Each frame Update initializes the sites whose
 * before-init object is showing, within a time budget, and fires the finish callback once none are
 * left. Sites reach the scroll view, the prefabs and the parameter hook through the
 * IScrollStorekeeper interface passed to them.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

namespace Belretec.Common.UI.SavingScroll
{
    public class ScrollStorekeeper<TView, TItem> : MonoBehaviour, IScrollStorekeeper, IScrollStorekeeper<TView, TItem>
        where TView : SavingScrollView
        where TItem : ScrollItem
    {
        [SerializeField]
        protected TView scrollView;

        [SerializeField]
        protected TItem itemPrefab;

        [SerializeField]
        protected GameObject beforeInitObjectPrefab;

        protected Dictionary<long, TItem> itemDictionary
            = new Dictionary<long, TItem>();

        protected Stack<TItem> itemStackToRecycle
            = new Stack<TItem>();

        protected Dictionary<long, ScrollSite<TView, TItem>> siteDictionary
            = new Dictionary<long, ScrollSite<TView, TItem>>();

        /// <summary>
        /// Hidden sites that still hold an item; AddSite prefers these because they need no new
        /// Instantiate.
        /// </summary>
        protected Stack<ScrollSite<TView, TItem>> instantiatedSiteStackToRecycle
            = new Stack<ScrollSite<TView, TItem>>();

        protected Stack<ScrollSite<TView, TItem>> emptySiteStackToRecycle
            = new Stack<ScrollSite<TView, TItem>>();

        private Action onInitFinish;

        /// <summary>
        /// Time budget per Update for initializing sites; replaced by the parameter on each
        /// UpdateScrollItems, and the default parameter gives 1/120 s.
        /// </summary>
        private float worksTimeSecond = 1 / 60f;

        public SavingScrollView ScrollView { get { return scrollView; } }
        public TItem ItemPrefab { get { return itemPrefab; } }
        public GameObject BeforeInitObjectPrefab { get { return beforeInitObjectPrefab; } }

        private void Awake()
        {
            if (scrollView == null)
            {
                scrollView = GetComponent<TView>();
            }
        }

        private void Update()
        {
            // Sites reset to the same Id keep IsInited false but have their before-init object
            // off, so the next filter leaves them out.
            var notInitedSites = siteDictionary.Values
                .Where(site => site.IsInited == false);

            // 生存中＝表示済みのBeforeInitObjectはInitFramePerFrame以内に初期化しないといけない
            var aliveSites = notInitedSites
                .Where(site => site.IsBeforeInitObjectShowing)
                .OrderBy(site => !site.IsBeforeInitObjectShowing)
                .ToArray();// Whereで何回も走らせないように一時実体化

            var initedCount = 0;
            if (aliveSites.Length > 0)
            {
                // The do-while initializes at least one site per frame even when the budget is
                // already spent, so a long list always makes progress; e.g. with 10 pending sites
                // and time for 3, three are done this frame and the other 7 over later frames.
                do
                {
                    var site = aliveSites[initedCount];
                    site.Init();
                    ++initedCount;
                }
                while (aliveSites.Length > initedCount && ScrollViewUtility.IsOverTime(worksTimeSecond) == false);
            }

            // Also true when nothing was pending (0 <= 0), so the callback fires on the first
            // Update after UpdateScrollItems even if every site was kept; clearing it makes it
            // fire once.
            if (aliveSites.Length <= initedCount && onInitFinish != null)
            {
                onInitFinish();
                onInitFinish = null;
            }
        }

        public void PreInit()
        {
            foreach (var site in siteDictionary.Values)
            {
                site.PreInit();
            }
        }

        public void PostInit()
        {
            foreach (var site in siteDictionary.Values)
            {
                site.PostInit();
            }
        }

        public void UpdateScrollItems(IEnumerable<IndexedId> visibleIds, ScrollViewUpdateState state, ScrollViewInitParameter parameter)
        {
            SetConfig(parameter);
            
            // ToDictionary throws on a repeated Id, so the visible ids must be unique.
            var visibleIdDictionary = visibleIds.ToDictionary(a => a.Id, a => a);//速度向上のためにリスト⇒ディクショナリ化

            // Removing first puts freed sites on the recycle stacks, so AddSites can reuse them in
            // the same call.
            RemoveSites(visibleIdDictionary);
            AddSites(visibleIdDictionary, state);
        }

        private void SetConfig(ScrollViewInitParameter parameter)
        {
            if (parameter == null)
            {
                parameter = ScrollViewInitParameter.Default;
            }

            onInitFinish = parameter.OnInitFinished;
            worksTimeSecond = parameter.UpdateWorksTimeSeconds;
        }

        private void RemoveSites(Dictionary<long, IndexedId> visibleIdDictionary)
        {
            var removingPairs = siteDictionary
                .Where(pair => visibleIdDictionary.ContainsKey(pair.Key) == false)
                .ToList();

            // foreachで回すとforeachの中でdictionaryの要素を取り除くことになるのでダメ
            // そのためToListを挟む
            removingPairs.ForEach(RemoveSite);
        }

        private void RemoveSite(KeyValuePair<long, ScrollSite<TView, TItem>> pair)
        {
            var site = pair.Value;
            PushSiteToStackToRecycle(site);

            siteDictionary.Remove(pair.Key);
        }

        private void AddSites(Dictionary<long, IndexedId> visibleIdDictionary, ScrollViewUpdateState state)
        {
            foreach (var pair in visibleIdDictionary)
            {
                AddSite(pair, state);
            }
        }

        private void AddSite(KeyValuePair<long, IndexedId> pair, ScrollViewUpdateState state)
        {
            var key = pair.Key;
            var indexedId = pair.Value;

            ScrollSite<TView, TItem> site;

            if (siteDictionary.TryGetValue(key, out site))
            {
                // Pushing the empty site first sends it to the empty stack, so the Pop below
                // returns a different, instantiated site; that site was hidden, so Reset treats it
                // as a new Id.
                if (site.IsInstantiated == false && instantiatedSiteStackToRecycle.Count > 0)
                {
                    // すでに記録されているキーのサイトだが、アイテムは無し
                    // ⇒インスタンス化済みが余ってるとき、それを流用する
                    PushSiteToStackToRecycle(site);
                    site = instantiatedSiteStackToRecycle.Pop();

                    siteDictionary[key] = site;
                }
            }
            else
            {
                if (instantiatedSiteStackToRecycle.Count > 0)
                {
                    // インスタンス化済みが余っていれば、それを流用する
                    site = instantiatedSiteStackToRecycle.Pop();
                }
                else if (emptySiteStackToRecycle.Count > 0)
                {
                    // インスタンス化していないサイトが余っていれば、それを流用する
                    site = emptySiteStackToRecycle.Pop();
                }
                else
                {
                    // サイトを使いまわせない場合、サイトを新規作成する
                    site = CreateSite(indexedId, state);
                }

                siteDictionary.Add(key, site);
            }

            // Every visible site is reset, kept ones included, so each is repositioned in case the
            // order of Ids changed.
            site.Reset(indexedId, state);
        }

        private void PushSiteToStackToRecycle(ScrollSite<TView, TItem> site)
        {
            // Hiding first parks the site and sets IsHidden, which makes its next Reset reactivate
            // the before-init object.
            site.Hide();

            if (site.IsInstantiated)
            {
                instantiatedSiteStackToRecycle.Push(site);
            }
            else
            {
                emptySiteStackToRecycle.Push(site);
            }
        }

        protected virtual ScrollSite<TView, TItem> CreateSite(IndexedId indexedId, ScrollViewUpdateState state)
        {
            return new ScrollSite<TView, TItem>(indexedId, this, state);
        }

        /// <summary>
        /// Called by ScrollSite.Init after the item exists and before item.Init; the base version
        /// does nothing.
        /// </summary>
        public virtual void SetItemParametersToInit(TItem item)
        {
        }
    }
}
