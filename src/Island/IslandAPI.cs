/*
 * Runs island server requests as coroutines and tracks which kinds of data (tiles, items, status)
 * each request is still in flight for. When a kind has no requests left, it runs a consistency
 * check on that kind. StartAPI registers a routine under every kind it touches. Its completion
 * callback removes the routine and, once a kind's list is empty, queues that kind in
 * needCheckAPITypes. Update then checks each queued kind while there is no island error and the
 * island state allows it: a light mismatch refetches and reapplies that kind, and a fatal one
 * calls Reset. Move and Pick also refresh the mission status and present count, and report them
 * through the two events.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Belretec.Common;
using Belretec.Common.Cache;
using Belretec.Common.UI;
using Belretec.Network;
using Belretec.Network.API.Models;
using Belretec.Network.API.Models.Responses;
using Elrezo.Concurrent;
using UnityEngine;
using static Belretec.Island.IslandUtility;

namespace Belretec.Island
{
    public class IslandAPI : IslandSingletonMonoBehaviour<IslandAPI>
    {
        public enum APIType
        {
            OwnedTiles,
            OwnedItems,
            UserStatus,
        }

        /// <summary>
        /// True while any kind still has at least one registered routine; lists that became empty
        /// after removals do not count.
        /// </summary>
        public bool IsWaiting => waitingAPILists.Any(p => p.Value is { Count: > 0 });

        public delegate void MissionStatusUpdatedEventHandler(StatusesResponseInfo response);
        /// <summary>
        /// Raised with the refreshed mission statuses at the end of Move or Pick; subscribers are
        /// kept in the private delegate field below.
        /// </summary>
        public event MissionStatusUpdatedEventHandler MissionStatusUpdated
        {
            add => missionStatusUpdated += value;
            remove => missionStatusUpdated -= value;
        }
        private MissionStatusUpdatedEventHandler missionStatusUpdated;

        // プレゼントの未受取箱の数が更新されたイベント
        public delegate void PresentCountUpdatedEventHandler(int count);
        public event PresentCountUpdatedEventHandler PresentCountUpdated
        {
            add => presentCountUpdated += value;
            remove => presentCountUpdated -= value;
        }
        private PresentCountUpdatedEventHandler presentCountUpdated;

        /// <summary>
        /// Runs the mission status refetch as a coroutine on this component, and raises
        /// MissionStatusUpdated from its completion callback rather than when this method returns.
        /// </summary>
        private void ForciblyUpdateMissionStatusCache()
        {
            Debug.Log("Start: Check Mission Status");
            StartCoroutine(MissionStatusCache.Instance.ForceUpdateCache(
                response =>
                {
                    missionStatusUpdated?.Invoke(response);
                    Debug.Log("End: Check Mission Status");
                }));
        }

        /// <summary>
        /// Raises PresentCountUpdated with the unopened box count only when the refresh succeeds; a
        /// failure raises nothing and reports no island error, and only the end log is written.
        /// </summary>
        private void ForciblyUpdatePresentCount()
        {
            Debug.Log("Start: Check Present Count");
            StartCoroutine(NetworkMaster.Instance.PresentManager.UpdateBoxState().CoComplete(result =>
                {
                    if (result.Success)
                    {
                        presentCountUpdated?.Invoke(result.Result.unopenCount);
                    }

                    Debug.Log("End: Check Present Count");
                }
            ));
        }

        /// <summary>
        /// For each kind, the routines started through StartAPI that have not finished; one routine
        /// instance appears under every kind it touches, and Update skips a kind whose list is not
        /// empty.
        /// </summary>
        private Dictionary<APIType, List<IEnumerator>> waitingAPILists = new Dictionary<APIType, List<IEnumerator>>();

        /// <summary>
        /// Integrity check for each kind; Update throws NotImplementedException for a queued kind
        /// that has no entry here.
        /// </summary>
        private Dictionary<APIType, Func<IntegrityCheckResult>> checkIntegrityFuncs =
            new Dictionary<APIType, Func<IntegrityCheckResult>>()
            {
                { APIType.OwnedTiles, IntegrityChecker.CheckOwnedTiles },
                { APIType.OwnedItems, IntegrityChecker.CheckOwnedItems },
                { APIType.UserStatus, IntegrityChecker.CheckUserStatus },
            };

        /// <summary>
        /// Each refetch is built anew every time it is started, so a second refetch of the same
        /// kind sends its request again.
        /// </summary>
        private Dictionary<APIType, Func<IEnumerator>> updateAPIs =
            new Dictionary<APIType, Func<IEnumerator>>()
            {
                { APIType.OwnedTiles, () => OwnedTilesCache.Instance.ForceUpdateCache() },
                { APIType.OwnedItems, () => OwnedItemsCache.Instance.ForceUpdateCache() },
                { APIType.UserStatus, () => UserStatusCache.Instance.ForceUpdateCache() },
            };

        /// <summary>
        /// Runs after a light-mismatch refetch finishes, copying the refreshed cache into the
        /// client-side tiles, items or treasure.
        /// </summary>
        private Dictionary<APIType, Action> actionsAfterUpdateAPI =
            new Dictionary<APIType, Action>()
            {
                { APIType.OwnedTiles, SetClientTilesFromOwnedTilesCache },
                { APIType.OwnedItems, SetClientItemsFromOwnedItemsCache },
                { APIType.UserStatus, SetClientTreasureFromUserStatusCache },
            };

        /// <summary>
        /// Kinds whose last pending routine has finished and that await an integrity check;
        /// RemoveAPI fills it and Update empties it after a full pass.
        /// </summary>
        private HashSet<APIType> needCheckAPITypes = new HashSet<APIType>();

        private void Update()
        {
            // These early returns leave needCheckAPITypes untouched, so queued checks wait for the
            // first frame with no error in which the island state allows checking.
            if (IslandError.Instance.HasError)
            {
                return;
            }

            if (!IslandStateFunctions.ShouldCheckIslandAPIs())
            {
                return;
            }

            if (needCheckAPITypes.Count <= 0)
            {
                return;
            }

            Debug.LogWarning($"### Start check integrity: {Time.realtimeSinceStartup}");

            foreach (var type in needCheckAPITypes)
            {
                // A kind still in flight is skipped here, but the Clear below still drops it from
                // the set; it is queued again only when its next routine finishes through
                // RemoveAPI.
                if (waitingAPILists.ContainsKey(type) && waitingAPILists[type].Empty() == false)
                {
                    continue;
                }

                if (checkIntegrityFuncs.ContainsKey(type) == false)
                {
                    throw new NotImplementedException();
                }

                var result = checkIntegrityFuncs[type]();

                // A fatal result raises the island's error, whose HasError stops every later
                // check; the remaining kinds are not checked.
                if (result == IntegrityCheckResult.FatalCollision)
                {
                    Reset();
                    return;
                }
                else if (result == IntegrityCheckResult.LightCollision)
                {
                    Debug.LogWarning($"Update again: {type}");
                    // The refetch is registered under this kind alone, so when it ends RemoveAPI
                    // queues the kind again and the callback then copies the cache to the client;
                    // the next frame re-checks it, repeating until no light mismatch is reported.
                    StartAPI(updateAPIs[type](), new[] { type }, actionsAfterUpdateAPI[type]);
                }
            }

            // The fatal return above skips this line, leaving the set as it was.
            needCheckAPITypes.Clear();

            Debug.LogWarning($"### End check integrity: {Time.realtimeSinceStartup}");
        }

        /// <summary>
        /// Logs and hands off to IntegrityChecker.Reset; neither waitingAPILists nor
        /// needCheckAPITypes is cleared here.
        /// </summary>
        private void Reset()
        {
            Debug.LogError("Need Reset");
            IntegrityChecker.Reset();
        }

        /// <summary>
        /// Registers the routine under each kind before starting it, so IsWaiting and Update treat
        /// it as pending at once; on completion it unregisters it from every kind and then runs the
        /// optional callback. With an empty kind array, as UpgradeOwnedTile passes, nothing is
        /// tracked and no check follows.
        /// </summary>
        private void StartAPI(IEnumerator api, APIType[] apiTypes, Action callback = null)
        {
            foreach (var apiType in apiTypes)
            {
                ResistAPI(apiType, api);
            }

            // The IEnumerator instance is the key that RemoveAPI looks up, so the same object must
            // be registered and removed.
            CoroutineRunner.Instance.SafeStartCoroutine(api, () =>
            {
                foreach (var apiType in apiTypes)
                {
                    RemoveAPI(apiType, api);
                }

                callback.SafeCall();
            });

        }

        /// <summary>
        /// Appends the routine to the kind's list and creates the list on first use; duplicates are
        /// kept, so a routine registered twice needs two removals.
        /// </summary>
        private void ResistAPI(APIType type, IEnumerator api)
        {
            if (waitingAPILists.ContainsKey(type))
            {
                waitingAPILists[type].Add(api);
            }
            else
            {
                waitingAPILists.Add(type, new List<IEnumerator>() { api });
            }
        }

        /// <summary>
        /// Logs and returns when the kind has no list or the routine is not in it; otherwise it
        /// removes one occurrence and queues the kind only once its list is empty. Example: Move is
        /// registered under all three kinds while a tiles refetch is also pending; when Move ends,
        /// items and status are queued, but tiles waits for the refetch.
        /// </summary>
        private void RemoveAPI(APIType type, IEnumerator api)
        {
            if (waitingAPILists.ContainsKey(type) == false || waitingAPILists[type] == null)
            {
                Debug.LogError($"cannot find waiting api list: {type}");
                return;
            }

            if (waitingAPILists[type].Remove(api) == false)
            {
                Debug.LogError($"cannot remove api: {type}");
                return;
            }

            if (waitingAPILists[type].Empty() == false)
            {
                return;
            }

            needCheckAPITypes.SafeAdd(type);
        }

        /// <summary>
        /// The callback goes to the wrapper rather than to StartAPI, so it runs only for a response
        /// without an error.
        /// </summary>
        private void StartAPIByFuture<T>(Future<T> future, APIType[] apiTypes, Action<T> callback = null)
        {
            StartAPI(FutureToEnumerator(future, callback), apiTypes);
        }

        /// <summary>
        /// On an error response this reports a network error and skips the callback; the wrapper
        /// waits until the completion routine it starts has finished.
        /// </summary>
        private IEnumerator FutureToEnumerator<T>(Future<T> future, Action<T> callback = null)
        {
            yield return CoroutineRunner.Instance.SafeStartCoroutine(future.CoComplete(response =>
            {
                if (response.HasError)
                {
                    IslandError.Instance.NetworkError(response.IsAlreadyErrorHandling());
                    return;
                }

                callback.SafeCall(response.Result);
            }));
        }

        /// <summary>
        /// Sends the position of every displayed tile except the castle, then sells the given
        /// tiles. This touches tiles, items and status, so all three are rechecked afterwards.
        /// A failed request raises the island's error and nothing after it is sent.
        /// </summary>
        public void Move(List<long> soldOwnedTiles, DateTime clientDate)
        {
            // The castle is excluded, and each tile's position is sent as the x and z of its
            // placing coordinates.
            var infos = ClientTileRepository.Instance.GetAllDisplayingClientTiles()
                .Where(clientTile => clientTile.IsCastle == false)
                .Select(clientTile =>
                    new OwnedTilePositionInfo(
                        clientTile.OwnedTileId,
                        clientTile.PlacingCoordinates.x,
                        clientTile.PlacingCoordinates.z
                    )
                ).ToList();

            // Creating the routine sends nothing yet; it runs when StartAPI hands it to the
            // coroutine runner.
            var routine = CallMoveAPI(infos, soldOwnedTiles, clientDate);

            StartAPI(routine, new[] { APIType.OwnedTiles, APIType.OwnedItems, APIType.UserStatus });
        }

        /// <summary>
        /// Both requests share onResult, which stores the latest error flag in the captured
        /// hasError so the routine stops after whichever request failed. When no tiles were sold,
        /// the sell and reload steps are skipped, but mission status and present count are still
        /// refreshed.
        /// </summary>
        private IEnumerator CallMoveAPI(List<OwnedTilePositionInfo> infos, List<long> soldOwnedTileIds, DateTime clientDate)
        {
            var hasError = false;
            Action<Result> onResult = result =>
            {
                hasError = result.HasError;
                if (hasError)
                {
                    IslandError.Instance.NetworkError(result.IsAlreadyErrorHandling());
                }
            };

            yield return CoroutineRunner.Instance.SafeStartCoroutine(
                NetworkMaster.Instance.UserIslandManager.MoveOwnedTilesEnumerator(infos, onResult));

            if (hasError)
            {
                yield break;
            }

            if (soldOwnedTileIds.Empty() == false)
            {
                yield return CoroutineRunner.Instance.SafeStartCoroutine(
                    NetworkMaster.Instance.UserIslandManager.SellTileEnumerator(
                        soldOwnedTileIds, clientDate, onResult));

                if (hasError)
                {
                    yield break;
                }

                // After a sale the owned tiles cache is reloaded first, and only then is the
                // client repository cleared and rebuilt from it, so sold tiles drop out of the
                // client copy.
                yield return CoroutineRunner.Instance.SafeStartCoroutine(OwnedTilesCache.Instance.ForceUpdateCache());

                ClientTileRepository.Instance.Clear();

                var serverTiles = OwnedTilesCache.Instance.SafeGetAll();

                foreach (var serverTile in serverTiles)
                {
                    ClientTileRepository.Instance.Add(serverTile);
                }
            }

            // Reached only when every request succeeded, because each error path above breaks out
            // first.
            ForciblyUpdateMissionStatusCache();
            ForciblyUpdatePresentCount();
        }

        /// <summary>
        /// Tracks the pick under all three kinds, so each kind is integrity-checked once the pick
        /// routine ends.
        /// </summary>
        public void Pick(DateTime pickTime, List<long> pickOwnedTileIdList)
        {
            var routine = CallPickAPI(pickTime, pickOwnedTileIdList);

            StartAPI(routine, new[]
            {
                APIType.OwnedTiles,
                APIType.OwnedItems,
                APIType.UserStatus,
            });
        }

        /// <summary>
        /// A successful response is only logged and not applied to client data, so any difference
        /// is left to the integrity checks that follow. The return inside the callback leaves only
        /// the lambda, so mission status and present count are refreshed even after an error
        /// response.
        /// </summary>
        private IEnumerator CallPickAPI(DateTime pickTime, List<long> pickOwnedTileIdList)
        {
            yield return CoroutineRunner.Instance.SafeStartCoroutine(
                NetworkMaster.Instance.UserIslandManager.PickFromOwnedTilesEnumerator(
                    pickOwnedTileIdList,
                    pickTime,
                    response =>
                    {
                        if (response.HasError)
                        {
                            IslandError.Instance.NetworkError(response.IsAlreadyErrorHandling());
                            return;
                        }

                        foreach (var ownedTileInfo in response.Result.ownedTiles)
                        {
                            Debug.Log(ownedTileInfo);
                        }

                        foreach (var ownedItemInfo in response.Result.userTreasureInfo.items)
                        {
                            Debug.Log(ownedItemInfo);
                        }
                    })
            );

            ForciblyUpdateMissionStatusCache();
            ForciblyUpdatePresentCount();
        }

        /// <summary>
        /// No kinds are passed, so the upgrade is not counted by IsWaiting and triggers no
        /// integrity check; the callback runs only on success and is invoked directly rather than
        /// through SafeCall.
        /// </summary>
        public void UpgradeOwnedTile(long baseOwnedTileId, List<long> consumeOwnedTileIds, DateTime clientDate, Action callback)
        {
            var future =
                NetworkMaster.Instance.UserIslandManager.UpgradeOwnedTile(baseOwnedTileId, consumeOwnedTileIds, clientDate);

            StartAPIByFuture(future, new APIType[0], _ => callback());
        }

        /// <summary>
        /// Sends a one-element lock or unlock list together with an empty other list. The success
        /// callback runs inside the tracked routine, so the client lock state is updated before
        /// RemoveAPI queues the tiles check.
        /// </summary>
        public void Lock(long ownedTileId, bool isLocked, Action callback)
        {
            var idToLock = new List<long>();
            var idToUnlock = new List<long>();

            if (isLocked)
            {
                idToLock.Add(ownedTileId);
            }
            else
            {
                idToUnlock.Add(ownedTileId);
            }

            var future = NetworkMaster.Instance.UserIslandManager.TileLock(idToLock, idToUnlock);

            StartAPIByFuture(future, new APIType[] { APIType.OwnedTiles }, _ =>
            {
                ClientTileRepository.Instance.Lock(ownedTileId, isLocked);

                callback.SafeCall();
            });
        }
    }
}
