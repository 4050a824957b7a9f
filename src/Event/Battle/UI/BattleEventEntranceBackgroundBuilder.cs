/*
 * Coroutine that dresses the battle event entrance screen. Bulid waits one frame and then picks an
 * image folder from the battle event banner whose event id matches, falling back to "Test". It
 * loads the background, and then either shows the battle button with its sprite and click handler
 * while the event is running, or hides the button and loads the finished image. Each download is
 * yielded as a nested coroutine, so the steps finish in this order.
 */
using AssetFileLoaders;
using Belretec.Common;
using Belretec.Common.Cache;
using Belretec.Common.Enum;
using Belretec.Common.UI;
using Belretec.Common.UI.Input;
using Belretec.Home;
using Belretec.Network.API.Models;
using Belretec.Network.API.Models.Responses;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Belretec.Event.Battle.UI
{
    public class BattleEventEntranceBackgroundBuilder : MonoBehaviour
    {
        private static readonly string BasePath = "Event/Battle/";
        /// <summary>
        /// {0} is replaced by the banner's imagePath; for example, "abc" gives
        /// "Event/Battle/abc/Background".
        /// </summary>
        private static readonly string BackgroundImagePath = BasePath + "{0}/Background";
        private static readonly string ButtonImagePath = BasePath + "{0}/Button";
        private static readonly string FinishedImagePath = BasePath + "{0}/Finished";

        [SerializeField]
        private Image backgroundImage = null;
        [SerializeField]
        private ButtonEventTrigger battleButton = null;
        [SerializeField]
        private Image battleEffectImage = null;
        [SerializeField]
        private Image battleEventEndImage = null;
        [SerializeField]
        private RectTransform versusRootTransform = null;
        [SerializeField]
        private VersusButtonKeeper versusButtonKeeperPrefab = null;

        public IEnumerator Bulid(EventInfo eventInfo)
        {
            yield return null;

            var path = "Test";
            battleEffectImage.enabled = false;
            // The time is read before any download, so the open or closed decision uses the moment
            // the build started.
            var now = TimeUtility.GetNow();
            var allEventOption = AllEventsCache.Instance.SafeGet();
            if (allEventOption.IsDefined)
            {
                var banners = allEventOption.Get().eventInfo.banners;
                // Find returns the first banner with the battle event type and this event id. If
                // there is none, path keeps its fallback value.
                var targetBanner = banners.Find(banner => (banner.bannerType == (int)BannerType.BattleEvent && banner.eventId == eventInfo.id));
                if (targetBanner != null)
                {
                    path = targetBanner.imagePath;
                }
            }

            yield return StartCoroutine(AssetDownloadManager.Instance.LoadAsync<Sprite>(StringExtension.Fmt(BackgroundImagePath, path), (spriteOption) =>
            {
                if (spriteOption.IsDefined)
                {
                    // If the load fails, the background keeps its current sprite.
                    backgroundImage.sprite = spriteOption.Get();
                }
            }));

            Debug.Log(eventInfo.startDate);
            Debug.Log(eventInfo.endDate);

            // Only a time after the start and before the end counts as running. Anything earlier
            // or later takes the finished branch.
            if (now.After(eventInfo.startDate) && now.Before(eventInfo.endDate))
            {
                battleButton.gameObject.SetActive(true);
                yield return StartCoroutine(AssetDownloadManager.Instance.LoadAsync<Sprite>(StringExtension.Fmt(ButtonImagePath, path), (spriteOption) =>
                {
                    if (spriteOption.IsDefined)
                    {
                        // Listener and end-image changes happen only inside this success callback.
                        // A failed button-sprite load leaves the button active with its existing
                        // listeners.
                        battleButton.image.sprite = spriteOption.Get();
                        battleButton.image.SetNativeSize();
                        battleButton.onClick.RemoveAllListeners();
                        battleEventEndImage.enabled = false;
                        // The keeper is instantiated once and reused on later builds. The click
                        // handler is attached only when CheckKeepOut on the versus root returns
                        // true.
                        if (versusButtonKeeper == null)
                        {
                            versusButtonKeeper = Instantiate(versusButtonKeeperPrefab);
                        }
                        if (versusButtonKeeper.CheckKeepOut(versusRootTransform))
                        {
                            battleButton.onClick.AddListener(() => PlaneParentUIRoot.GetInstance(gameObject.scene).PushUI(PlaneUIName.DeckSelectForVersus, null));
                        }
                    }
                }));
            }
            else
            {
                // The battle button is hidden here and is re-activated in the open branch.
                battleButton.gameObject.SetActive(false);
                yield return StartCoroutine(AssetDownloadManager.Instance.LoadAsync<Sprite>(StringExtension.Fmt(FinishedImagePath, path), (spriteOption) =>
                {
                    if (spriteOption.IsDefined)
                    {
                        battleEventEndImage.sprite = spriteOption.Get();
                    }
                }));
            }
        }
        #region Vsに変更した事によって消えた
        /// <summary>
        /// Cached keeper instance; it stays null until the first build that takes the running-event
        /// branch.
        /// </summary>
        private VersusButtonKeeper versusButtonKeeper;
        #endregion
    }
}
