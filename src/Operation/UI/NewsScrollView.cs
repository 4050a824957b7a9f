/*
 * Shows the news ids for the selected category and keeps category selectors in sync. Init
 * registers a data-changed callback on NewsInfoManager and then requests a category. When new data
 * arrives for the category already shown, UpdateScrollItem swaps the ids and keeps the scroll
 * position. A different category gets a full reset instead. Selectors are told the current
 * category when they register and again after every data change.
 */
using System.Collections.Generic;

using UnityEngine;

using Belretec.Common;
using Belretec.Common.UI;
using Belretec.Common.UI.SavingScroll;
using Belretec.Common.Enum;
using Belretec.Operation.Data;

namespace Belretec.Operation.UI
{
    public class NewsScrollView : AutoMoveScrollView
    {
        private NewsCategory currentCategory;

        private List<NewsCategorySelector> selectors;

        public void Init(NewsCategory category)
        {
            // Resetting to None makes the first callback take the full Init path, unless the
            // loaded category is itself None.
            currentCategory = NewsCategory.None;

            OneSceneSingletonMonoBehaviour<NewsInfoManager>.Instance.SetOnDataChanged((loadedCategory, idList) =>
            {
                if (currentCategory == loadedCategory)
                {
                    this.UpdateScrollItem(idList);
                }
                else
                {
                    this.Init(idList);
                }

                currentCategory = loadedCategory;
                foreach(var selector in selectors)
                {
                    selector.OnCategoryChanged(currentCategory);
                }
            });

            this.SetCategory(category);
        }

        public void RegisterNewsCategorySelector(NewsCategorySelector selector)
        {
            if (selectors == null) {
                selectors = new List<NewsCategorySelector>();
            }
            selectors.Add(selector);
            // A newly registered selector is synced at once instead of waiting for the next data
            // change.
            selector.OnCategoryChanged(currentCategory);
        }

        public void SetCategory(NewsCategory category)
        {
            // This only forwards the request; the rows are redrawn by the callback registered in
            // Init.
            OneSceneSingletonMonoBehaviour<NewsInfoManager>.Instance.SetCategory(category);
        }

        public void UpdateScrollItem(List<long> newIds)
        {
            // 現在の高さを保持しておいて、ContentRectTransform.rect.height / 2だけずらして登録する
            var currentHeight = ContentRectTransform.localPosition.y;
            var preHeight = ContentRectTransform.rect.height;

            var parameter = new ScrollViewInitParameter();

            // The id holder is rebuilt before PreInit and SetContentSize because the content size
            // is computed from these ids.
            idHolder = ScrollViewIdHolder.Create(newIds, directionToArrange, linedUpLimit);
            storekeeper.PreInit();

            // ItemのIDとサイズを元にContentのサイズを決定する
            SetContentSize();

            var x = 0;
            // This shifts the position by half the height change. For example, with position 100,
            // old height 800 and new height 1000: 100 + 400 - 500 = 0.
            var y = currentHeight + preHeight / 2 - ContentRectTransform.rect.height / 2;

            // 現在のスクロール位置を更新する
            ContentRectTransform.localPosition = new Vector3(x, y, 0);

            // PostInit runs only after the new size and position are set.
            storekeeper.PostInit();

            // アイテムの表示非表示は毎回する
            UpdateItemVisiblity(ScrollViewUpdateState.NormalInit, parameter);
        }

    }
}
