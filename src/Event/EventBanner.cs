/*
 * Builds an infinitely scrolling carousel of event banners and routes each tap by banner type.
 * Init takes the banners available now from the events cache and may append one more. It sorts
 * them, downloads every banner sprite, and adds one item per loaded sprite. After the loads it
 * initializes the paging controller with the item count and runs the base scroll setup with the
 * callback. OnUpdateItem binds each recycled cell to its item and to a handler that opens a web
 * view, a plane UI or the external browser. EventBannerItemBuilder registers its click listener
 * once and then forwards each tap to the handler from the latest Build.
 */
using AssetFileLoaders;
using Belretec.BattleEntrance;
using Belretec.Common;
using Belretec.Common.Cache;
using Belretec.Common.Enum;
using Belretec.Common.Sounds.CriWare;
using Belretec.Common.UI;
using Belretec.Common.UI.Input.Single;
using Belretec.Constants;
using Belretec.Network.API.Models;
using Belretec.Network.API.Models.Responses;
using Belretec.Event.Battle.UI;
using Belretec.Home;
using Belretec.Summon;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Belretec.Event
{
    public class EventBanner : BasicInfiniteScrollSetup<EventBannerSource>,
        IInfiniteScrollSetup
    {
        /// <summary>
        /// This prefix is joined with each banner's imagePath to form the download path.
        /// </summary>
        private static readonly string BannerPath = "Event/EventBanner/";

        public ScrollPagingController controller;

        /// <summary>
        /// Init with nothing to call when the banners are ready, as the home entrance starts it.
        /// </summary>
        public void Init()
        {
            Init(null);
        }

        /// <summary>
        /// Banners for which filter returns false are skipped before download, and a null filter
        /// keeps them all. The callback is run directly when there is nothing to show; otherwise it
        /// is passed to the base setup after loading.
        /// </summary>
        public void Init(Action callback, Converter<BannerInfo, bool> filter = null)
        {
            var numerators = new List<IEnumerator>();

            var optionEventResponse = AllEventsCache.Instance.SafeGet();
            if (optionEventResponse.IsEmpty)
            {
                // With no events cache, the callback runs and the controller is never initialized.
                callback.SafeCall();
                return;
            }

            var banners = optionEventResponse.Get().eventInfo.AvailableBanners(TimeUtility.GetNow());

            var gachaResponse = GachaStatusesCache.Instance.GetById(302);
            // A missing gacha status counts as zero, so in that case the extra banner is also
            // considered.
            var officialSeriousPlayCount = gachaResponse.Map(gacha => gacha.count).GetOrElse(0);
            if (officialSeriousPlayCount <= 0)
            {
                var events = optionEventResponse.Get().eventInfo.banners;
                if (!events.IsNullOrEmpty())
                {
                    // Find takes the first banner with that event id; when there is none, nothing
                    // is appended.
                    var banner = events.Find(bnr => bnr.eventId == 20003);
                    if (banner != null)
                    {
                        banners.Add(banner);
                    }
                }
            }

            if (banners.Count == 0)
            {
                callback.SafeCall();
                return;
            }

            // Battle event banners come first; every other pair, including two battle event banners,
            // is ordered by the earliest event end date.
            banners.Sort((b1, b2) =>
            {
                if (b1.bannerType != b2.bannerType)
                {
                    if (b1.bannerType == (int)BannerType.BattleEvent) { return -1; }
                    if (b2.bannerType == (int)BannerType.BattleEvent) { return 1; }
                }
                return DateTime.Compare(b1.EventInfo.endDate, b2.EventInfo.endDate);
            });

            for (int i = 0; i < banners.Count; i++)
            {
                var banner = banners[i];

                if (filter != null && !filter(banner))
                {
                    continue;
                }

                Debug.Log("Banner: " + banner);
                // Each load is only collected here. Its callback adds an item only when a sprite
                // arrived, so a failed download drops that banner, and items are added in the
                // order these callbacks run.
                numerators.Add(AssetDownloadManager.Instance.LoadAsync<Sprite>(BannerPath + banner.imagePath, spriteOption =>
                {
                    var sprite = spriteOption.GetOrElse(null);
                    if (sprite != null) { AddItem(new EventBannerSource(banner, sprite)); }
                }));
            }

            CoroutineRunner.Instance.SafeStartCoroutinesParallel(numerators, () =>
            {
                // ItemMax is the number of banners whose sprite loaded, and it can be 0 if every
                // load failed.
                controller.Init(ItemMax);
                controller.GetIndex = GetIndex;
                base.Init(callback);
            });
        }

        public override void OnUpdateItem(int itemCount, GameObject obj)
        {
            // Guards against binding a cell when no banner loaded.
            if (ItemMax == 0) { return; }

            var builder = obj.GetComponent<EventBannerItemBuilder>();
            if (builder != null)
            {
                builder.Build(GetItem(itemCount), bannerInfo =>
                {
                    // The events cache is read again at tap time, not at Init.
                    var allEventInfo = AllEventsCache.Instance.SafeGet().Get().eventInfo;
                    switch (bannerInfo.bannerType)
                    {
                        case (int)BannerType.Notice:
                            break;

                        case (int)BannerType.BattleEvent:
                            // The search covers all events, not only available ones, so an event
                            // that has started goes to the entrance even after it ends.
                            var battleEventInfo = allEventInfo.events.Find(eventInfo => eventInfo.id == bannerInfo.eventId);
                            if (battleEventInfo == null || TimeUtility.GetNow().Before(battleEventInfo.startDate))
                            {
                                // 開催前は個別ページへ
                                string url = "https://game.example" + bannerInfo.linkUrl;
                                WebViewForBattlePopupUI.OpenCanvas(url, gameObject.scene);
                            }
                            else
                            {
                                //開催後は事前演習エントランスへ
                                var arg = new BattleEventUIArg(battleEventInfo);
                                PlaneParentUIRoot.GetInstance(gameObject.scene)
                                    .PushUI(PlaneUIName.BattleEventEntrance, arg);
                                SoundConst.OKSEPath.Play();
                            }
                            break;

                        case (int)BannerType.GachaEvent:
                            // Only events available now count here; any other gacha banner opens
                            // its web page.
                            var availableGachaEvent = allEventInfo.AvailableEvents(TimeUtility.GetNow()).Find(ev => ev.id == bannerInfo.eventId);
                            if (availableGachaEvent == null)
                            {
                                // ガチャの場合は、開催中でなかった場合はWebPage
                                string url = "https://game.example" + bannerInfo.linkUrl;
                                WebViewPopupUI.OpenCanvas(url, gameObject.scene);
                            }
                            else
                            {
                                // インフォ 無くてもいい
                                SummonEntranceArg arg = null;
                                // The extension is parsed as a summon group id; for example, "123"
                                // gives SummonEntranceArg(123). An empty or non-numeric value
                                // leaves arg null.
                                if (!StringExtension.IsNullOrEmpty(bannerInfo.extension))
                                {
                                    long summonGroupId;
                                    var success = long.TryParse(bannerInfo.extension, out summonGroupId);
                                    if (success)
                                    {
                                        arg = new SummonEntranceArg(summonGroupId);
                                    }
                                }
                                PlaneParentUIRoot.TransitionAndOpenUI(PlaneUIName.Summon, gameObject.scene, arg);
                            }
                            // The sound plays in both gacha branches.
                            SoundConst.OKSEPath.Play();
                            break;

                        case (int)BannerType.BattleSpecialRewardEvent:
                            var availableEvent = allEventInfo.AvailableEvents(TimeUtility.GetNow()).Find(ev => ev.id == bannerInfo.eventId);
                            var scene = PlaneParentUIRoot.GetInstance(gameObject.scene);
                            var currentUIName = scene.Switcher.CurrentUIName;
                            // When the user is already on the battle entrance, even a running
                            // event opens the web view instead of transitioning.
                            if (availableEvent != null && currentUIName != PlaneUIName.BattleEntrance)
                            {
                                // 開催中イベントのリンク かつ 現在BattleEntranceでない場合
                                // バトルエントランスへ遷移する
                                PlaneParentUIRoot.TransitionAndOpenUI(PlaneUIName.BattleEntrance, gameObject.scene, null);
                            }
                            else
                            {
                                string url = "https://game.example" + bannerInfo.linkUrl;
                                WebViewForBattlePopupUI.OpenCanvas(url, gameObject.scene);
                            }
                            SoundConst.OKSEPath.Play();
                            break;

                        case (int)BannerType.External:
                            var url0 = bannerInfo.linkUrl;
                            //http:// か https:// でない時は、公式リンクパスとして扱う
                            if (url0.StartsWith("/"))
                            {
                                Debug.LogWarning("App recognize BannerInfo.linkUrl as Official URL Path because of it starts with '/'.");
                                url0 = "https://game.example" + url0;
                            }
                            // Links that do not start with "/" are opened unchanged. This case and
                            // the notice case play no sound.
                            Application.OpenURL(url0);
                            break;

                        default:
                            Debug.Log("Unknown BannerType:" + bannerInfo.bannerType);
                            break;
                    }
                });
            }
        }
    }

    /// <summary>
    /// Pairs a banner with its downloaded sprite as one scroll item.
    /// </summary>
    public class EventBannerSource
    {
        public BannerInfo bannerInfo;
        public Sprite sprite;

        public EventBannerSource(BannerInfo bannerInfo, Sprite sprite)
        {
            this.bannerInfo = bannerInfo;
            this.sprite = sprite;
        }
    }


    public class EventBannerItemBuilder : MonoBehaviour
    {
        [SerializeField]
        private Image image = null;
        [SerializeField]
        private SingleTouchEventTrigger singleTouchEventTrigger = null;

        private BannerInfo bannerInfo;
        /// <summary>
        /// Recycled cells are rebuilt many times, and this flag keeps the click listener to a
        /// single registration. Only the stored banner and handler change on each Build.
        /// </summary>
        private bool isInitialized = false;
        private Action<BannerInfo> onClickAction = null;


        public void Build(EventBannerSource source, Action<BannerInfo> onClickAction = null)
        {
            if (!isInitialized)
            {
                singleTouchEventTrigger.PointerClick.AddListener((eventData) => OnClick());
                isInitialized = true;
            }
            image.sprite = source.sprite;
            this.bannerInfo = source.bannerInfo;
            this.onClickAction = onClickAction;
        }

        private void OnClick()
        {
            // Forwards the banner stored by the latest Build to the handler stored with it.
            onClickAction.SafeCall(bannerInfo);
        }
    }
}
