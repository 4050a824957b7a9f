/*
 * Gathers static helpers for the island scene, most of which read the scene's singleton
 * repositories and the network caches rather than holding state of their own. The loaders rebuild
 * ClientTileRepository, ClientItemRepository and ClientTreasure from cache or response data, and
 * the tile loaders also drop the cached placable area so it is rebuilt around the new castles on
 * the next read. Production math turns carry-over seconds, the last pick time and a per-treasure
 * boost end into produced seconds, stockpile and seconds left, counting boosted time at 1.5x.
 * ConfirmEditing settles selling, withdrawing and taking out against the owned-tiles cache, sends
 * the move through IslandAPI, then optionally waits for it in a coroutine.
 */
using Belretec.Common;
using Belretec.Common.Cache;
using Belretec.Common.Storage;
using Belretec.Common.UI;
using Belretec.Constants;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Elrezo;
using UnityEngine;

namespace Belretec.Island
{

    public static class IslandUtility
    {
        /// <summary>
        /// Built on first read and kept until the island's tiles are loaded anew, so each island
        /// shown has the area around its own castle.
        /// </summary>
        private static HashSet<HexagonalCoordinates> placableArea;

        /// <summary>
        /// False when no tile is being edited, or when its display tile is missing, which also logs
        /// an error; otherwise editing is allowed only while the tile is not fixing.
        /// </summary>
        public static bool CanEditTile()
        {
            var editingOwnedTileIdOption = OneSceneSingletonMonoBehaviour<IslandVariables>.Instance.EditingOwnedTileId.Value;
            if (!editingOwnedTileIdOption.HasValue) return false;
            // Reads the Value again; the HasValue check above guarantees it is set.
            var editingOwnedTileId = OneSceneSingletonMonoBehaviour<IslandVariables>.Instance.EditingOwnedTileId.Value.Value;

            var displayTileOption = OneSceneSingletonMonoBehaviour<ClientTileRepository>.Instance.Get(editingOwnedTileId);
            if (displayTileOption.IsEmpty)
            {
                Debug.LogError("cannot find display tile: " + editingOwnedTileId);
                return false;
            }
            var displayTile = displayTileOption.Get();
            return !displayTile.IsFixing;
        }

        public static HashSet<HexagonalCoordinates> PlacableArea
        {
            get
            {
                // Cached after the first build, so later calls return the same set instance until
                // the tiles are loaded again.
                if (placableArea != null) return placableArea;

                // Starts from the placing coordinates of every castle tile; the query is deferred,
                // so the tiles are only enumerated when the HashSet below is filled.
                var result = OneSceneSingletonMonoBehaviour<ClientTileRepository>.Instance
                    .GetAllPlacingClientTiles()
                    .Where((clientTile) => clientTile.IsCastle)
                    .Select(clientTile => clientTile.PlacingCoordinates);

                const int LIMIT_CANDIDATES = 4;
                // Each pass adds the Neighbors of every coordinate gathered so far, so four passes
                // reach cells up to four Neighbors hops from a castle, and Distinct keeps repeats
                // out. With no castle the set is empty, and that empty set is cached too.
                for (int i = 0; i < LIMIT_CANDIDATES; i++)
                {
                    var enumerable = result.SelectMany(c => c.Neighbors);
                    result = result.Concat(enumerable).Distinct();
                }

                placableArea = new HashSet<HexagonalCoordinates>(result);
                return placableArea;
            }
        }

        /// <summary>
        /// Gives Some(3) for any ownedTileId; an empty Option would make ComputeUsingUpgradeTiles
        /// treat the requirement as Int32.MaxValue, so the shortage reason would always be added.
        /// </summary>
        public static Option<int> GetBenchTileCountToUpgrade(long ownedTileId)
        {
            return Option<int>.Some(3);
        }

        /// <summary>
        /// Begins with the reasons from ReadiesForUpgrade and adds MaxLevelTileShortage when too
        /// few core tiles share coreTile's TileId; the count includes coreTile itself when it is
        /// core.
        /// </summary>
        public static TileCommandReasons ComputeUsingUpgradeTiles(ClientTile coreTile)
        {
            var reasons = ReadiesForUpgrade(coreTile);
            var upgradeTiles = new List<ClientTile>();
            foreach (var kvp in OneSceneSingletonMonoBehaviour<ClientTileRepository>.Instance.GetAll())
            {
                var clientTile = kvp.Value;
                if (!clientTile.IsCore) continue;
                if (clientTile.TileId != coreTile.TileId) continue;
                upgradeTiles.Add(clientTile);
            }

            var upgradeTileCount = upgradeTiles.Count;

            var requiredTileCount = GetBenchTileCountToUpgrade(coreTile.OwnedTileId);
            // The count must reach the bench count plus one: with the count of 3, four matching
            // core tiles pass and three add the reason.
            if (upgradeTileCount < requiredTileCount.Map(count => count + 1).GetOrElse(Int32.MaxValue))
            {
                reasons.Add(TileCommandReasonCode.MaxLevelTileShortage);
            }
            return reasons;
        }

        /// <summary>
        /// Checks only the destination, so it yields an empty set of reasons when the tile has a
        /// destination.
        /// </summary>
        public static TileCommandReasons ReadiesForUpgrade(ClientTile tile)
        {
            var reasons = new TileCommandReasons();

            if (!HasDestinationTile(tile))
            {
                reasons.Add(TileCommandReasonCode.DoesNotHaveDestinationTile);
            }

            return reasons;
        }

        /// <summary>
        /// True only when tile data exists and its destinationTileId both differs from its own id
        /// and passes BaseStorageData.IsValidId; a tile pointing at itself counts as having no
        /// destination.
        /// </summary>
        public static bool HasDestinationTile(ClientTile tile)
        {
            var tileDataOption = tile.TileData;
            if (tileDataOption.IsEmpty)
            {
                Debug.LogError("cannot find tile data: " + tile.TileId);
                return false;
            }
            var tileData = tileDataOption.Get();

            return tileData.id != tileData.destinationTileId
                && BaseStorageData.IsValidId(tileData.destinationTileId);
        }

        /// <summary>
        /// Picks the display unit from the per-minute rate MaxStockpile / SecondsToProduceMax * 60,
        /// moving to a longer unit while the rate is below 1. A rate above 10 per unit takes the 0
        /// variant, 1 to 10 inclusive the 1 variant, and anything at or under 10 per day ends as
        /// Day1. Example: 100 items in 3600 seconds is about 1.67 per minute, so Minute1.
        /// </summary>
        private static TimeUnitEnum GetTimeUnitEnum(ITreasurePlant plant)
        {
            // Non-positive capacity is reported as Zero before any division happens.
            if (plant.MaxStockpile <= 0) return TimeUnitEnum.Zero;

            var productionSpeedPerMinute = (float)plant.MaxStockpile / plant.SecondsToProduceMax * 60;
            if (productionSpeedPerMinute > 10) return TimeUnitEnum.Minute0;
            if (productionSpeedPerMinute >= 1) return TimeUnitEnum.Minute1;

            var productionSpeedPerHour = productionSpeedPerMinute * 60;
            if (productionSpeedPerHour > 10) return TimeUnitEnum.Hour0;
            if (productionSpeedPerHour >= 1) return TimeUnitEnum.Hour1;

            var productionSpeedPerDay = productionSpeedPerHour * 24;
            if (productionSpeedPerDay > 10) return TimeUnitEnum.Day0;

            return TimeUnitEnum.Day1;
        }

        /// <summary>
        /// Seconds per display unit, used to scale a per-second rate; Zero falls through to the day
        /// value.
        /// </summary>
        private static float GetTimeUnitRatio(TimeUnitEnum timeUnitEnum)
        {
            switch (timeUnitEnum)
            {
                case TimeUnitEnum.Minute0:
                case TimeUnitEnum.Minute1:
                    return 60;

                case TimeUnitEnum.Hour0:
                case TimeUnitEnum.Hour1:
                    return 3600;

                case TimeUnitEnum.Day0:
                case TimeUnitEnum.Day1:
                default:
                    return 60 * 60 * 24;
            }

        }

        /// <summary>
        /// Shows how much the rate rises from plant to nextPlant, in the unit chosen for the
        /// current plant so it matches GetProductionSpeedText. Example: 100 and 150 items per 3600
        /// seconds give Minute1 and (0.0417 - 0.0278) * 60 ≈ 0.83, formatted as 0.8.
        /// </summary>
        public static string GetAdditionalProductionSpeedText(ITreasurePlant plant, ITreasurePlant nextPlant)
        {
            const string FORMAT_15 = "n1";   // 15.0
            const string FORMAT_015 = "n0";  // 15

            var timeUnitEnum = GetTimeUnitEnum(plant);

            var diff = ((float)nextPlant.MaxStockpile / nextPlant.SecondsToProduceMax - (float)plant.MaxStockpile / plant.SecondsToProduceMax) * GetTimeUnitRatio(timeUnitEnum);

            // Whole numbers for the 0 variants, one decimal otherwise, Zero included.
            var format = timeUnitEnum == TimeUnitEnum.Day0
                || timeUnitEnum == TimeUnitEnum.Hour0
                || timeUnitEnum == TimeUnitEnum.Minute0
                ? FORMAT_015 : FORMAT_15;

            return diff.ToString(format);
        }

        /// <summary>
        /// Uses the unit GetTimeUnitEnum picks for this plant.
        /// </summary>
        public static string GetProductionSpeedText(ITreasurePlant plant)
        {
            var timeUnitEnum = GetTimeUnitEnum(plant);

            return GetProductionSpeedText(plant, timeUnitEnum);
        }

        /// <summary>
        /// The local named per day holds the rate in whatever unit timeUnitEnum selects, scaled by
        /// GetTimeUnitRatio; the unit then picks the minute, hour or day prefix and the whole or
        /// one-decimal format. Example: 100 items per 3600 seconds with Minute1 gives 1.666...,
        /// shown as 1.7 after the minute prefix.
        /// </summary>
        private static string GetProductionSpeedText(ITreasurePlant plant, TimeUnitEnum timeUnitEnum)
        {
            const string FORMAT_15 = "n1";   // 15.0
            const string FORMAT_015 = "n0";  // 15

            var productionSpeedPerDay = (float)plant.MaxStockpile / plant.SecondsToProduceMax * GetTimeUnitRatio(timeUnitEnum);

            switch (timeUnitEnum)
            {
                // Zero returns an empty string, with no prefix.
                case TimeUnitEnum.Zero:
                    return string.Empty;

                case TimeUnitEnum.Minute0:
                    return "1分間に" + productionSpeedPerDay.ToString(FORMAT_015);
                case TimeUnitEnum.Minute1:
                    return "1分間に" + productionSpeedPerDay.ToString(FORMAT_15);

                case TimeUnitEnum.Hour0:
                    return "1時間に" + productionSpeedPerDay.ToString(FORMAT_015);
                case TimeUnitEnum.Hour1:
                    return "1時間に" + productionSpeedPerDay.ToString(FORMAT_15);

                case TimeUnitEnum.Day0:
                    return "1日に" + productionSpeedPerDay.ToString(FORMAT_015);
                case TimeUnitEnum.Day1:
                default:
                    return "1日に" + productionSpeedPerDay.ToString(FORMAT_15);

            }
        }

        /// <summary>
        /// Lists day, hour, minute and second parts from the first non-zero part through the last
        /// non-zero one, keeping zeros between them. Examples: 3661 gives 1時間1分1秒, 3600 gives 1時間,
        /// 86401 gives 1日0時間0分1秒, and 0 falls back to the seconds slot alone, giving 0秒.
        /// </summary>
        public static string GetTimeText(int seconds)
        {
            var timeSpan = TimeSpan.FromSeconds(seconds);
            // Days come from TotalDays floored, so long spans stay in days rather than rolling
            // into a larger unit.
            var timeNumbers = new int[] { Mathf.FloorToInt((float)timeSpan.TotalDays), timeSpan.Hours, timeSpan.Minutes, timeSpan.Seconds };
            var timeUnits = new string[] { "日", "時間", "分", "秒" };

            var firstIndex = timeNumbers.Length - 1;
            for (int i = 0; i < timeNumbers.Length; i++)
            {
                if (timeNumbers[i] <= 0) continue;
                firstIndex = i;
                break;
            }
            var lastIndex = timeNumbers.Length - 1;
            // Searches backward only down to firstIndex, so lastIndex is never before firstIndex.
            for (int i = timeNumbers.Length - 1; i >= firstIndex; i--)
            {
                if (timeNumbers[i] <= 0) continue;
                lastIndex = i;
                break;
            }

            var text = string.Empty;
            for (int i = firstIndex; i <= lastIndex; i++)
            {
                text += timeNumbers[i] + timeUnits[i];
            }
            return text;
        }

        /// <summary>
        /// Returns -1 and logs an error when ownedTileId is not in the repository.
        /// </summary>
        public static long GetCoreOwnedTileId(long ownedTileId)
        {
            var displayTiles = OneSceneSingletonMonoBehaviour<ClientTileRepository>.Instance;
            var displayTileOption = displayTiles.Get(ownedTileId);
            if (displayTileOption.IsEmpty)
            {
                Debug.LogError("cannot find display tile: " + ownedTileId);
                return -1;
            }
            var displayTile = displayTileOption.Get();
            return displayTile.CoreOwnedTileId;
        }

        /// <summary>
        /// Counts boosted seconds at 1.5x and the rest at 1x over lastPick to clientDate, then adds
        /// carryOver. If the boost outlasts clientDate the whole span is boosted; if it ended in
        /// between, the span is split at boostEnd; otherwise none of it is. Example: boostEnd 100 s
        /// and clientDate 160 s after lastPick give 150 + 60 = 210 plus carryOver.
        /// </summary>
        public static long CalcProduceSeconds(long carryOver, DateTime lastPick, DateTime clientDate, DateTime boostEnd)
        {
            double secondsOfBoost = 0;
            double secondsOfNonBoost = 0;
            if (boostEnd.After(clientDate))
            {
                var elapsedBoost = clientDate - lastPick;
                secondsOfBoost = elapsedBoost.TotalSeconds;
                secondsOfNonBoost = 0;
            }
            else if (boostEnd.After(lastPick))
            {
                var elapsedBoost = boostEnd - lastPick;
                secondsOfBoost = elapsedBoost.TotalSeconds;
                var elapsedNonBoost = clientDate - boostEnd;
                secondsOfNonBoost = elapsedNonBoost.TotalSeconds;
            }
            else
            {
                secondsOfBoost = 0;
                var elapsedNonBoost = clientDate - lastPick;
                secondsOfNonBoost = elapsedNonBoost.TotalSeconds;

            }

            // The sum passes through float and is floored before carryOver is added, so fractions
            // of a second are dropped.
            return Mathf.FloorToInt((float)(secondsOfBoost * 1.5 + secondsOfNonBoost)) + carryOver;
        }

        /// <summary>
        /// Turns produced seconds into whole items plus the seconds already spent toward the next
        /// item; the boost end is looked up by treasure type, or by -1 when tile data is missing.
        /// </summary>
        public static ClientTile.PickResult CalcStockpile(IOwnedTile ownedTile, DateTime pickTime)
        {
            var tileDataOption = ownedTile.TileData;
            var userStatusCache = BaseCache<UserStatusCache, Belretec.Network.API.Models.Responses.UserStatusResponseInfo>.Instance;
            var treasureBoostEnd = userStatusCache.GetBoostEnd(tileDataOption.Map(tile => tile.TreasureType).GetOrElse(-1));
            var currentProducedTime = CalcProduceSeconds(ownedTile.CarryOver, ownedTile.LastPick, pickTime, treasureBoostEnd);

            var maxTimeToProduce = tileDataOption.Map(tile => tile.secondsToProduceMax).GetOrElse(0);
            var maxStockpile = tileDataOption.Map(tile => tile.maxStockpile).GetOrElse(0);

            // Once produced time reaches the full production time the stockpile is full and no
            // partial progress is kept; missing tile data gives 0 for both limits, so this branch
            // returns 0 items.
            if (currentProducedTime >= maxTimeToProduce)
            {
                return new ClientTile.PickResult(maxStockpile, 0);
            }

            // ratio is seconds per item. Example: 3600 seconds for 100 items gives 36, and 1000
            // produced seconds give 27 items with 1000 - 972 = 28 seconds left over.
            var ratio = (double)maxTimeToProduce / maxStockpile;
            var currentStockpile = Mathf.FloorToInt((float)(currentProducedTime / ratio));
            var lastProduceTotalSeconds = Mathf.FloorToInt((float)(currentProducedTime - currentStockpile * ratio));

            return new ClientTile.PickResult(currentStockpile, lastProduceTotalSeconds);
        }

        public static void ConfirmEditingSilently()
        {
            ConfirmEditing(silent: true);
        }

        /// <summary>
        /// Runs the same confirmation, then calls onAPIFinished after IslandAPI stops waiting.
        /// </summary>
        public static void ConfirmEditingAndWaitAPIFinished(Action onAPIFinished = null)
        {
            ConfirmEditing(silent: false, onAPIFinished: onAPIFinished);
        }

        /// <summary>
        /// Applies pending edits to the client repository with one shared timestamp, then sends the
        /// sold ids through IslandAPI.Move. With silent set it returns before starting the wait
        /// coroutine, so nothing is waited on and no callback runs.
        /// </summary>
        private static void ConfirmEditing(bool silent, Action onAPIFinished = null)
        {
            // Milliseconds are dropped, and this same now goes to every confirm call and to Move.
            var now = TimeUtility.GetNowWithoutMillseconds();

            // Materialized with ToList so the ids are fixed before ConfirmSelling runs, and the
            // same list serves the Except, Move and sound check below.
            var sellingTileIds = OneSceneSingletonMonoBehaviour<ClientTileRepository>.Instance
                .GetAll().Values
                .Where(clientTile => clientTile.IsBeingSold)
                .Select(clientTile => clientTile.OwnedTileId)
                .ToList();

            foreach (var ownedTileId in sellingTileIds)
            {
                OneSceneSingletonMonoBehaviour<ClientTileRepository>.Instance.ConfirmSelling(ownedTileId, now);
            }

            var notSellingTileIds = OneSceneSingletonMonoBehaviour<ClientTileRepository>.Instance
                .GetAllIds()
                .Except(sellingTileIds);

            // Compares each remaining tile's visibility in OwnedTilesCache with its client placing
            // state: visible but no longer placed is confirmed as withdrawn, invisible but now
            // placed as taken out, and matching states are left alone. Ids missing from the cache
            // are logged and skipped.
            foreach (var ownedTileId in notSellingTileIds)
            {
                var displayTile = OneSceneSingletonMonoBehaviour<ClientTileRepository>.Instance.Get(ownedTileId).Get();
                var ownedTileOption = BaseCache<OwnedTilesCache, Belretec.Network.API.Models.Responses.OwnedTilesResponseInfo>.Instance.SafeGetById(ownedTileId);
                if (ownedTileOption.IsEmpty)
                {
                    Debug.LogError("cannot find owned tile info: " + ownedTileId);
                    continue;
                }
                var ownedTile = ownedTileOption.Get();

                if (ownedTile.IsVisible && !displayTile.IsPlacing)
                {
                    OneSceneSingletonMonoBehaviour<ClientTileRepository>.Instance.ConfirmWithdrawing(ownedTileId, now);
                }
                else if (ownedTile.IsInvisible && displayTile.IsPlacing)
                {
                    OneSceneSingletonMonoBehaviour<ClientTileRepository>.Instance.ConfirmTakingOut(ownedTileId, now);
                }
            }

            // Move is called even when no tile is being sold.
            OneSceneSingletonMonoBehaviour<IslandAPI>.Instance.Move(sellingTileIds, now);

            // The billing sound plays only when at least one tile was sold.
            if (!sellingTileIds.Empty())
            {
                OneSceneSingletonMonoBehaviour<IslandSoundRoot>.Instance.PlaySELoadASync(SoundConst.BillingSEPath, 0.1f);
            }

            if (silent) return;

            CoroutineRunner.Instance.SafeStartCoroutine(
                IslandUtility.WaitAPIResult(callback: () =>
                {
                    onAPIFinished.SafeCall();
                })
            );
        }

        /// <summary>
        /// Has no yield of its own, so IsWaiting is checked when this is called, not when the
        /// coroutine starts; only a request still pending at that moment gets WithLoading around
        /// the wait.
        /// </summary>
        public static IEnumerator WaitAPIResult(Action callback)
        {
            if (OneSceneSingletonMonoBehaviour<IslandAPI>.Instance.IsWaiting)
            {
                return WaitAPIResultWithLoadingDisplay(callback).WithLoading(OneSceneSingletonMonoBehaviour<IslandAPI>.Instance);
            }

            return WaitAPIResultWithLoadingDisplay(callback);
        }

        /// <summary>
        /// Raises the scene's waiting flag, polls IsWaiting once per frame, lowers the flag and
        /// then calls back, so the callback sees the flag cleared. If nothing is pending, the flag
        /// is raised and cleared within the first step.
        /// </summary>
        private static IEnumerator WaitAPIResultWithLoadingDisplay(Action callback)
        {
            IslandSceneRoot.Instance.SetWaitingFlag(true);
            while (OneSceneSingletonMonoBehaviour<IslandAPI>.Instance.IsWaiting)
            {
                yield return null;
            }
            IslandSceneRoot.Instance.SetWaitingFlag(false);

            callback.SafeCall();
        }

        /// <summary>
        /// Rebuilds the tile repository from OwnedTilesCache; clearing placableArea makes the next
        /// PlacableArea read use the new castles. The warnings bracket the work with millisecond
        /// timestamps.
        /// </summary>
        public static void SetClientTilesFromOwnedTilesCache()
        {
            Debug.LogWarning("### - before convert tiles: " + Time.realtimeSinceStartup * 1000);
            OneSceneSingletonMonoBehaviour<ClientTileRepository>.Instance.Clear();
            placableArea = null;

            foreach (var serverTile in BaseCache<OwnedTilesCache, Belretec.Network.API.Models.Responses.OwnedTilesResponseInfo>.Instance.SafeGetAll())
            {
                OneSceneSingletonMonoBehaviour<ClientTileRepository>.Instance.Add(serverTile);
            }
            Debug.LogWarning("### - after convert tiles: " + Time.realtimeSinceStartup * 1000);
        }

        /// <summary>
        /// Same rebuild from response lists: each info is paired with the first position sharing
        /// its ownedTileId, and tiles without one get a ServerTile built from the info alone. Find
        /// scans the positions once for every info.
        /// </summary>
        public static void SetClientTilesFromInfos(List<Belretec.Network.API.Models.OwnedTileInfo> infos, List<Belretec.Network.API.Models.OwnedTilePositionInfo> positions)
        {
            Debug.LogWarning("### - before convert tiles: " + Time.realtimeSinceStartup * 1000);
            OneSceneSingletonMonoBehaviour<ClientTileRepository>.Instance.Clear();
            placableArea = null;
            
            foreach (var ownedTileInfo in infos)
            {
                var pos = positions.Find(p => p.ownedTileId == ownedTileInfo.ownedTileId);
                if(pos == null)
                {
                    OneSceneSingletonMonoBehaviour<ClientTileRepository>.Instance.Add(new ServerTile(ownedTileInfo));
                }
                else
                {
                    OneSceneSingletonMonoBehaviour<ClientTileRepository>.Instance.Add(new ServerTile(ownedTileInfo,pos));
                }
            }
            Debug.LogWarning("### - after convert tiles: " + Time.realtimeSinceStartup * 1000);
        }

        /// <summary>
        /// Refills the item repository from the cached item list, keyed by itemType.
        /// </summary>
        public static void SetClientItemsFromOwnedItemsCache()
        {
            Debug.LogWarning("### - before convert items: " + Time.realtimeSinceStartup * 1000);
            OneSceneSingletonMonoBehaviour<ClientItemRepository>.Instance.Clear();

            var ownedItems = BaseCache<OwnedItemsCache, Belretec.Network.API.Models.Responses.OwnedItemsResponseInfo>.Instance.SafeGet().Get().ownedItems;
            foreach (var ownedItemInfo in ownedItems)
            {
                OneSceneSingletonMonoBehaviour<ClientItemRepository>.Instance.Set(ownedItemInfo.itemType, new ClientItem(ownedItemInfo));
            }
            Debug.LogWarning("### - after convert items: " + Time.realtimeSinceStartup * 1000);
        }

        /// <summary>
        /// Copies the user's treasure info into ClientTreasure; if the user status cache is empty
        /// it logs and returns, leaving ClientTreasure as it was.
        /// </summary>
        public static void SetClientTreasureFromUserStatusCache()
        {
            Debug.LogWarning("### - before convert treasures: " + Time.realtimeSinceStartup * 1000);

            var userStatusCacheOption = BaseCache<UserStatusCache, Belretec.Network.API.Models.Responses.UserStatusResponseInfo>.Instance.SafeGet();
            if (userStatusCacheOption.IsEmpty)
            {
                Debug.Log("cannot find user status cache");
                return;
            }
            var treasureInfo = userStatusCacheOption.Get().userStatusInfo.userTreasureInfo;
            OneSceneSingletonMonoBehaviour<ClientTreasure>.Instance.SetCache(treasureInfo);

            Debug.LogWarning("### - after convert treasures: " + Time.realtimeSinceStartup * 1000);
        }

        /// <summary>
        /// Seconds until the tile is full, treating an invisible tile as in the warehouse; 0
        /// without tile data.
        /// </summary>
        public static int GetSecondsToProduceFromCurrentToMax(ServerTile serverTile, DateTime currentTime)
        {
            var tileDataOption = serverTile.TileData;
            if (tileDataOption.IsEmpty) return 0;

            return GetSecondsToProduceMax(tileDataOption.Get(), (int)serverTile.carryOver, serverTile.IsInvisible, serverTile.lastPick, currentTime).secondsToProduceFromCurrentToMax;
        }

        /// <summary>
        /// Full stockpile figures for a client tile, treating a tile that is not displaying as in
        /// the warehouse; without tile data every field stays 0.
        /// </summary>
        public static StockpileResult GetStockpileResult(ClientTile clientTile, DateTime currentTime)
        {
            var tileDataOption = clientTile.TileData;
            if (tileDataOption.IsEmpty) return new StockpileResult();

            return GetSecondsToProduceMax(tileDataOption.Get(), (int)clientTile.CarryOver, !clientTile.IsDisplaying, clientTile.LastPick, currentTime);
        }

        /// <summary>
        /// Adds real time since lastPick to carryOver, with seconds before boostEnd counted at
        /// 1.5x, unless the tile is in the warehouse, where only carryOver counts. The total is
        /// capped at secondsToProduceMax, then the remaining production time is turned into real
        /// seconds, shortened by any boost still running at currentTime.
        /// </summary>
        private static StockpileResult GetSecondsToProduceMax(TileData tileData, int carryOver, bool isInWarehouse, DateTime lastPick, DateTime currentTime)
        {
            var secondsToProduceMax = tileData.SecondsToProduceMax;
            var boostEnd = BaseCache<UserStatusCache, Belretec.Network.API.Models.Responses.UserStatusResponseInfo>.Instance.GetBoostEnd(tileData.TreasureType);

            // consider last_pick
            var currentProducedTime = carryOver;

            if (!isInWarehouse)
            {
                // Three cases: picked after the boost ended, so no boost; boost ended between pick
                // and now, split at boostEnd; boost still running, all boosted. Example: 100 s of
                // boost then 60 s without give 150 + 60 = 210.
                if (lastPick.After(boostEnd))
                {
                    currentProducedTime = currentProducedTime + Mathf.FloorToInt((float)(currentTime - lastPick).TotalSeconds);
                }
                else if (currentTime.After(boostEnd))
                {
                    currentProducedTime = currentProducedTime + Mathf.FloorToInt((float)((boostEnd - lastPick).TotalSeconds * 1.5));
                    currentProducedTime = currentProducedTime + Mathf.FloorToInt((float)(currentTime - boostEnd).TotalSeconds);
                }
                else
                {
                    currentProducedTime = currentProducedTime + Mathf.FloorToInt((float)((currentTime - lastPick).TotalSeconds * 1.5));
                }
            }

            // Capping keeps the remaining time at or above zero and the stockpile at most
            // maxStockpile.
            currentProducedTime = Mathf.Min(currentProducedTime, secondsToProduceMax);

            var secondsToProduceFromCurrentToMax = secondsToProduceMax - currentProducedTime;
            // A running boost makes each real second worth 1.5 produced seconds. Example: 600
            // remaining with 300 s of boost left covers 450, so 300 + 150 = 450 real seconds; 300
            // remaining with the same boost needs only 300 / 1.5 = 200.
            if (currentTime.Before(boostEnd))
            {
                var elapsedBoost = (boostEnd - currentTime).TotalSeconds;
                var nextRestProducedTime = secondsToProduceFromCurrentToMax - elapsedBoost * 1.5;
                if (nextRestProducedTime > 0)
                {
                    secondsToProduceFromCurrentToMax = Mathf.FloorToInt((float)(elapsedBoost + nextRestProducedTime));
                }
                else
                {
                    secondsToProduceFromCurrentToMax = Mathf.FloorToInt((float)(secondsToProduceFromCurrentToMax / 1.5));
                }
            }

            // 備蓄
            var maxStockpile = tileData.maxStockpile;
            // Example: 1000 produced seconds of 3600 with a capacity of 100 give 27 items.
            var currentStockpile = Mathf.FloorToInt((float)maxStockpile * (float)currentProducedTime / secondsToProduceMax);

            var result = new StockpileResult();
            result.currentProducedTime = currentProducedTime;
            result.currentStockpile = currentStockpile;
            result.maxStockpile = maxStockpile;
            result.maxTimeToProduce = secondsToProduceMax;
            result.secondsToProduceFromCurrentToMax = secondsToProduceFromCurrentToMax;
            return result;
        }

        /// <summary>
        /// Sound is allowed only when no scene transition is running and the current scene is the
        /// island scene.
        /// </summary>
        public static bool CanPlaySound()
        {
            if (OneSceneSingletonMonoBehaviour<SceneTransitionManager>.Instance.IsTransitioning) return false;
            if (OneSceneSingletonMonoBehaviour<SceneTransitionManager>.Instance.CurrentScene.GetScene() != ScenePath.Island.GetScene()) return false;
            return true;
        }

        /// <summary>
        /// MapDirector must not be building and DisplayTileRepository must hold at least one tile,
        /// so an island with no display tiles never reports finished.
        /// </summary>
        public static bool IsBuildingFinished()
        {
            return (!OneSceneSingletonMonoBehaviour<MapDirector>.Instance.IsBuilding) && (OneSceneSingletonMonoBehaviour<DisplayTileRepository>.Instance.Count > 0);
        }

        /// <summary>
        /// Display units for production speed from fastest to slowest; the 0 variants cover rates
        /// above 10 per unit and show whole numbers, the 1 variants cover 1 to 10 with one decimal,
        /// and Day1 also takes anything slower.
        /// </summary>
        public enum TimeUnitEnum
        {
            Zero = 0,
            Minute0 = 1,
            Minute1 = 2,
            Hour0 = 3,
            Hour1 = 4,
            Day0 = 5,
            Day1 = 6,
        }
    }
}
