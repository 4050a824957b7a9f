/*
 * Fills one news row in a scrolling list from the NewsInfoManager entry with the given id.
 * NewsScrollItem adds nothing to its base class. The builder's Init looks up the entry, and build
 * shows its category label, title, body and start time and sets the "new" badge. A press on the
 * detail trigger marks the entry read, hides the badge and opens its link.
 */
using System;

using Belretec.Common;
using Belretec.Common.UI;
using Belretec.Common.UI.Input;
using Belretec.Common.UI.UICanvas;
using Belretec.Common.UI.SavingScroll;
using Belretec.Operation.Data;

using UnityEngine;
using UnityEngine.UI;

namespace Belretec.Operation.UI
{
    public class NewsScrollItem : AutoMoveScrollItem
    {

    }

    public class NewsScrollItemBuilder : ScrollItemBuilder<NewsScrollItem>
    {
        [SerializeField] private RectTransform paperTransform;

        [SerializeField] private NewsScrollItemLabel newsLabel;
        [SerializeField] private Text titleText;
        [SerializeField] private Text messageText;
        [SerializeField] private Image newImage;
        [SerializeField] private Text dateText;

        [SerializeField] private ScrollItemPartsButton detailTrigger;

        NewsInfo newsInfo;
        
        protected override void Init(long id)
        {
            var newsOption = OneSceneSingletonMonoBehaviour<NewsInfoManager>.Instance.Get(id);
            // When no entry exists for the id, the error is logged and the row's texts and click
            // listener stay unchanged.
            if (newsOption.IsEmpty)
            {
                Debug.LogError("cannnot get news({0})".Fmt(id));
                return;
            }

            detailTrigger.SetScrollItem(scrollItem);

            var newsInfo = newsOption.Get();
            build(newsInfo);
        }

        protected void build(NewsInfo newsInfo)
        {
            this.newsInfo = newsInfo;
            newsLabel.Init(this.newsInfo);
            titleText.text = this.newsInfo.title;
            messageText.text = this.newsInfo.body;
            // Shown as year/month/day and hour:minute on a 24-hour clock.
            dateText.text = this.newsInfo.BeginTimeToShow.ToString("yyyy/MM/dd HH:mm");
            
            // Clearing first means rebuilding with another entry leaves a single click handler.
            detailTrigger.onClick.RemoveAllListeners();
            detailTrigger.onClick.AddListener(detailClick);
            
            var isAlreadyRead = AlreadReadNewsRepository.Instance.IsAlreadyRead(this.newsInfo.id);
            // 15日前かどうか
            var isOld = this.newsInfo.BeginTimeToShow.AddDays(15).Before(DateTime.Now);
            // The badge shows only for an entry that is neither old nor already read.
            newImage.enabled = !isOld && !isAlreadyRead;
        }

        protected void detailClick()
        {
            // The read flag is saved before the link opens, so a later build keeps the badge off.
            AlreadReadNewsRepository.Instance.SetIsAlreadRead(newsInfo.id);
            newImage.enabled = false;
            
            var url = newsInfo.url;
            // A path starting with "/" gets a fixed site origin prepended and opens in the in-app
            // web view; any other value goes to the system browser.
            if (url.StartsWith("/"))
            {
                string openUrl = "https://news.example" + url;
                WebViewPopupUI.OpenCanvas(openUrl, this.gameObject.scene);
            }
            else
            {
                Application.OpenURL(url);
            }
        }

        /// <summary>
        /// This override has an empty body, so hiding does no work in this builder.
        /// </summary>
        protected override void Hide()
        {
        }

    }
}
