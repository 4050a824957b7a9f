/*
 * Runs the island scene's start-up once as a coroutine. It loads audio and starts BGM, fetches
 * user info and owned tiles, and builds the client tiles from them. It then fetches status, item
 * and card caches and fills treasure and items from them. After the map finishes building, it
 * starts the directors' late-start routines together, waits for marionettes to load and switches
 * to NormalHome. The timing is logged. Effects that depend on the loading screen are started
 * separately, after that screen's animation ends.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Belretec.Common;
using Belretec.Common.Cache;
using Belretec.Common.Storage;
using Belretec.Common.UI;
using Belretec.Constants;
using Belretec.Island.Marionettes;
using Belretec.Network;
using Belretec.Network.API.Models.Responses;

namespace Belretec.Island
{
    public class IslandHomeBeginningState : IslandChildRoot
    {
        public override IEnumerator StartEnumerator()
        {
            var startTime = Time.realtimeSinceStartup;

            Debug.LogWarning("### " + startTime + " (start island prepartion)");

            PrepareAudioClips();

            IslandSoundRoot.Instance.PlayBGM();

            // Owned tiles come in this first batch because SetClientTilesFromOwnedTilesCache reads
            // that cache on the next line, so map building can begin while the later caches load.
            yield return 
                CoroutineRunner.Instance.SafeStartCoroutine(
                    NetworkMaster.Instance.MultiManager.WrappedSequentialCR(
                        UserInfoCache.Instance.UpdateCacheRequest(), 
                        OwnedTilesCache.Instance.UpdateCacheRequest()));

            IslandUtility.SetClientTilesFromOwnedTilesCache();
            
            var userManager = NetworkMaster.Instance.UserManager;

            yield return 
                CoroutineRunner.Instance.SafeStartCoroutine(
                    NetworkMaster.Instance.MultiManager.WrappedSequentialCR(
                        UserStatusCache.Instance.UpdateCacheRequest(),
                        OwnedItemsCache.Instance.UpdateCacheRequest(),
                        OwnedCardsCache.Instance.UpdateCacheRequest(),
                        FlauntCardsCache.Instance.UpdateCacheRequest()));

            // Treasure and items are filled only after the second batch, whose caches they read.
            IslandUtility.SetClientTreasureFromUserStatusCache();

            IslandUtility.SetClientItemsFromOwnedItemsCache();

            // The late-start routines run only after IsBuildingFinished reports true.
            while (!IslandUtility.IsBuildingFinished())
            {
                yield return null;
            }

            yield return 
                CoroutineRunner.Instance.SafeStartCoroutinesParallel(
                    new List<IEnumerator>
                    {
                        IslandSoundRoot.Instance.LateStart(), 
                        CameraDirector.Instance.LateStart(),
                        UIDirector.Instance.LateStart(),
                        MarionetteDirector.Instance.LateStart(), 
                        StockpileDirector.Instance.LateStart()
                    });

            // The state changes to NormalHome only once marionettes are loaded, so home input is
            // not handled before then.
            while (!MarionetteDirector.Instance.IsLoaded)
            {
                yield return null;
            }

            IslandSceneRoot.Instance.ChangeState(IslandState.NormalHome);

            var endTime = Time.realtimeSinceStartup;

            Debug.LogWarning("### " + endTime + " (end island preparation)");
            Debug.LogWarning("### " + (endTime - startTime) + " (time for island preparation)");

            // This runs as its own coroutine, so StartEnumerator ends without waiting for the
            // loading screen animation.
            CoroutineRunner.Instance.SafeStartCoroutine(PrepareAfterCloseLoadingScreen());
        }

        private IEnumerator PrepareAfterCloseLoadingScreen()
        {
            while (SceneTransitionManager.Instance.IsLoadingScreenAnimating)
            {
                yield return null;
            }

            // The upgraded-tile effects start first, then the placeable markers, each after the
            // loading screen has finished animating.
            yield return CoroutineRunner.Instance.SafeStartCoroutine(UpgradedEffectDirector.Instance.LateStart());
            yield return CoroutineRunner.Instance.SafeStartCoroutine(PlacableMarkerDirector.Instance.LateStart());
        }
    }
}
