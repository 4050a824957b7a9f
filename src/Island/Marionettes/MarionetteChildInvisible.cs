/*
 * Holds a hidden marionette off stage until it may enter, then places it on an empty landing spot
 * and hands over to the entering child. Init resets the variables and sets the island idle pose.
 * The body is instantiated lazily, only once the director allows instantiation and entry. No
 * interrupters are offered and CheckForciblyFinished always returns false.
 */
using System.Collections.Generic;
using System.Linq;
using Belretec.Common;
using Belretec.Common.Enum;
using Belretec.Network;
using Elrezo;
using UnityEngine;

namespace Belretec.Island.Marionettes
{
    public class MarionetteChildInvisible : MarionetteChild
    {
        /// <summary>
        /// Skips the one-second wait in LateUpdateChildAdditionally. The island state, landing spot
        /// and director checks still apply.
        /// </summary>
        public bool canEnterImmediately;

        public override bool IsVisible
        {
            get { return false; }
        }
        protected override void InitChildAdditionally()
        {
            MA.Variables.ResetVariables();
            MA.Pose.SetPose(CharacterBody.CaptainUnitBody.Pose.IdleOnIsland);
        }

        protected override IEnumerable<MarionetteInterrupter> GetInterrupters()
        {
            return Enumerable.Empty<MarionetteInterrupter>();
        }

        protected override bool LateUpdateChildAdditionally()
        {
            if (!CanEnter())
            {
                return false;
            }

            // 登場まで1秒待つ
            if (!canEnterImmediately && this.Marionette.ChildElapsedTimeSeconds < 1.0f)
            {
                return false;
            }

            // 登場地点を選ぶ
            var landingSpotOption = MarionetteLandingSpotUtility.GetEmptyLandingSpot(this.Marionette);
            if (landingSpotOption.IsEmpty)
            {
                return false;
            }

            // Every check runs before any state change, so a refusal anywhere leaves the
            // marionette untouched and it retries on the next update.
            var landingSpot = landingSpotOption.Get();
            
            // body インスタンス化できるか
            if (!MA.Body.IsInstantiated && !OneSceneSingletonMonoBehaviour<MarionetteDirector>.Instance.CanInstantiateMarionette())
            {
                // An already instantiated body needs no instantiation permission. Only a missing
                // body asks the director.
                return false;
            }

            // 登場許可を貰う
            if (!OneSceneSingletonMonoBehaviour<MarionetteDirector>.Instance.CanEnterMarionette())
            {
                return false;
            }

            // body インスタンス化
            if (!MA.Body.IsInstantiated)
            {
                // The body exists before the landing spot, location and angle are written.
                MA.Body.InstantiateBody();
            }
            
            // landingSpot をセット
            MA.VirtualPosition.SetCurrentLandingSpot(landingSpot);

            // 位置表象を瞬間移動
            MA.RealPosition.OverwriteLocation(landingSpot.Location);
            
            // 方向も適当に初期化
            MA.Angle.SetRandomAngle();

            // 子キューで登場
            MA.ClearQueue();
            // Clearing the queue first makes the entering child the only queued entry.
            MA.EnqueueChild<MarionetteChildEntering>();
            return true;
        }

        private bool CanEnter()
        {
            return IslandStateFunctions.CanMarionetteEnter();
        }
        
        protected override bool CheckForciblyFinished()
        {
            return false;
        }

        protected override void FinishChildAdditionally()
        {
        }
    }
}
