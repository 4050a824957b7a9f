/*
 * Holds per-marionette flags that other code reads and then clears: whether the marionette stood
 * on a tile the player lifted, whether it was tapped, and when it last made an appeal. The
 * constructor subscribes to the scene's state-change event and the director's tap event when those
 * singletons exist, and OnDestroyByMarionette removes both handlers. The flags are set only by the
 * event handlers and cleared only by the reset methods, so a flag stays true until someone resets
 * it.
 */
using Belretec.Card;
using Belretec.Common;
using UnityEngine;

namespace Belretec.Island.Marionettes {
    [System.Serializable]
    public class MarionetteVariables : MarionetteParts {
        /// <summary>
        /// Minimum gap between appeals, in seconds, measured with Time.realtimeSinceStartup.
        /// </summary>
        private const double AppealIntervalSeconds = 30;
        /// <summary>
        /// Only a change into this state is treated as lifting a tile; OnStageChanging ignores
        /// every other new state.
        /// </summary>
        private const int LiftingTileState = 13;

        /// <summary>
        /// Starts at 0, so ShouldAppeal returns false until 30 seconds after startup even if
        /// SetAppealTime was never called.
        /// </summary>
        private float lastAppealTimeSeconds;

        public MarionetteVariables(Marionette marionette) : base(marionette) {
            if(IslandSceneRoot.Instance != null) {
                IslandSceneRoot.Instance.StateChanging += OnStageChanging;
            }

            if(MarionetteDirector.Instance != null) {
                MarionetteDirector.Instance.MarionetteTapped += OnMarionetteTapped;
            }
        }

        public void OnDestroyByMarionette() {
            if(IslandSceneRoot.Instance != null) {
                IslandSceneRoot.Instance.StateChanging -= OnStageChanging;
            }

            if(MarionetteDirector.Instance != null) {
                MarionetteDirector.Instance.MarionetteTapped -= OnMarionetteTapped;
            }
        }

        public void ResetVariables() {
            ResetLiftedTileFlag();
            ResetTappedFlag();
        }

        //--- タイルを持ち上げた（動かして配置するを選択した）とき
        //--- 自分がいるタイルをドラッグしているかチェックする
        private void OnStageChanging(int currentState, int newState) {
            if(newState != LiftingTileState) { return; }

            // MovingOwnedTileId holds a nullable id; when no tile is moving, nothing is checked
            // and the flag is left as it was.
            if(IslandVariables.Instance.MovingOwnedTileId.Value != null) {
                CheckLiftingTile(IslandVariables.Instance.MovingOwnedTileId.Value.Value);
            }
        }

        public bool IsCurrentPositionOnLiftedTile { get; private set; }

        private void CheckLiftingTile(long liftingOwnedTileId) {
            // Only ever sets the flag to true; it stays set after the tile is placed, until
            // ResetLiftedTileFlag runs.
            if(MA.RealPosition.OwnedTileId == liftingOwnedTileId) {
                IsCurrentPositionOnLiftedTile = true;
            }
        }

        public void ResetLiftedTileFlag() {
            IsCurrentPositionOnLiftedTile = false;
        }

        public bool IsTapped { get; private set; }

        private void OnMarionetteTapped(long marionetteId) {
            // The event carries the id of whichever marionette was tapped, so only a match with
            // this one sets the flag.
            if(marionetteId == MA.MarionetteId) {
                IsTapped = true;
            }
        }

        public void ResetTappedFlag() {
            IsTapped = false;
        }

        /// <summary>
        /// ShouldAppeal measures its 30-second gap from the last call to this method.
        /// </summary>
        public void SetAppealTime() {
            lastAppealTimeSeconds = Time.realtimeSinceStartup;
        }

        public bool ShouldAppeal() {
            // そんなにコロコロ呼びかけしない
            if(Time.realtimeSinceStartup - lastAppealTimeSeconds < AppealIntervalSeconds) {
                return false;
            }

            // カードの「お喋り率」で判定する
            if(DemeanorUtility.GetAction(MA.CardId, Demeanor.AppealRatio) <= Random.Range(0, 100)) {
                return false;
            }

            return true;
        }
    }
}
