/*
 * Plays a tumble or slip after a running mishap while the body keeps sliding toward the stopover
 * of the shared mover. Init picks the pose from the accident code and records the starting
 * animator state. Each update triggers the rise after two seconds, counts animator state changes
 * and moves the body only through the first two states. It offers no interrupters and is finished
 * only when the pose's completion callback fires.
 */
using System.Collections.Generic;
using Belretec.CharacterBody;
using UnityEngine;

namespace Belretec.Island.Marionettes
{
    public class MarionetteChildRunningAccident : MarionetteChild
    {
        private const float BeginRisingSeconds = 2.0f;
        
        private bool isFinished;

        /// <summary>
        /// The card's accident action value: 2 selects Tumble and 3 selects Slip. Any other value
        /// logs an error and falls back to Slip.
        /// </summary>
        private int runningAccidentMotion;
        
        private MarionetteChildMovingMover mover;

        private int fullPathHash;
        
        /// <summary>
        /// Counts the animator states seen since the fall began, starting at 1 for the initial
        /// state.
        /// </summary>
        private int stateOrder;

        private float startTime;
        
        private bool isRising;

        public void SetMotionAndMover(int runningAccidentMotion, MarionetteChildMovingMover mover)
        {
            this.runningAccidentMotion = runningAccidentMotion;
            this.mover = mover;
        }
        

        protected override IEnumerable<MarionetteInterrupter> GetInterrupters()
        {
            return new MarionetteInterrupter[]
            {
            };
        }

        protected override void InitChildAdditionally()
        {
            startTime = Time.realtimeSinceStartup;
            
            // 転倒モーションを取る
            CaptainUnitBody.Pose pose;
            switch (runningAccidentMotion)
            {
                case 2:
                    pose = CaptainUnitBody.Pose.Tumble;
                    break;
                case 3:
                    pose = CaptainUnitBody.Pose.Slip;
                    break;
                default:
                    Debug.LogError("undefined MarionetteRunningAccident" + runningAccidentMotion);
                    pose = CaptainUnitBody.Pose.Slip;
                    break;
            }
            MA.Pose.SetPose(pose, () =>
            {
                FinishCurrentChild();
            });
            
            // 現在の state を取る
            fullPathHash = MA.Pose.GetCurrentAnimatorStateInfo().fullPathHash;
            stateOrder = 1;
        }

        private void FinishCurrentChild()
        {
            isFinished = true;
        }

        protected override bool LateUpdateChildAdditionally()
        {
            // 転倒から一定時間経ったら起き上がる
            if (!isRising)
            {
                // This uses real time, not the child's elapsed time. Once more than 2.0 seconds
                // have passed since init, the generic trigger fires once.
                var isTmp = Time.realtimeSinceStartup - startTime > BeginRisingSeconds;
                if (isTmp)
                {
                    MA.Pose.SetGenericTrigger();
                    isRising = true;
                }
            }

            // 2つ目の state までは進み続ける
            var currentFullPathHash = MA.Pose.GetCurrentAnimatorStateInfo().fullPathHash;
            if (fullPathHash != currentFullPathHash)
            {
                stateOrder++;
                fullPathHash = currentFullPathHash;
            }
            
            // For example, the fall state (1) and the first new state (2) keep moving the body.
            // From the third state on, the body stays put.
            if (stateOrder <= 2)
            {
                mover.Move();
            }
            
            return isFinished;
        }

        protected override void FinishChildAdditionally()
        {
        }
    }
}
