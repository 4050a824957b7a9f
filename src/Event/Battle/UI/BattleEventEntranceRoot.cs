/*
 * Builds the battle event entrance screen in a single Start coroutine. It reads the
 * BattleEventUIArg passed to this plane UI, refreshes the stage and battle-event record caches
 * with one sequential multi-request, creates the decorated button plate, waits for the background
 * builder, initializes the reward summary and wires the three buttons, and only then marks itself
 * prepared. The rule button opens a web view on a URL made from a base link plus the matching
 * event banner's link. The ranking and reward buttons push their screens with the same argument.
 * Back pops to the battle entrance and home returns to the home UI.
 */
using Elrezo;
using Belretec.Home;
using Belretec.Network;
using Belretec.Network.API.Models;
using Belretec.Network.API.Models.Responses;
using Belretec.Card.UI.BackButton;
using Belretec.Card.UI.HomeButton;
using Belretec.Common;
using Belretec.Common.Cache;
using Belretec.Common.UI.Input;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using Belretec.Common.UI;
using Belretec.Constants;
using Belretec.BattleEntrance;

namespace Belretec.Event.Battle.UI
{

    /// <summary>
    /// イベント共通入り口
    /// </summary>
    public class BattleEventEntranceRoot : MonoBehaviour, IBackButtonOwner, IHomeButtonOwner, IPlaneUIStarter
    {

        [SerializeField]
        private BattleEventEntranceBackgroundBuilder backgroundBuilder = null;

        [SerializeField]
        private BattleEventRewardSummary rewardSummary = null;

        [SerializeField]
        private RectTransform buttonPlateTransform = null;

        [SerializeField]
        private ButtonEventTrigger ruleButton = null;

        [SerializeField]
        private ButtonEventTrigger rankingButton = null;

        [SerializeField]
        private ButtonEventTrigger rewardDetailButton = null;



        public bool IsPrepared
        {
            get
            {
                return isPrepared;
            }
        }
        private bool isPrepared = false;


        private IEnumerator Start()
        {

            BattleEventUIArg uiArg = null;
            Option<BattleEventUIArg> uiArgOption = PlaneParentUIRoot.GetInstance(gameObject.scene).GetUIArgument<BattleEventUIArg>();
            if (uiArgOption.IsDefined)
            {
                uiArg = uiArgOption.Get();
            }

            // Precondition: a BattleEventUIArg with a non-null eventInfo must have been passed,
            // because every step below reads uiArg.eventInfo without another check.
            Debug.Assert(uiArg.eventInfo != null);

            // マルチリクエスト送信
            yield return StartCoroutine(
                NetworkMaster.Instance.MultiManager.WrappedSequentialCR(new RequestInfoBase[]{
                    StageRecordsCache.Instance.UpdateCacheRequest(),
                    BattleEventRecordsCache.Instance.UpdateCacheRequest(),
                })
            );

            // ボタンパレートを作成
            var plate = MarblePlateInstantiater.CreatePlate(buttonPlateTransform);
            // Opposite corners share a pattern: top-left and bottom-right are Normal, and the
            // other diagonal is SmallGrass. Each SetDecoration call returns the object the next
            // call is chained on.
            CornerDecorationInstantiater.CreateDecoration(plate.CornerDecorationParent)
                .SetDecoration(CornerDecoration.Corner.TopLeft, CornerDecoration.Pattern.Normal)
                .SetDecoration(CornerDecoration.Corner.TopRight, CornerDecoration.Pattern.SmallGrass)
                .SetDecoration(CornerDecoration.Corner.BottomLeft, CornerDecoration.Pattern.SmallGrass)
                .SetDecoration(CornerDecoration.Corner.BottomRight, CornerDecoration.Pattern.Normal);


            // 背景を生成
            yield return backgroundBuilder.Bulid(uiArg.eventInfo);

            // Runs after the record caches were refreshed by the request above and after the
            // background coroutine has finished.
            rewardSummary.Init(uiArg.eventInfo.id);

            // Unity calls Start once per component, so each button receives exactly one listener
            // here.
            InitButton(uiArg);


            // Set only after every yield above has completed. A true IsPrepared therefore means
            // the caches are updated, the background is built and the buttons are wired.
            isPrepared = true;
        }

        // 初期化

        private void InitButton(BattleEventUIArg uiArg)
        {

            // ルールボタン
            var url = GetRuleURL(uiArg);
            // The URL is computed once when the buttons are wired. Later changes to AllEventsCache
            // do not change the link the button opens.
            ruleButton.onClick.AddListener(()=> {

                WebViewForBattlePopupUI.OpenCanvas(url, gameObject.scene);
            });


            // ランキングボタン
            rankingButton.onClick.AddListener(()=> {
                // Passes the same uiArg on, and the ranking screen reads it back with
                // GetUIArgument<BattleEventUIArg>.
                PlaneParentUIRoot.GetInstance(gameObject.scene).PushUI(PlaneUIName.BattleEventRanking, uiArg);
            });

            // 報酬一覧ボタン
            rewardDetailButton.onClick.AddListener(()=> {
                PlaneParentUIRoot.GetInstance(gameObject.scene).PushUI(PlaneUIName.BattleEventReward, uiArg);
            });

        }


        // ルールのURL作成
        private string GetRuleURL(BattleEventUIArg uiArg)
        {
            // This base link is returned unchanged when there is no cached event data or no
            // matching banner. Otherwise the banner's linkUrl is appended by plain string
            // concatenation, so linkUrl must be a suffix that fits directly onto it.
            var link = "https://game-rules.example";
                
            var allEventsCache = AllEventsCache.Instance.SafeGet();
            if(allEventsCache.IsEmpty)
            {
                return link;
            }

            var allEventsInfo = allEventsCache.Get();
            List<BannerInfo> banners = allEventsInfo.eventInfo.banners;


            // Find returns the first banner with bannerType 1 whose eventId equals this event's
            // id, or null when none matches.
            var bannerInfo = banners.Find((BannerInfo banner)=>
            {
                return (banner.bannerType == 1 &&
                    banner.eventId == uiArg.eventInfo.id);
            });

            // バナー情報（allEvent）から対象のイベントバナーが取れなかった場合
            if(bannerInfo == null)
            {
                return link;
            }

            return link + bannerInfo.linkUrl;
        }

        /// <summary>
        /// 戻るボタンフォワーダで呼び出し
        /// </summary>
        public void ClickBackButton()
        {
            // Pops back to the battle entrance with no argument.
            PlaneParentUIRoot.GetInstance(gameObject.scene).PopUI(PlaneUIName.BattleEntrance, null);
        }

        public void ClickHomeButton()
        {
            PlaneParentUIRoot.TransitionAndOpenHomeUI(gameObject.scene);
        }

    }

}
