/*
 * Shows a count badge on a home-screen entrance button and switches the button between its on and
 * off images depending on whether that count is above zero. The abstract base runs a subclass's
 * GetCount coroutine from Start. The count is applied and event handlers are registered only if
 * the subclass invokes the callback, and OnDestroy unregisters them only in that case. The three
 * subclasses count unopened present boxes from the network, completed missions from a status
 * cache, and owned island tiles whose stockpile has reached its maximum.
 */
using System;
using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Belretec.Common;

namespace Belretec.Home.UI.HomeEntrance
{
    public abstract class BadgeOnHomeEntranceUI : MonoBehaviour
    {
        [SerializeField]
        Button button;

        [SerializeField]
        Image buttonOnImage;

        [SerializeField]
        Image buttonOffImage;

        [SerializeField]
        Badge badgePrefab;

        Badge badge;

        /// <summary>
        /// Set only inside the GetCount callback, so if a subclass never calls back,
        /// RemoveEventHandlers is never called.
        /// </summary>
        bool areHandlersAdded = false;

        protected abstract IEnumerator GetCount(System.Action<int> callback);
        protected abstract void AddEventHandlers();
        protected abstract void RemoveEventHandlers();

        IEnumerator Start()
        {
            // SetCount, AddEventHandlers and the flag run in that order inside the callback, so
            // handlers are only registered after the first count is shown.
            yield return StartCoroutine(GetCount(count =>
            {
                SetCount(count);
                AddEventHandlers();
                areHandlersAdded = true;
            }));
        }

        protected void SetCount(int count)
        {
            // The badge is instantiated on the first count and reused afterwards; passing false to
            // SetParent keeps the prefab's local layout instead of its world position.
            if (badge == null)
            {
                badge = Instantiate(badgePrefab);
                badge.transform.SetParent(transform, false);
            }

            badge.Builder.SetCount(count);

            // Example: a count of 3 shows the on image and makes it the button's target graphic,
            // while 0 does the same with the off image; each reference is null-checked, so any of
            // them may be left unassigned.
            var hasBadge = count > 0;
            if (button != null)
            {
                button.targetGraphic = hasBadge ? buttonOnImage : buttonOffImage;
            }

            if (buttonOnImage != null)
            {
                buttonOnImage.enabled = hasBadge;
            }

            if (buttonOffImage != null)
            {
                buttonOffImage.enabled = !hasBadge;
            }
        }

        void OnDestroy()
        {
            if (areHandlersAdded)
            {
                RemoveEventHandlers();
            }
        }
    }

    public class PresentBoxBadgeOnHomeEntranceUI : BadgeOnHomeEntranceUI
    {
        protected override IEnumerator GetCount(System.Action<int> callback)
        {
            var tutorialArg = SceneTransitionManager.Instance.GetCurrentSceneArg<Belretec.Home.Tutorial.HomeSceneTutorialArgument>();
            // During the home tutorial the coroutine ends without calling back, so no badge is
            // created and the images keep their scene state.
            if (tutorialArg.IsDefined)
            {
                yield break;
            }

            yield return StartCoroutine(Network.NetworkMaster.Instance.PresentManager.UpdateBoxState().CoComplete(result =>
            {
                // On an error the callback is also skipped, leaving the badge untouched.
                if (result.HasError)
                {
                    return;
                }

                var count = result.Result.unopenCount;
                callback.SafeCall(count);
            }));
        }

        protected override void AddEventHandlers() { }

        protected override void RemoveEventHandlers() { }
    }

    public class MissionBadgeOnHomeEntranceUI : BadgeOnHomeEntranceUI
    {
        protected override IEnumerator GetCount(System.Action<int> callback)
        {
            var isMissionPrepared = false;
            // isMissionPrepared flips when UpdateCache's callback runs, whatever its argument, and
            // the loop waits frame by frame until then.
            yield return StartCoroutine(Common.Cache.MissionStatusCache.Instance.UpdateCache(_ => isMissionPrepared = true));
            while (!isMissionPrepared)
            {
                yield return null;
            }

            var count = 0;
            var option = Common.Cache.MissionStatusCache.Instance.SafeGet();
            // With no cached status the count stays 0 and is still reported, so the off image is
            // shown.
            if (option.IsDefined)
            {
                count = GetCountFromMissionStatusResponseInfo(option.Get());
            }

            callback.SafeCall(count);
        }

        int GetCountFromMissionStatusResponseInfo(Network.API.Models.Responses.StatusesResponseInfo response)
        {
            return response.statuses.Where(info => info.StatusOnClient == Common.Enum.MissionStatusTypeOnClient.Completed).Count();
        }

        protected override void AddEventHandlers() { }

        protected override void RemoveEventHandlers() { }

    }

    public class IslandBadgeOnHomeEntranceUI : BadgeOnHomeEntranceUI
    {
        protected override IEnumerator GetCount(System.Action<int> callback)
        {
            // Both caches are refreshed one after the other before the filters below read them.
            yield return StartCoroutine(Network.NetworkMaster.Instance.MultiManager.WrappedSequentialCR(
                Common.Cache.OwnedTilesCache.Instance.UpdateCacheRequest(),
                Common.Cache.UserStatusCache.Instance.UpdateCacheRequest()
            ));

            var isRationMax = Common.Cache.UserStatusCache.Instance.GetTreausreByEnum(Common.Enum.TreasureEnum.Ration) >= 10000;
            // Example: with rations at 10000 or more, three visible core non-castle tiles, one of
            // them with treasureType 12 dropped, leave two; if one of those has reached
            // maxStockpile, the count is 1. Tiles without TileData already fail the first filter,
            // so the GetOrElse defaults in the later filters are not reached.
            var count = Common.Cache.OwnedTilesCache.Instance.SafeGetAll()
                .Where(ownedTile =>
                {
                    // ownedTile.IsVisibleがtrueで、コアな島で、城では無い
                    return ownedTile.IsVisible && ownedTile.IsCore &&
                        ownedTile.TileData.Map(tile => !tile.IsCastle).GetOrElse(false);
                })
                .Where(ownedTile =>
                {
                    // かつ、(食料最大 かつ 食料を産出する島 ではない)
                    return !(isRationMax && ownedTile.TileData.Map(tile => tile.treasureType == 12).GetOrElse(true));
                })
                .Where(ownedTile =>
                {
                    // かつ、ストック可能な量が最大に達している
                    return Belretec.Island.IslandUtility.CalcStockpile(ownedTile, Common.TimeUtility.GetNow()).produce >=
                        ownedTile.TileData.Map(tileData => tileData.maxStockpile).GetOrElse(Int32.MaxValue);
                })
                .Count()
            ;

            callback.SafeCall(count);
        }

        protected override void AddEventHandlers() { }

        protected override void RemoveEventHandlers() { }
    }
}
