/*
 * Manages one connection particle effect per hex direction around a display tile. DisplayTile
 * calls InitVicnity once its builder has instantiated the tile, UpdateVicinity when the neighbor
 * state changes, and CheckUselessEffects every frame after that. Effects are kept in a dictionary
 * keyed by clock direction, so each direction holds at most one. An effect is added when a
 * neighbor appears, disappears or is replaced, and dropped once the neighbor has settled into
 * place or is gone. No effects are created while a scene transition is in progress.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Belretec.Common;
using Elrezo;

namespace Belretec.Island
{
    /// <summary>
    /// つなげたときのエフェクトの表示を制御するスクリプト
    /// DisplayTileGameObject以下に付けること
    /// </summary>
    public class DisplayTileConnectingEffects : MonoBehaviour
    {
        /// <summary>
        /// つなげるエフェクト
        /// </summary>
        private Dictionary<int, GameObject> effects = new Dictionary<int, GameObject>();

        /// <summary>
        /// エフェクトを発生させるかどうか
        /// </summary>
        /// <value>true:発生させる / false:発生させない</value>
        private bool NeedEffect {
            get {
                // Read again on every GenerateEffect call, so effects requested during a
                // transition are simply never created.
                return !OneSceneSingletonMonoBehaviour<SceneTransitionManager>.Instance.IsTransitioning;
            }
        }


        public void InitVicnity(Vicinity vicinity)
        {
            // Requests all six directions whether or not a neighbor exists there. Directions
            // without a neighbor are dropped by CheckUselessEffects once the tile stops building.
            foreach (int clok in HexagonalCoordinates.NeighborClokcs()) {
                GenerateEffect(clok);
            }
        }


        /// <summary>
        /// つなげたときのエフェクトの表示を更新する
        /// </summary>
        /// <param name="currentVicinity">現在の周囲の状態</param>
        /// <param name="newVicinity">新しい周囲の状態</param>
        public void UpdateVicinity(Vicinity currentVicinity, Vicinity newVicinity)
        {
            foreach (int clok in HexagonalCoordinates.NeighborClokcs()) {
                // Only directions where NeedGeneratingEffect reports a change get a new effect.
                if (NeedGeneratingEffect(currentVicinity, newVicinity, clok)) {
                    GenerateEffect(clok);
                }
            }
        }

        /// <summary>
        /// つなげたときのエフェクトが必要かどうか
        /// </summary>
        /// <returns><c>true</c>:必要 / <c>false</c>:不要</returns>
        private bool NeedGeneratingEffect(Vicinity currentVicinity, Vicinity newVicinity, int clock)
        {
            bool currentExists = currentVicinity.NeighborExists(clock);
            bool newExists = newVicinity.NeighborExists(clock);
            // Examples: no neighbor at clock 3 before and one after gives true; neighbor id 10 at
            // clock 5 both times gives false; neighbor id changing from 10 to 12 gives true.
            if (currentExists != newExists) {
                return true;
            }

            if (!currentExists) {
                return false;
            }

            // 現在の時刻に隣接タイルが置かれているときに、
            // その時刻に置かれているタイルが変わったかどうか
            return currentVicinity.NeighborOwnedTileId(clock) != newVicinity.NeighborOwnedTileId(clock);
        }

        /// <summary>
        /// つなげたときのエフェクトを生成する
        /// </summary>
        /// <param name="clock">方向時刻。12時基準で、30度ごとに1時方向、2時方向…となる</param>
        private void GenerateEffect(int clock)
        {
            if (!NeedEffect) {
                return;
            }

            // An existing entry blocks a new one, so a direction that changes again before its
            // effect is pruned keeps the first effect.
            if (effects.ContainsKey(clock)) {
                return;
            }

            GameObject prefab = SingletonMonoBehaviour<IslandAssets>.GetInstance(gameObject.scene).connectionEffect;
            GameObject effect = Instantiate<GameObject>(prefab);
            // The yaw is clock × 30 degrees: clock 3 gives 90° and clock 9 gives 270°. SetParent
            // with worldPositionStays false keeps this as the local rotation under the tile.
            effect.transform.rotation = Quaternion.Euler(new Vector3(0f, clock * 30f, 0f));
            effect.transform.SetParent(transform, false);

            effects.Add(clock, effect);
        }

        /// <summary>
        /// 不要なエフェクトを削除する
        /// </summary>
        public void CheckUselessEffects(bool isTileBuilding, Vicinity vicinity)
        {
            // Nothing is pruned while the tile is building or when no effects exist.
            if (isTileBuilding) {
                return;
            }

            if (effects.Count <= 0) {
                return;
            }

            // An effect counts as useless when no neighbor sits at that clock, when the neighbor's
            // DisplayTile is not in the repository, or when the neighbor's offset lies within
            // 0.125 world units of the unit offset for that clock. The last case means the
            // neighbor has finished moving into place. ToList collects the keys before any
            // removal, because a Dictionary cannot be changed while it is being enumerated.
            var uselessKeys = effects.Where((KeyValuePair<int, GameObject> pair) => {
                int clock = pair.Key;

                if (!vicinity.NeighborExists(clock)) {
                    return true;
                }

                long neighborId = vicinity.NeighborOwnedTileId(clock);
                Option<DisplayTile> neighborOption = OneSceneSingletonMonoBehaviour<DisplayTileRepository>.Instance.Get(neighborId);
                if (neighborOption.IsEmpty) {
                    Debug.LogWarning("cannot find display tile: " + neighborId);
                    // 状態不明の場合はエフェクトを不要扱いにする
                    return true;
                }
                DisplayTile neighbor = neighborOption.Get();

                Vector3 dt = (neighbor.transform.position - this.transform.position);
                Vector3 dh = HexagonalCoordinates.Unit(clock).WorldPosition;
                float dt_dh = (dh - dt).sqrMagnitude;
                // This compares squared distances. Example: the clock 3 unit is (2,0,0), so a
                // neighbor offset of (1.95,0,0) gives 0.0025 < 0.015625 and the effect is removed.
                return dt_dh < 0.015625f;  // (0.125f * 0.125f)
            }).Select((KeyValuePair<int, GameObject> pair) => pair.Key).ToList();

            // 自動削除
            uselessKeys.ForEach((int clock) => {
                LoopParticleSystemAutoDestroy loopParticle = effects[clock].GetComponent<LoopParticleSystemAutoDestroy>();
                // The effect object is not destroyed here. EndLoop is called on its
                // LoopParticleSystemAutoDestroy, and the entry is dropped so that direction can
                // receive a new effect later.
                loopParticle.EndLoop();

                effects.Remove(clock);
            });
        }
    }
}
