/*
 * Keeps a hidden marionette waiting until it can drop from a castle landing spot. Each update
 * picks a random castle spot and checks that it can be entered and that the director allows entry.
 * It then queues the falling child and places the body on that spot with a random heading. Only
 * the direct invisible-state interrupter can cut in while it waits.
 */
using System.Collections.Generic;
using Belretec.Common;
using Belretec.Common.Enum;
using Belretec.Network;
using Elrezo;

namespace Belretec.Island.Marionettes
{
    public class MarionetteChildWaitingForFalling : MarionetteChild
    {
        public override bool IsVisible
        {
            get { return false; }
        }
        
        protected override void InitChildAdditionally()
        {
            MA.Pose.SetPose(CharacterBody.CaptainUnitBody.Pose.WaitForFalling);
        }

        protected override IEnumerable<MarionetteInterrupter> GetInterrupters()
        {
            return new [] {Marionette.InterrupterInvisibleStateDirect};
        }

        protected override bool LateUpdateChildAdditionally()
        {
            var landingSpotOption = MarionetteLandingSpotUtility.GetRandomCastleLandingSpot();
            if (landingSpotOption.IsEmpty)
            {
                return false;
            }

            var landingSpot = landingSpotOption.Get();
            
            // landingSpot にフィット可能かチェック
            if (!MarionetteLandingSpotUtility.CanEnterOnLandingSpot(landingSpot))
            {
                return false;                
            }
            
            // 登場許可を貰う
            if (!OneSceneSingletonMonoBehaviour<MarionetteDirector>.Instance.CanEnterMarionette())
            {
                return false;
            }
            
            // 城の塔から飛び出す
            MA.ClearQueue();
            // The queue is replaced before the position is rewritten. Any earlier failed check
            // returns false and retries with a new random spot on the next update.
            MA.EnqueueChild<MarionetteChildFallingToGround>();
            
            // 再配置
            MA.VirtualPosition.SetCurrentLandingSpot(landingSpot);
            MA.RealPosition.OverwriteLocation(landingSpot.Location);

            // ランダムな方向の設定
            MA.Angle.SetRandomAngle();
            
            return true;
        }

        protected override void FinishChildAdditionally()
        {
        }
    }
}
