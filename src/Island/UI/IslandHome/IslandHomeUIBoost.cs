/*
 * Builds the island home boost bars once, in a Start coroutine: it waits for the user status cache
 * to refresh, then walks the user's boosts and instantiates a BoostInfoUI prefab under this object
 * for each allowed type. When the cache holds no status after the refresh, no bar is built.
 */
using System;
using System.Collections.Generic;
using Belretec.Common;
using Belretec.Common.Cache;
using Belretec.Common.Enum;
using Belretec.Common.UI;
using Belretec.Network.API.Models.Responses;
using UnityEngine;
using System.Collections;

namespace Belretec.Island.UI.IslandHome {
    /// <summary>
    /// Stacks one bar per active gold or experience boost downward from y = 224.
    /// </summary>
    public class IslandHomeUIBoost
        : MonoBehaviour {

        /// <summary>
        /// Boosts of other types are skipped without taking a slot, so the bars stay contiguous.
        /// </summary>
        private static readonly HashSet<int> enabledBoostTypes =
            new HashSet<int>{
                BoostType.Gold.Value(),
                BoostType.Exp.Value(),
            };

        private const float firstBarY = 224f;
        [SerializeField] private BoostInfoUI boostInfoUIPrefab;

        private IEnumerator Start() {
            yield return StartCoroutine(
                UserStatusCache.Instance.UpdateCache(null)
            );

            var maybeUserStatus = UserStatusCache.Instance.Get();
            if(maybeUserStatus.IsEmpty) {
                yield break;
            }

            var boosts = maybeUserStatus.Get().userStatusInfo.boosts;

            var counter = 0;
            boosts.ForEach(boost => {
                if(!enabledBoostTypes.Contains(boost.boostTypeId)) {
                    return;
                }

                var boostInfoUI = Instantiate(boostInfoUIPrefab);
                // Passing false keeps the prefab's local values, so the x read just below is its
                // own.
                boostInfoUI.transform.SetParent(transform, false);
                // Each placed bar steps down by its own rect height; for a bar 60 high, the first
                // three sit at y 224, 164 and 104.
                boostInfoUI.transform.localPosition = new Vector3(
                    boostInfoUI.transform.localPosition.x,
                    firstBarY -
                    (boostInfoUI.transform as RectTransform).rect.height *
                    counter,
                    0
                );
                boostInfoUI.SetBoostType((BoostType)boost.boostTypeId);

                counter++;
            });
        }
    }
}
