using Elrezo;
using Belretec.Card.UI.BackButton;
using Belretec.Card.UI.HomeButton;
using Belretec.Common.Cache;
using Belretec.Common.Storage;
using Belretec.Common.UI.PartsBuilder;
using Belretec.Home;
using UnityEngine;

namespace Belretec.Event.Battle.UI
{
    /// <summary>
    /// イベント報酬一覧画面
    /// </summary>
    public class BattleEventRewardRoot : MonoBehaviour, IBackButtonOwner, IHomeButtonOwner, IPlaneUIStarter
    {
        [SerializeField]
        private BattleEventRewardSummary rewardSummary = null;

        [SerializeField]
        private RectTransform rewardListTransform = null;

        [SerializeField]
        private ThumbnailRewardBuilder thumbnailRewardPrefab = null;

        public bool IsPrepared
        {
            get
            {
                return isPrepared;
            }
        }
        private bool isPrepared = false;

        /// <summary>
        /// The summary shows the points and the next reward; the list below it holds every reward
        /// of the event in point order, those already reached shown in gray.
        /// </summary>
        private void Start()
        {
            var eventId = PlaneParentUIRoot.GetInstance(gameObject.scene).GetUIArgument<BattleEventUIArg>().Get().eventInfo.id;

            int currentPoint = 0;
            var recordOption = BattleEventRecordsCache.Instance.SafeGetByEventId(eventId);
            if (recordOption.IsDefined)
            {
                currentPoint = recordOption.Get().point;
            }

            rewardSummary.Init(eventId);

            foreach (var rewardId in BattleEventRewardStorage.Instance.GetRewards(eventId))
            {
                BattleEventRewardStorage.Instance.GetDataById(rewardId).Foreach(reward =>
                {
                    var builder = Instantiate(thumbnailRewardPrefab);
                    builder.transform.SetParent(rewardListTransform, false);
                    builder.ShowAsGray(reward.point <= currentPoint);
                    builder.Build(reward);
                });
            }

            isPrepared = true;
        }

        public void ClickBackButton()
        {
            // As from the ranking, an empty history falls back to the home entrance.
            PlaneParentUIRoot.GetInstance(gameObject.scene).PopUI(PlaneUIName.HomeEntrance, null);
        }

        public void ClickHomeButton()
        {
            PlaneParentUIRoot.TransitionAndOpenHomeUI(gameObject.scene);
        }
    }
}
