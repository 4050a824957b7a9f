/*
 * Loads another user's island for viewing and wires up read-only tile and marionette interaction.
 * Startup needs the owner id from IslandVariables. It then fetches the owner's tiles, rate and
 * flaunt cards in parallel, builds the client tiles, waits for building to finish, and only then
 * late-starts sound, camera, UI and marionettes. Clicks do nothing but change the selected tile
 * id, which this class sets and clears.
 */
using System.Collections;
using System.Collections.Generic;
using Belretec.Common;
using Belretec.Common.UI;
using Belretec.Home;
using Belretec.Island.Marionettes;
using Belretec.MyPage;
using Belretec.Network;
using Belretec.Network.API.Models;
using Belretec.Network.API.Models.Responses;
using Elrezo;
using Elrezo.Concurrent;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Belretec.Island
{
    /// <summary>
    /// islandピーキング（自分以外の島訪問）共通部分のIslandChildRoot
    /// </summary>
    public class IslandPeekingBase : IslandChildRoot
    {
        public override IEnumerator StartEnumerator()
        {
            long? ownerUserIdNullable = IslandVariables.Instance.OwnerUserId;
            
            if (!ownerUserIdNullable.HasValue)
            {
                Debug.LogError("cannot get owner user id");
                // Without an owner id there is nothing to fetch, so startup ends and none of the
                // directors are late-started.
                yield break;
            }

            long ownerUserId = ownerUserIdNullable.Value;
            // These start empty so that a failed tile request still leaves valid, empty lists for
            // the build step below.
            List<OwnedTileInfo> ownedTileInfos = new List<OwnedTileInfo>();
            List<OwnedTilePositionInfo> ownedTilePositionInfos = new List<OwnedTilePositionInfo>();

            //島のタイル情報、ユーザーレート、自慢カードの取得を並列で行う
            yield return CoroutineRunner.Instance.SafeStartCoroutinesParallel(new List<IEnumerator>()
            {
                NetworkMaster.Instance.UserIslandManager.OtherUsersOwnedTiles(ownerUserId).CoComplete(
                    (Result<OtherUsersOwnedTilesResponseInfo> result) =>
                    {
                        // Each callback ignores errors on its own; one failed request does not
                        // stop the others or the rest of startup.
                        if (result.HasError) return;

                        ownedTileInfos = result.Result.infos;
                        ownedTilePositionInfos = result.Result.positions;
                    }),
                NetworkMaster.Instance.UserManager.UserInfo(ownerUserId).CoComplete(
                    (Result<GetUserResponseInfo> result) =>
                    {
                        if (result.HasError) return;
                        // Stored for later reads by GetUserRate.
                        IslandVariables.Instance.SetOwnerUserRate(result.Result.userInfo.rate);
                    }),

                NetworkMaster.Instance.UserCardManager.FlauntCards(ownerUserId).CoComplete(
                    (Result<GetFlauntCardResponseInfo> result) =>
                    {
                        if (result.HasError) return;
                        // Stored here and read back through OwnerUserFlauntCardIds when the
                        // marionettes are set up.
                        IslandVariables.Instance.SetOwnerUserFlauntCards(result.Result.flauntCards);
                    })
            });

            // Runs after all three requests have finished, so the tile lists are final here.
            IslandUtility.SetClientTilesFromInfos(ownedTileInfos, ownedTilePositionInfos);
            
            // Polls once per frame. The late starts below depend on the island being fully built.
            while (!IslandUtility.IsBuildingFinished())
            {
                yield return null;
            }
            
            yield return CoroutineRunner.Instance.SafeStartCoroutinesParallel(new List<IEnumerator>()
            {
                IslandSoundRoot.Instance.LateStart(),
                CameraDirector.Instance.LateStart(),
                UIDirector.Instance.LateStart(),
                MarionetteDirector.Instance.LateStart()
            });
        }
        
        protected override Option<int> GetUserRate()
        {
            // Returns None when the rate request failed or has not stored a value.
            return IslandVariables.Instance.OwnerUserRate != null
                ? Option<int>.Some(IslandVariables.Instance.OwnerUserRate.Value)
                : Option<int>.None();
        }

        protected override List<long> GetCardIdsForMarionettes()
        {
            return IslandVariables.Instance.OwnerUserFlauntCardIds;
        }

        public override void ClickMarionette(long marionetteId)
        {
            MarionetteDirector.Instance.TapMarionette(marionetteId);
        }
        
        public override void PointerClickTile(long ownedTileId, PointerEventData eventData)
        {
            IslandVariables.Instance.SelectingOwnedTileId.SetValue(ownedTileId);
        }

        public override void PointerClickBlankPlane(PointerEventData eventData)
        {
            // Passing null clears the selection.
            IslandVariables.Instance.SelectingOwnedTileId.SetValue(null);
        }
    }
}
