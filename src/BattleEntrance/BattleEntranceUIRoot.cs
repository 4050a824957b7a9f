/*
 * Builds the battle entrance screen in a fixed order when the scene starts. Start refreshes five
 * caches one after another, then builds the league plate, shows the turn time, and sets up the
 * versus buttons, which decide whether battling is possible. After that it loads the battle
 * effect, then the special reward (only when battling is possible), then the banners, and then the
 * weekday quest button. The banner callback sets IsPrepared. The public to* methods are button
 * targets that push a plane UI, push the Quest scene or open a dialog or web view.
 */
using System;
using System.Collections;
using Belretec.Battle;
using Belretec.Common;
using Belretec.Common.Cache;
using Belretec.Common.Enum;
using Belretec.Common.Storage;
using Belretec.Common.UI;
using Belretec.Common.UI.Input;
using Belretec.Common.UI.UICanvas;
using Belretec.Event;
using Belretec.Event.Battle.UI;
using Belretec.Network;
using Belretec.Network.API.Models;
using Belretec.Network.API.Models.Responses;
using Belretec.Tutorial.UI;
using Belretec.User;
using AssetFileLoaders;
using JetBrains.Annotations;
using Elrezo;
using UnityEngine;
using UnityEngine.UI;
using NowLoadingFadeScreen = Belretec.Common.UI.SceneTransition.NowLoadingFadeScreen;
using Belretec.Home;
using Belretec.Quest;

namespace Belretec.BattleEntrance
{
    public class BattleEntranceUIRoot : UIPrefabRoot<BattleEntranceUIRoot, BattleEntranceUIChildRoot>, IBattleSingletonMonoBehaviour, IPlaneUIStarter
    {
        /// <summary>
        /// The banner sits here when no battle event is running, with no event paper to its left.
        /// </summary>
        private static readonly Vector3 BannerPositionNotInEvent = new Vector3(0, -420, 0);
        /// <summary>
        /// This is 400 units right of the no-event position, which leaves room for the event paper
        /// shown during a battle event.
        /// </summary>
        private static readonly Vector3 BannerPositionInEvent = new Vector3(400, -420, 0);
        /// <summary>
        /// Format for the turn time text; for example, a turnTime of 30 becomes "30秒".
        /// </summary>
        private static readonly string TurnTimeFormat = "{0}秒";

        public static BattleEntranceUIRoot Instance
        {
            // Looks up the one instance in the current scene through the shared getter, not
            // through a field on this class.
            get { return OneSceneSingletonMonoBehaviourInstanceGetter<BattleEntranceUIRoot>.GetInstance(); }
        }

        [SerializeField] private Transform leagueTransform = null;
        /// <summary>
        /// The gem transform, together with the angle step and radius below, is passed to the
        /// league plate by SetGemTransform.
        /// </summary>
        [SerializeField] private RectTransform leagueGemTransform = null;
        [SerializeField] private int gemAngleDiff = 40;
        [SerializeField] private int gemPosRadius = 150;
        [SerializeField] private ButtonEventTrigger leagueListButton = null;
        [SerializeField] private Text battleTurnTimeText = null;
        [SerializeField] private Image battleEffectImage = null;
        [SerializeField] private RectTransform specialRewardParentTransform = null;
        [SerializeField] private EventBanner eventBanner = null;
        [SerializeField] private RectTransform eventPaperTransform = null;
        [SerializeField] private BattleEventRewardSummary eventRewardSummary = null;
        [SerializeField] private Image eventInSession = null;
        [SerializeField] private ReorderSortingLayer reorder = null;
        [SerializeField] private RectTransform versusRootTransform = null;
        [SerializeField] private VersusButtonKeeper versusButtonKeeperPrefab = null;
        /// <summary>
        /// Created from the prefab the first time InitVersusButton runs, then reused on later
        /// calls.
        /// </summary>
        private VersusButtonKeeper versusButtonKeeper;
        [SerializeField] private RectTransform weekdayQuestRootTransform = null;
        [SerializeField] private VersusButtonKeeper weekdayQuestButtonKeeperPrefab = null;
        private VersusButtonKeeper weekdayQuestButtonKeeper;

        /// <summary>
        /// Becomes true only inside the banner completion callback, so it can turn true some time
        /// after Start has finished.
        /// </summary>
        private bool isPrepared;
        private int defaultState = BattleEntranceState.Normal;

        public override int DefaultState
        {
            get { return defaultState; }
        }

        public bool IsPrepared
        {
            get { return isPrepared; }
        }

        private IEnumerator Start()
        {
            // The five requests run in sequence, and this coroutine waits for all of them. Every
            // step below reads these caches, so they must be refreshed first.
            yield return StartCoroutine(
                NetworkMaster.Instance.MultiManager.WrappedSequentialCR(new RequestInfoBase[]
                {
                    BaseCache<StageRecordsCache, StageRecordsResponseInfo>.Instance.UpdateCacheRequest(),
                    BaseCache<AllEventsCache, AllEventsResponseInfo>.Instance.UpdateCacheRequest(),
                    BaseCache<UserInfoCache, UserResponseInfo>.Instance.UpdateCacheRequest(),
                    BaseCache<OwnedTilesCache, OwnedTilesResponseInfo>.Instance.UpdateCacheRequest(),
                    BaseCache<FlauntCardsCache, FlauntOwnedCardResponseInfo>.Instance.UpdateCacheRequest(),
                }));

            // リーグ情報の生成
            yield return StartCoroutine(CreateLeaguePlate());

            // 現在日時を取得する
            var now = TimeUtility.GetNow();

            // 基本情報の表示
            InitUI();

            // バトルボタン等の表示
            bool canFight = InitVersusButton();

            // バトルエフェクトの表示
            yield return InitBattleEffect(now);

            // canFight comes from the versus button keeper. When it is false, the special reward
            // and the beginner help are both skipped.
            if (canFight)
            {
                // 特別報酬の表示
                yield return InitSpecialReward(now);
            }

            // バナーの初期化
            InitBanner(now, () =>
            {
                // 準備完了
                isPrepared = true;
            });

            // Runs right after InitBanner is called, without waiting for its completion callback.
            InitWeekdayQuestButton();

            // Waits one frame before possibly opening the beginner help popup.
            yield return null;
            if (canFight)
            {
                BeginnerHelpPopup.OpenCanvasIfNeed(HelpUIName.BattleEntrance, gameObject.scene);
            }
        }

        private void InitUI()
        {
            // 表示
            var council = BaseCache<UserInfoCache, UserResponseInfo>.Instance.Get();
            // The user's rate is used as the league id, and 0 is used if there is no user info.
            // For example, a rate of 3 looks up league 3 and shows its turnTime.
            var leagueId = council
                .Map(user => user.userInfo.rate)
                .GetOrElse(0);
            // If no league data exists for the id, turnTime falls back to 0 and the text reads
            // "0秒".
            var league = BaseStorage<LeagueStorage, LeagueData>.Instance.GetLeagueDataOpt(leagueId);
            var turnTime = league.Map(d => d.turnTime).GetOrElse(0);
            battleTurnTimeText.text = TurnTimeFormat.Fmt(turnTime);
        }

        /// <summary>
        /// 対戦モードボタン、コード入力ボタンのキープアウトとインスタンス化
        /// </summary>
        /// <returns></returns>
        private bool InitVersusButton()
        {
            // Creates the keeper only once, so calling this again does not make duplicate
            // instances.
            if (versusButtonKeeper == null)
            {
                versusButtonKeeper = Instantiate(versusButtonKeeperPrefab);
            }

            // The boolean from CheckKeepOut with the versus root is returned as canFight.
            bool canFight = versusButtonKeeper.CheckKeepOut(versusRootTransform);
            return canFight;
        }

        /// <summary>
        /// 曜日クエストボタンのキープアウトとインスタンス化
        /// </summary>
        private void InitWeekdayQuestButton()
        {
            if (weekdayQuestButtonKeeper == null)
            {
                weekdayQuestButtonKeeper = Instantiate(weekdayQuestButtonKeeperPrefab);
            }
            // The result is not used here, unlike in the versus button setup.
            weekdayQuestButtonKeeper.CheckKeepOut(weekdayQuestRootTransform);
        }

        private void InitBanner(DateTime now, Action onFinished)
        {
            // バナーの表示
            var events = BaseCache<AllEventsCache, AllEventsResponseInfo>.Instance.SafeGet()
                .Map(allEvents => allEvents.eventInfo.AvailableBattleEvents(now))
                .GetOrElse(null);
            // events is null when the cache is empty, so this check covers both "no cache" and "no
            // available battle events".
            if (events.IsNullOrEmpty())
            {
                eventPaperTransform.gameObject.SetActive(false);
                eventInSession.enabled = false;
                eventBanner.transform.localPosition = BannerPositionNotInEvent;
            }
            else
            {
                eventPaperTransform.gameObject.SetActive(true);
                // Creates the paper window under the event paper and moves it to the first
                // sibling, so it is drawn behind the other children.
                var parent = PaperWindowInstantiater.CreateWindow(eventPaperTransform);
                parent.SetAsFirstSibling();
                // Only the first available battle event feeds the reward summary.
                eventRewardSummary.Init(events[0].id);
                eventInSession.enabled = true;
                eventBanner.transform.localPosition = BannerPositionInEvent;
            }

            // The filter keeps only notice and battle event banners; any other type is hidden.
            eventBanner.Init(() => { onFinished.SafeCall(); },
                bannerInfo =>
                {
                    // bannerType is an int, so each enum case is cast before comparing.
                    switch (bannerInfo.bannerType)
                    {
                        case (int)BannerType.Notice:
                        case (int)BannerType.BattleEvent:
                            return true;
                        default:
                            return false;
                    }
                });
        }

        private IEnumerator InitBattleEffect(DateTime now)
        {
            // Hidden first, so the image stays hidden when the cache is empty, no effect is
            // current or the sprite fails to load.
            battleEffectImage.enabled = false;

            Option<AllEventsResponseInfo> allEventsOption = BaseCache<AllEventsCache, AllEventsResponseInfo>.Instance.SafeGet();
            // Without the events cache there is nothing to show, so the coroutine ends quietly.
            if (allEventsOption.IsEmpty)
            {
                Debug.Log("AllEventsOption is empty");
                yield break;
            }

            EffectInfo currentEffect = allEventsOption.Get().eventInfo.CurrentEffect(now, EffectType.BattleEvent);
            if (currentEffect == null)
            {
                Debug.Log("Available Effects empty");
                yield break;
            }

            // The load callback also handles failure: an empty option disables the image and
            // clears the sprite.
            yield return AssetDownloadManager.Instance.LoadAsync<Sprite>(currentEffect.AssetBundlePath, spriteOption =>
            {
                battleEffectImage.enabled = spriteOption.IsDefined;
                battleEffectImage.sprite = spriteOption.GetOrElse(null);
                // Resizes the image to the sprite's own pixel size, because effect sprites can
                // differ in size.
                battleEffectImage.SetNativeSize();
            });
        }

        private IEnumerator InitSpecialReward(DateTime now)
        {
            // Uses the same lookup as InitBattleEffect but with the special reward effect type; an
            // empty cache or no current effect leaves nothing shown.
            Option<AllEventsResponseInfo> allEventsOption = BaseCache<AllEventsCache, AllEventsResponseInfo>.Instance.SafeGet();
            if (allEventsOption.IsEmpty)
            {
                Debug.Log("AllEventsOption is empty");
                yield break;
            }

            EffectInfo currentEffect = allEventsOption.Get().eventInfo.CurrentEffect(now, EffectType.BattleSpecialRewardEvent);
            if (currentEffect == null)
            {
                Debug.Log("Available Effects empty");
                yield break;
            }

            yield return AssetDownloadManager.Instance.LoadAsync<BattleSpecialRewardSummary>(
                currentEffect.AssetBundlePath,
                summaryOpt =>
                {
                    // A failed load adds nothing under the reward parent.
                    if (summaryOpt.IsDefined)
                    {
                        var summary = Instantiate(summaryOpt.Get());
                        // Passing false for worldPositionStays makes the summary take its layout
                        // from the parent's local space.
                        summary.transform.SetParent(specialRewardParentTransform, false);
                        summary.Init();
                    }
                });
        }

        protected override void SetChildRoot()
        {
            // Only one child is registered, keyed by Normal, which is also the DefaultState.
            childDictionary.Add(BattleEntranceState.Normal, gameObject.AddComponent<BattleEntranceNormal>());
        }

        /// <summary>
        /// Opens deck selection for ordinary versus play. toVersusByCode opens the code-entry
        /// variant instead.
        /// </summary>
        public void toVersus()
        {
            Debug.Log("touch versus mode");
            SingletonMonoBehaviour<PlaneParentUIRoot>.GetInstance(gameObject.scene).PushUI(PlaneUIName.DeckSelectForVersus);
        }

        public void toQuest()
        {
            Debug.Log("touch quest mode");
            OneSceneSingletonMonoBehaviour<SceneTransitionManager>.Instance.PushScene(
                ScenePath.Quest,
                NowLoadingFadeScreen.OpenNowLoadingScreen());
        }

        /// <summary>
        /// Unlike toQuest, this passes an argument that opens the Quest scene in weekday mode.
        /// </summary>
        public void toQuestWeekday()
        {
            Debug.Log("touch quest mode");
            OneSceneSingletonMonoBehaviour<SceneTransitionManager>.Instance.PushScene(
                ScenePath.Quest,
                NowLoadingFadeScreen.OpenNowLoadingScreen(),
                new StageSelectSceneArgumentFromBattleEntrance(QuestMode.Weekday));
        }

        /// <summary>
        /// Shows a fixed dialog in this scene instead of navigating; toEvent does the same.
        /// </summary>
        public void toSiege()
        {
            Debug.Log("touch siege mode");
            CommonDialog.OpenDialog("近日実装予定！", gameObject.scene);
        }

        public void toEvent()
        {
            Debug.Log("touch event mode");
            CommonDialog.OpenDialog("近日実装予定！", gameObject.scene);
        }

        public void toVersusByCode()
        {
            Debug.Log("touch versus by code");
            SingletonMonoBehaviour<PlaneParentUIRoot>.GetInstance(gameObject.scene).PushUI(PlaneUIName.DeckSelectForVersusByCode);
        }

        public void toLeagueList()
        {
            const string url = "https://game.example/image.html?api=true#webview/InfoLeague";
            // Opens the league information page in a popup web view in this scene.
            WebViewForBattlePopupUI.OpenCanvas(url, gameObject.scene);
        }

        /// <summary> リーグ表示の生成 </summary>
        private IEnumerator CreateLeaguePlate()
        {
            // The value is assigned inside the CreateCR callback, so that callback must have run
            // before InitAsync is called below.
            LeaguePlate plate = null;
            yield return LeaguePlate.CreateCR(origin =>
            {
                plate = Instantiate(origin);
                plate.transform.SetParent(leagueTransform, false);
                plate.SetGemTransform(leagueGemTransform, gemAngleDiff, gemPosRadius);
            });

            // InitAsync reports completion only through its callback, so this flag is checked once
            // per frame until it is set.
            bool init = false;

            plate.InitAsync(0).Execute(() =>
            {
                // The plate's canvas is reordered first, and then the sorting layers are
                // renumbered, so the new plate is counted.
                plate.ReorderCanvas();
                reorder.Renumbering();

                init = true;
            });

            while (!init)
            {
                yield return null;
            }
        }
    }
}
