/*
 * Fills a reward summary panel for one battle event from the user's cached point total and the
 * reward table. Init builds the window frame when one is assigned and reads the points, using 0
 * when no record exists. It then asks storage for the next reward at that total. Depending on the
 * answer, it shows the remaining points and that reward's thumbnail, or it shows 0 remaining,
 * hides the thumbnail area and shows the achieved image.
 */
using Belretec.Common;
using Belretec.Common.Cache;
using Belretec.Common.Storage;
using Belretec.Common.UI;
using Belretec.Common.UI.PartsBuilder;
using Belretec.Constants;
using Belretec.Network.API.Models;
using Belretec.Network.API.Models.Responses;
using UnityEngine;
using UnityEngine.UI;

namespace Belretec.Event.Battle.UI
{
    /// <summary>
    /// バトルイベントのエントランスポップアップ（ランキングポップアップ）など上部に表示する報酬サマリーUI
    /// </summary>
    public class BattleEventRewardSummary : MonoBehaviour
    {
        [SerializeField]
        private RectTransform paperTransform = null;
        [SerializeField]
        private Text nextRewardPointText = null;
        [SerializeField]
        private Text totalPointText = null;
        [SerializeField]
        private RectTransform thumbnailRewardParent = null;
        [SerializeField]
        private ThumbnailRewardBuilder thumbnailRewardPrefab = null;
        [SerializeField]
        private Image achievedImage = null;

        private static readonly string HighlightingColor = TextColorConst.ColorDictinoary[TextColorEnum.HighlightingWhiteBack].Hexadecimal;
        /// <summary>
        /// The highlight hex is put in at startup and the {0:#,0} placeholder is left for later, so
        /// 12345 renders as a tinted "12,345" followed by "pt".
        /// </summary>
        private static readonly string PointFormat = StringExtension.Fmt("<color={0}>{1}</color>pt", HighlightingColor, @"{0:#,0}");

        public void Init(long battleEventId)
        {
            if (paperTransform != null)
            {
                paperTransform.CreateWindow();
            }

            // 現在のポイント
            var point = 0;
            var optionRecord = BattleEventRecordsCache.Instance.SafeGetByEventId(battleEventId);
            if (optionRecord.IsDefined)
            {
                point = optionRecord.Get().point;
            }

            var optionNextReward = BattleEventRewardStorage.Instance.GetNextReward(battleEventId, point);

            // 次のポイント計算
            // 次の報酬
            if (optionNextReward.IsDefined)
            {
                // The remaining amount is the next reward's point minus the current total; for
                // example, 500 and 320 give "180pt".
                nextRewardPointText.text = StringExtension.Fmt(PointFormat, optionNextReward.Get().point - point);
                totalPointText.text = StringExtension.Fmt(PointFormat, point);
                achievedImage.enabled = false;
                BuildReward(optionNextReward.Get());
            }
            // 報酬最後の全て取得したケース
            else
            {
                nextRewardPointText.text = StringExtension.Fmt(PointFormat, 0);
                totalPointText.text = StringExtension.Fmt(PointFormat, point);
                thumbnailRewardParent.gameObject.SetActive(false);
                achievedImage.enabled = true;

            }
        }

        private void BuildReward(BattleEventRewardData reward)
        {
            // The thumbnail is created once, parented without keeping its world position, and
            // placed first among its siblings. Later calls rebuild the same instance.
            if (thumbnailReward == null)
            {
                thumbnailReward = Instantiate(thumbnailRewardPrefab);
                thumbnailReward.transform.SetParent(thumbnailRewardParent, false);
                thumbnailReward.transform.SetAsFirstSibling();
            }

            thumbnailReward.Build(reward);
        }

        private ThumbnailRewardBuilder thumbnailReward;
    }
}
