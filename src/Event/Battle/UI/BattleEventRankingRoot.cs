/*
 * Shows the event ranking screen. Start reads the event from the UI argument and displays the
 * player's current points from BattleEventRecordsCache, showing 0 when no record exists. It then
 * fetches the ranking from the server and initializes the scroll view with the indices 0..n-1 of
 * the returned list. IsPrepared turns true only in the scroll view's init-finished callback.
 * Scroll item builders reach this instance through a singleton Instance and call
 * GetRankingUserInfo with their item id to read the entry at that position.
 */
using Elrezo;
using Belretec.Card.UI.BackButton;
using Belretec.Card.UI.HomeButton;
using Belretec.Common;
using Belretec.Common.Cache;
using Belretec.Common.UI;
using Belretec.Home;
using Belretec.Network;
using Belretec.Constants;
using Belretec.Network.API.Models;
using Belretec.Network.API.Models.Responses;
using Belretec.Common.UI.SavingScroll;
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;



namespace Belretec.Event.Battle.UI
{
    /// <summary>
    /// イベントランキング画面
    /// </summary>
    public class BattleEventRankingRoot : HomeSingletonMonoBehaviour<BattleEventRankingRoot>, IAutoCreate, IBackButtonOwner, IHomeButtonOwner, IPlaneUIStarter
    {
        [SerializeField]
        private RectTransform scrollFrameTransform = null;

        [SerializeField]
        private Text currentPointText = null;

        [SerializeField]
        private BattleEventRankingScrollView scrollView = null;



        [SerializeField]
        private GameObject scrollBarObject = null;



        public bool IsPrepared
        {
            get
            {
                return isPrepared;
            }
        }
        private bool isPrepared = false;

        /// <summary>
        /// Holds positions into rankingList (0, 1, 2, …), not user ids, and these serve as the
        /// scroll item ids.
        /// </summary>
        List<long> rankingIdList;
        List<Belretec.Network.API.Models.BattleEventRankingUserInfo> rankingList;

        private static readonly string EmptyMessage = "現在、準備中です。\nしばらくお待ちください";

        void Awake()
        {
            // Created in Awake, before Start, so InitScrllView always receives a non-null list,
            // which stays empty if the ranking request fails.
            rankingIdList = new List<long>();
        }


        private IEnumerator Start()
        {

            EventInfo eventInfo = null;
            Option<BattleEventUIArg> argOption = PlaneParentUIRoot.GetInstance(gameObject.scene).GetUIArgument<BattleEventUIArg>();
            if (argOption.IsDefined)
            {
                eventInfo = argOption.Get().eventInfo;
            }

            // Stays 0 when the cache has no record for this event, which is shown as "0pt".
            int currentPoint = 0;
            // 現在の獲得ポイントを表示
            var recordOption = BattleEventRecordsCache.Instance.SafeGetByEventId(eventInfo.id);
            if (recordOption.IsDefined)
            {
                currentPoint = recordOption.Get().point;
            }
            InitUI(currentPoint);

            // InitScrllView runs after the request completes whether or not it succeeded. On
            // failure the list is empty and the scroll view is initialized with no items.
            yield return LoadRanking(eventInfo.id);
            InitScrllView(() => {
                // isPrepared flips only when the scroll view reports that its initialization has
                // finished.
                isPrepared = true;
            });
        }



        /// <summary>
        /// The format "{1:#,0}" groups thousands with no decimals, so a currentPoint of 12345
        /// becomes "12,345", wrapped in a color tag and followed by "pt".
        /// </summary>
        void InitUI(int currentPoint)
        {

            // 現在の獲得ポイント
            currentPointText.text = StringExtension.Fmt(
                "<color={0}>{1:#,0}</color>pt",
                 TextColorConst.ColorDictinoary[TextColorEnum.HighlightingBlackBack].Hexadecimal,
                 currentPoint
            );


            var leftPillar = CommonUIInstantiater.LeftCardListPillar(scrollFrameTransform);
            AdjustShortPillar(leftPillar, RectTransform.Edge.Left);

            var rightPillar = CommonUIInstantiater.RightCardListPillar(scrollFrameTransform);
            AdjustShortPillar(rightPillar, RectTransform.Edge.Right);

        }







        void InitScrllView(System.Action action)
        {
            // The empty-list message is registered before Init, so it is already set if
            // rankingIdList has no entries.
            scrollView.SetEmptyScrollViewMessage(scrollView.gameObject.transform as RectTransform, EmptyMessage);

            var param = new ScrollViewInitParameter();
            param.SetCallbackInitFinished(action);
            scrollView.Init(rankingIdList, param);

        }





        // 共通メソッド


        /// <summary>
        /// 柱の位置と長さを調整
        /// </summary>
        void AdjustShortPillar(RectTransform pillar, RectTransform.Edge edgePosition)
        {
            // The pivot x is 0 for a left pillar, 1 for a right pillar and 0.5 otherwise. The y of
            // 0 keeps the bottom edge fixed when the height is reduced below.
            var pivot = new Vector2(0.5f, 0f);
            if (edgePosition == RectTransform.Edge.Left)
            {
                pivot.x = 0f;
            }
            else if (edgePosition == RectTransform.Edge.Right)
            {
                pivot.x = 1f;
            }
            pillar.pivot = pivot;

            // 高さを12px短くする
            var sizeDelta = pillar.sizeDelta;
            // With the bottom pivot, a pillar 500 high becomes 488 and only its top edge moves
            // down.
            sizeDelta.y -= 12f;
            pillar.sizeDelta = sizeDelta;

        }

        private IEnumerator LoadRanking(long battleEventId)
        {

            var future = NetworkMaster.Instance.EventManager.BattleEventRanking(battleEventId);
            // The callback fills the lists only on success. On failure rankingList stays unset and
            // rankingIdList stays empty.
            yield return StartCoroutine(future.CoComplete((result) => {

                if(result.Success)
                {
                    rankingList = result.Result.ranking;

                    // For n entries this adds 0..n-1 in order, so each id equals its index into
                    // rankingList. The list is not cleared first, and Start calls LoadRanking
                    // once.
                    for (var i = 0; i < rankingList.Count; ++i)
                    {
                        rankingIdList.Add(i);
                    }

                }

            }));

        }


        /// <summary>
        /// 指定した位置のランキング情報を取得
        /// </summary>
        public Belretec.Network.API.Models.BattleEventRankingUserInfo GetRankingUserInfo(long index)
        {
            // rankingIdList and rankingList have the same length after a successful load, so
            // checking against rankingIdList.Count bounds the rankingList access. The long index
            // is cast to int.
            Debug.AssertFormat(0 <= index && index < rankingIdList.Count, "Out of ranking bounds");

            // IDは0からの連番で取得するのでそのまま配列にアクセス可能
            return rankingList[(int)index];
        }


        public void ClickBackButton()
        {
            // Back from the ranking returns to the event entrance it was pushed from; the home
            // entrance is only the default when no screen was saved.
            PlaneParentUIRoot.GetInstance(gameObject.scene).PopUI(PlaneUIName.HomeEntrance ,null);
        }



        public void ClickHomeButton()
        {
            PlaneParentUIRoot.TransitionAndOpenHomeUI(gameObject.scene);
        }


    }

}
