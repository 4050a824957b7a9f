/*
 * Fills one present box row from cached present data. Init looks the id up in PresentBoxCache and
 * refreshes which button is shown and whether receiving is allowed. Only when the id differs from
 * the last one drawn does it rewrite the title, body, relative date, place label and thumbnail.
 * For cards or islands, receiving is blocked when PresentBoxUIUtility reports no room for one
 * more, and the matching reason goes to GetPresentButton. The place label falls back from the
 * transaction type's stored entry to entry 99, then to a fixed string.
 */
using Belretec.Common;
using Belretec.Common.Storage;
using Belretec.Common.UI.PartsBuilder;
using Belretec.Common.UI.SavingScroll;
using Belretec.Network.API.Models;
using Belretec.Treasure;
using System;
using Elrezo;
using UnityEngine;
using UnityEngine.UI;

namespace Belretec.PresentBox
{
    /// <summary>
    /// プレゼントボックスのスクロールビューのアイテム
    /// </summary>
    public class PresentBoxScrollItemBuilder : AutoMoveScrollItemBuilder<PresentBoxScrollItem>
    {
        /// <summary>
        /// プレゼントのID
        /// </summary>
        private long displayedId = -1;

        [SerializeField]
        private GetPresentButton getPresentButton;

        [SerializeField]
        private ReceivedButton receivedButton;

        [SerializeField]
        private Text titleText;

        [SerializeField]
        private Text explanationText;

        [SerializeField]
        private Text dateText;

        [SerializeField]
        private Text placeText;

        [SerializeField]
        private RectTransform thumbnailTreasureParent;

        [SerializeField]
        private ThumbnailTreasureBuilder thumbnailTreasurePrefab;

        /// <summary>
        /// Each of these gets the current scroll item in Init, but only when the displayed id
        /// changes.
        /// </summary>
        [SerializeField]
        private ScrollItemPartsButton[] buttons;

        /// <summary>
        /// アイコンのプレハブのインスタンス
        /// </summary>
        private ThumbnailTreasureBuilder thumbnailTreasure = null;

        private const string CardMaxReason = "所持カード枠が満タンなので受け取れません。";
        private const string TileMaxReason = "所持島枠が満タンなので受け取れません。";
        /// <summary>
        /// Storage id tried when the transaction type has no place entry; DefaultPlaceString is
        /// used only if this entry is missing too.
        /// </summary>
        private static readonly long DefaultPlaceId = 99;
        private static readonly string DefaultPlaceString = "特別報酬";

        /// <summary>
        /// プレゼントボックスのデータを基に各UIを設定する
        /// </summary>
        /// <param name="presentBoxId">プレゼントボックスID</param>
        protected override void Init(long presentBoxId)
        {
            var presentBoxInfoOption = PresentBoxCache.Instance.GetDataById(presentBoxId);

            // idに該当するデータがキャッシュにあるか確認して、なかったら何もしない
            if (presentBoxInfoOption.IsEmpty)
            {
                return;
            }

            var presentBoxInfo = presentBoxInfoOption.Get();

            // Runs before the same-id check, so a row that keeps the same present still reflects a
            // changed opened flag or changed capacity.
            SetButtonState(presentBoxInfo);

            // 前回表示したIDと一緒なら更新は必要ないのでここで終了
            if (this.displayedId == presentBoxId) { 
                return; 
            }

            this.displayedId = presentBoxId;

            titleText.text = GetTitleText(presentBoxInfo);
            explanationText.text = GetExplanationText(presentBoxInfo);
            dateText.text = GetDateText(presentBoxInfo.created);
            placeText.text = GetPlaceText(presentBoxInfo.transactionType);
            // Sets the label's width to its preferred width so the rect fits the new place text.
            placeText.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, placeText.preferredWidth);

            // アイコンのプレハブがインスタンス化されていない場合だけインスタンス化する
            if (thumbnailTreasure == null)
            {
                // The thumbnail is created once per builder and then rebuilt in place for each new
                // present.
                thumbnailTreasure = Instantiate(thumbnailTreasurePrefab);
                thumbnailTreasure.transform.SetParent(thumbnailTreasureParent, false);
            }

            thumbnailTreasure.Build(presentBoxInfo);

            foreach (var button in buttons)
            {
                button.SetScrollItem(scrollItem);
            }
        }

        /// <summary>
        /// 表示するボタンを変更する
        /// </summary>
        /// <param name="presentBoxInfo">プレゼントボックスの情報</param>
        private void SetButtonState(PresentBoxInfo presentBoxInfo)
        {
            // Exactly one of the two buttons is active: the receive button for unopened presents,
            // the received marker for opened ones.
            getPresentButton.gameObject.SetActive(!presentBoxInfo.opened);
            receivedButton.gameObject.SetActive(presentBoxInfo.opened);

            // activeInHierarchy is also false when a parent is inactive, and in that case the
            // enabled state is left unchanged.
            if (getPresentButton.gameObject.activeInHierarchy)
            {
                if (presentBoxInfo.IsCard)
                {
                    // Checks for room for a single card.
                    var success = PresentBoxUIUtility.CanGetCards(1);
                    getPresentButton.SetEnabledState(success);
                    // The reason is stored even when receiving is allowed; it only appears through
                    // a click on the disabled button.
                    getPresentButton.SetReasonWhyDisabled(CardMaxReason);
                }
                else if (presentBoxInfo.IsIsland)
                {
                    var success = PresentBoxUIUtility.CanGetTiles(1);
                    getPresentButton.SetEnabledState(success);
                    getPresentButton.SetReasonWhyDisabled(TileMaxReason);
                }
                else
                {
                    getPresentButton.SetEnabledState();
                }
            }
        }

        private string GetTitleText(PresentBoxInfo info)
        {
            // A null or empty title falls back to GetName.
            if (info.title.IsNullOrEmpty())
            {
                return info.GetName();
            }

            // 経験カードの報酬タイトルに特殊な文字列が多く入ってくるのでそのときは名前にする
            switch (info.transactionType)
            {
                // Transaction type 8 shows GetName even when a title exists.
                case 8:
                    return info.GetName();
            }

            return info.title;
        }

        private string GetExplanationText(PresentBoxInfo info)
        {
            return info.body;
        }

        private string GetDateText(DateTime time)
        {
            var now = TimeUtility.GetNow();
            var timeSpan = now - time;
            // Each unit is floored, so the largest whole unit wins. For 2 days 3 hours ago,
            // TotalDays is 2.125, giving "2日前". For 5 hours 40 minutes ago, days is 0 and the
            // result is "5時間前". For 30 seconds ago, the result is "0分前".
            var days = Mathf.FloorToInt((float)timeSpan.TotalDays);

            if (days > 0)
            {
                return days + "日前";
            }

            var hours = Mathf.FloorToInt((float)timeSpan.TotalHours);
            if (hours > 0)
            {
                return hours + "時間前";
            }

            var minutes = Mathf.FloorToInt((float)timeSpan.TotalMinutes);

            return minutes + "分前";
        }

        private string GetPlaceText(int rewardType)
        {
            // The transaction type is used directly as the place storage id.
            var storageOption = BaseStorage<PresentPlaceStorage, PresentPlaceData>.Instance.GetDataById(rewardType);

            if (storageOption.IsDefined)
            {
                return storageOption.Get().text;
            }

            var defaultPlaceOption = BaseStorage<PresentPlaceStorage, PresentPlaceData>.Instance.GetDataById(DefaultPlaceId);

            if (defaultPlaceOption.IsDefined)
            {
                return defaultPlaceOption.Get().text;
            }

            return DefaultPlaceString;
        }

        /// <summary>
        /// Hide does nothing, so a hidden row keeps its texts, thumbnail and displayedId.
        /// </summary>
        protected override void Hide()
        {
        }
    }
}
