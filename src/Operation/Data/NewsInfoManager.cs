/*
 * Holds the downloaded news and hands it out to the news list view one page at a time per
 * category. InitAsync downloads the list, keeps only items whose end time is still ahead and sorts
 * them by begin time, newest first. SetCategory replays the IDs already loaded for a category or
 * loads its first page, and Get loads the next page once the last loaded ID is asked for. Results
 * reach the view through the onDataChanged callback as the state's own ID list.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using Elrezo;
using Belretec.Common.Enum;
using Belretec.Common;
using Belretec.Home;

namespace Belretec.Operation.Data {
    /// <summary>
    /// Per-category paging cursor: idList holds the IDs handed out so far, in list order, and its
    /// count is where the next page starts.
    /// </summary>
    public class NewsModelLoadingState {
        public NewsCategory category;
        public bool isLoadedAll; //すべて読み込んだか(もうnextで追加の読み込みを行わない)
        public bool isLoading;  //nextで読み込み中か
        public List<long> idList;

        public NewsModelLoadingState(NewsCategory category) {
            this.category = category;
            this.idList = new List<long>();
        }
        public int loadedCount {
            get {
                return this.idList.Count;
            }
        }
    }

    public class NewsInfoManager : HomeSingletonMonoBehaviour<NewsInfoManager> ,IAutoCreate {
        /// <summary>
        /// Page size used by LoadNext.
        /// </summary>
        private static readonly int LOAD_COUNT = 30;

        private Dictionary<long, NewsInfo> newsDictionary;

        private Dictionary<NewsCategory, NewsModelLoadingState> loadingStatesDictionary;

        private System.Action<NewsCategory, List<long>> onDataChanged;
        private NewsCategory currentCategory;

        private List<NewsInfo> newsList;

        public IEnumerator InitAsync(Action<bool> onInitialized) {
            currentCategory = NewsCategory.None;
            onDataChanged = null;
            newsDictionary = new Dictionary<long, NewsInfo>();
            loadingStatesDictionary = new Dictionary<NewsCategory, NewsModelLoadingState>();

            bool success = false;
            yield return NewsInfoDownloader.Download(json => {
                DateTime now = DateTime.Now;
                // Any nonzero result code counts as success; the downloader's failure object
                // carries 0.
                success = json.resultCode != 0;
                //表示期間内のデータのみ
                if (success) {
                    // Only the end time is checked, so items whose begin time is still ahead are
                    // kept.
                    this.newsList = json.entry.newsInfos.FindAll(news =>
                        (news.EndTimeToShow).After(now)
                    );
                    //表示時間の新しい順に並ぶようにする
                    this.newsList.Sort(
                        (NewsInfo a, NewsInfo b) =>
                            DateTime.Compare(b.BeginTimeToShow, a.BeginTimeToShow)
                        );
                }
            });

            // Download calls its callback before its coroutine ends, so success is already set
            // here.
            onInitialized.SafeCall(success);
        }

        public void SetOnDataChanged(Action<NewsCategory, List<long>> onDataChanged) {
            this.onDataChanged = onDataChanged;
        }

        private void LoadNext(NewsCategory category) {

            // A category's state is created on its first request and kept for the rest of the
            // session.
            if (!loadingStatesDictionary.ContainsKey(category)) {
                this.loadingStatesDictionary.Add(category, new NewsModelLoadingState(category));
            }
            var state = loadingStatesDictionary.GetValueOpt(category).Get();
            if (state.isLoadedAll) {
                Debug.Log("All Item Loaded. Skip");
                return;
            }
            //読み込み中は新しく読み込まない
            if (state.isLoading) {
                Debug.Log("new Data is loading now");
                return;
            }

            // newsList is null when the download failed; listeners still get the state's current,
            // empty ID list.
            if (newsList == null) {
                Debug.Log("empty news List");
                onDataChanged.SafeCall(state.category, state.idList);
                return;
            }

            // All uses the whole sorted list, and any other category filters it again on every
            // call while keeping the sort order.
            List<NewsInfo> newsLv = (category == NewsCategory.All) ? newsList : newsList.FindAll(news => news.Category == category);
            int idLen = state.idList.Count;
            // Continues from the current count. With 75 matching items, the first call adds items
            // 0 to 29, the second 30 to 59 and the third 60 to 74.
            for (int i = idLen; i < newsLv.Count && i < idLen + LOAD_COUNT; i++) {
                NewsInfo info = newsLv[i];
                state.idList.Add(info.id);
            }
            // In that example the third call makes the counts equal at 75, so later calls return
            // early.
            state.isLoadedAll = (newsLv.Count == state.idList.Count);

            onDataChanged.SafeCall(state.category, state.idList);
        }

        public void SetCategory(NewsCategory category) {
            currentCategory = category;
            if (loadingStatesDictionary.ContainsKey(category)) {
                var newsModelState = loadingStatesDictionary.GetValueOpt(category).Get();
                // Invoke is called directly, so SetOnDataChanged must have been called before a
                // category is selected again.
                this.onDataChanged.Invoke(category, newsModelState.idList);

            } else {
                LoadNext (currentCategory);
            }
        }

        public Option<NewsInfo> Get(long id) {
            // The current category must already have a state holding at least one ID, or Get and
            // Last fail.
            var stateOpt = loadingStatesDictionary.GetValueOpt(currentCategory);
            Debug.AssertFormat(stateOpt.IsDefined, "Undefined state");

            // Requesting the last loaded ID, as happens when the list reaches its end, loads the
            // next page before the lookup.
            if(stateOpt.Get().idList.Last() == id) {
                LoadNext(currentCategory);
            }

            // The lookup searches the whole news list, not just the current category, and returns
            // None for an unknown ID.
            var info = this.newsList.Find(n => n.id == id);

            return info != null ? 
                    Option<NewsInfo>.Some(info) : Option<NewsInfo>.None();
        }
    }
}
