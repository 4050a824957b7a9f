/*
 * Shows the result of a tile upgrade and plays its effect. GenerateEffect opens the tile
 * information UI for the upgraded owned tile, then instantiates an effect prefab that follows the
 * tile's display object, choosing the castle variant for castle tiles. Created effects are kept in
 * a list. RunDestroyTimer waits a fixed time, then asks each effect in the list to wind down and
 * clears the list.
 */
using System.Collections;
using System.Collections.Generic;
using Belretec.Common;
using Elrezo;
using Belretec.Island.UI.TileInformation;
using UnityEngine;

namespace Belretec.Island {
    /// <summary>
    /// 拡張エフェクトを管理するクラス
    /// </summary>
    public class UpgradedEffectDirector : IslandDirector<UpgradedEffectDirector> {
        /// <summary>
        /// エフェクトが再生される時間
        /// </summary>
        private const float DurationSecond = 5f;

        /// <summary>
        /// 発生中のエフェクト一覧
        /// </summary>
        private List<UpgradedEffect> effects = new List<UpgradedEffect>();

        /// <summary>
        /// 遅延初期化の実態
        /// </summary>
        /// <returns>The lazy initialize.</returns>
        override protected IEnumerator DoLateStart() {
            yield return null;
        }

        /// <summary>
        /// 実行中延々と実行される
        /// </summary>
        override protected void DoUpdateWhenStarted() {
        }

        /// <summary>
        /// OnDestroyをオーバーライドして実行された際に実行される
        /// </summary>
        override protected void DoOnDestroy() {
        }

        /// <summary>
        /// エフェクトを生成する。アップグレードした場合のみ呼ばれるようにすること
        /// </summary>
        public void GenerateEffect(long upgradedOwnedTileId) {
            this.ShowResult(upgradedOwnedTileId);
            this.UpdateEffects(upgradedOwnedTileId);
        }

        private void ShowResult(long upgradedOwnedTileId) {
            TileInformationUICanvas.Open(new TileInformationUICallerToShowUpgradeResult(upgradedOwnedTileId), this.gameObject.scene);
        }

        /// <summary>
        /// 各種ファクトリでのイベント登録をする
        /// </summary>
        override protected void AddEventHandlers() {
        }

        /// <summary>
        /// 各種ファクトリでのイベント登録を解除する
        /// </summary>
        override protected void RemoveEventHandlers() {
        }

        /// <summary>
        /// エフェクトを生成する
        /// </summary>
        private void CreateEffect(long ownedTileId) {
            // A missing client tile is logged as an error, and no effect is created.
            var clientTileOpt = ClientTileRepository.Instance.Get(ownedTileId);
            if (clientTileOpt.IsEmpty) {
                UnityEngine.Debug.LogError("cannot find client tile: " + ownedTileId);
                return;
            }
            var clientTile = clientTileOpt.Get();

            // クライアントタイルが拡張に対応していなければ生成しない
            if (!clientTile.IsCore) {
                return;
            }

            // The effect needs a display object to follow. When none is found, the effect is
            // skipped and only a plain log is written.
            var targetDisplayTileOpt = DisplayTileRepository.Instance.Get(ownedTileId);
            if (targetDisplayTileOpt.IsEmpty) {
                UnityEngine.Debug.Log("cannot find display tile: " + ownedTileId);
                return;
            }

            // Castle tiles use their own prefab. Both prefabs come from the IslandAssets instance
            // of this director's scene.
            UpgradedEffect effect = clientTile.IsCastle ?
                GameObject.Instantiate(SingletonMonoBehaviour<IslandAssets>.GetInstance(this.gameObject.scene).upgradedEffectOnCoreCastle) :
                GameObject.Instantiate(SingletonMonoBehaviour<IslandAssets>.GetInstance(this.gameObject.scene).upgradedEffect);
            if (effect == null) {
                UnityEngine.Debug.LogError("cannot find following transform");
                return;
            }

            effect.name = ownedTileId.ToString();
            // Keeps the effects grouped under the director. The next lines track the effect and
            // hand the display tile's transform to its FollowingTransform.
            effect.transform.SetParent(this.transform);
            // Tracked so that DestroyTimer can end the effect later.
            this.effects.Add(effect);
            effect.FollowingTransform.SetFollowedTransform(targetDisplayTileOpt.Get().transform);
        }

        /// <summary>
        /// エフェクトを更新する
        /// </summary>
        private void UpdateEffects(long upgradedOwnedTileId) {
            this.CreateEffect(upgradedOwnedTileId);
        }

        /// <summary>
        /// エフェクトの削除を実行する
        /// </summary>
        public void RunDestroyTimer() {
            StartCoroutine(this.DestroyTimer());
        }

        private IEnumerator DestroyTimer() {
            // Waits DurationSecond, which is 5 seconds. Effects created during the wait are ended
            // too, because the list is only read afterwards.
            yield return new UnityEngine.WaitForSeconds(DurationSecond);
            foreach (var effect in this.effects) {
                effect.RunDestroyTimer();
            }
            // Cleared because each effect destroys its own GameObject. Otherwise the list would
            // keep references to destroyed objects.
            this.effects.Clear();
        }
    }
}
