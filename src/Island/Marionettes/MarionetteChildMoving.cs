/*
 * Walks, runs or jumps a marionette from its current landing spot to a set destination, one
 * stopover at a time. The route strategy supplies each next spot and the mover animates toward it
 * every frame. The checker decides on each update whether the marionette has arrived, must stop,
 * must wait for another captain, or trips while running. Call SetDestination, and optionally the
 * Overwrite methods, before initialization, because InitChildAdditionally reads them.
 */
using Belretec.Card;
using Belretec.CharacterBody;
using Belretec.Common;
using Elrezo;
using UnityEngine;

namespace Belretec.Island.Marionettes
{
    public class MarionetteChildMoving : MarionetteChild
    {
        /// <summary>
        /// Set through SetDestination. If it is null, initialization logs an error and queues a
        /// short idle instead.
        /// </summary>
        private LandingSpot destination;
        private MarionetteChildMovingChecker checker = new MarionetteChildMovingChecker();
        private MarionetteChildMovingMover mover;
        /// <summary>
        /// Cleared on each new stopover and set once the real position is near it or its nearness
        /// cannot be computed.
        /// </summary>
        private bool arrivedAtStopOver;
        private RouteStrategy routeStrategy;
        private MovingPattern movingPattern = MovingPattern.Walk;
        private float movingGroundSpeedPerFrame;

        /// <summary>
        /// Stamped with realtimeSinceStartup when a run leg starts and kept across consecutive run
        /// legs. Any non-run leg clears it.
        /// </summary>
        private float? runningStartTime;
        
        // 走り始めてからの経過時間
        private float RunningTime
        {
            get
            {
                if (!runningStartTime.HasValue)
                {
                    return 0.0f;
                }

                // For example, a run started at 10.0 s and read at 11.5 s gives 1.5 s, which
                // passes the checker's one-second accident gate.
                return Time.realtimeSinceStartup - runningStartTime.Value;
            }
        }
        
        protected override void InitChildAdditionally()
        {
            mover = new MarionetteChildMovingMover(MA);

            if (destination == null)
            {
                Debug.LogError("has not set destination");
                checker.InterruptMoving(MA);
                return;
            }

            InitMovingPattern();
            
            InitRouteStrategy();

            SetNewStopOver();
        }

        #region 移動方法の初期化

        private MovingPattern? movingPatternToOverwrite;
        public void OverwriteMovingPattern(MovingPattern pattern)
        {
            movingPatternToOverwrite = pattern;
        }
        
        private void InitMovingPattern()
        {
            if (movingPatternToOverwrite.HasValue)
            {
                movingPattern = movingPatternToOverwrite.Value;
                return;
            }
            // The demeanor action value is cast directly to the MovingPattern enum.
            movingPattern = (MovingPattern)DemeanorUtility.GetAction(MA.CardId, Demeanor.MovingPattern);
        }
        #endregion
        
        #region 移動ルート方法の初期化

        private void InitRouteStrategy()
        {
            // Action values 1, 2 and any other value all build RouteStrategyStraight. Only
            // unrecognized values log an error.
            int action = DemeanorUtility.GetAction(MA.CardId, Demeanor.MovingStrategy);
            switch (action)
            {
                case 1:
                    routeStrategy = new RouteStrategyStraight();
                    break;
                case 2:
                    routeStrategy = new RouteStrategyStraight();
                    break;
                default:
                    Debug.LogError("undefined moving strategy: cardId=" + MA.CardId);
                    routeStrategy = new RouteStrategyStraight();
                    break;
            }
            
            // ジャンプ可能か取る
            routeStrategy.SetJumpable(jumpableToOverwrite.HasValue
                ? jumpableToOverwrite.Value
                : DemeanorUtility.GetAction(MA.CardId, Demeanor.Jumpable) == 2);
        }

        /// <summary>
        /// When set, this overrides the Jumpable demeanor, for which only action value 2 allows
        /// jumping.
        /// </summary>
        private bool? jumpableToOverwrite;
        public void OverwriteJumpable(bool jumpable = true)
        {
            jumpableToOverwrite = jumpable;
        }

        #endregion
        
        protected override bool LateUpdateChildAdditionally()
        {
            // 空中にいる間は止まらない
            if (MA.Pose.IsAerial || forciblyFinished)
            {
                // While aerial, or once forciblyFinished is set, only the mover advances, every
                // check is skipped and false is returned.
                mover.Move();
                return false;
            }
            
            // 目的地の位置が取れなければ中止
            var destinationPosition = destination.GetWorldPointOfLandingSpot();
            if (!destinationPosition.HasValue)
            {
                // A destination without a world point ends the move here without queuing anything.
                return true;
            }
        
            // destination に到達した
            if (checker.CheckArriveAtDestination(MA, destination))
            {
                return true;
            }

            // 移動出来ない
            if (checker.CheckMovable(MA, mover.StopOver, mover.MovingPattern))
            {
                // CheckMovable, CheckOtherCaptainOnRoute and CheckRunningAccident replace the
                // queue themselves before returning true, so this method only reports the result.
                return true;
            }

            // 経路上に他の船がいたので回避する
            if (checker.CheckOtherCaptainOnRoute(MA, mover.StopOver))
            {
                return true;
            }

            // 走っているうちに何か変なことをしないかチェックする
            if (checker.CheckRunningAccident(MA, RunningTime, mover))
            {
                return true;
            }
            mover.Move();
            
            var isNear = checker.IsNear(MA.RealPosition.CurrentWorldPosition, mover.StopOver);
            // A null result (no stopover or no world point) is treated as arrival, so the route
            // advances instead of stalling.
            if (isNear == true || isNear == null)
            {
                arrivedAtStopOver = true;
            }

            // stopOver に到達していない場合は動き続ける
            if (!arrivedAtStopOver)
            {
                return false;
            }

            // stopOver に到達した場合はその地点を current に切り替えて次を設定する
            MA.VirtualPosition.SetCurrentLandingSpot(mover.StopOver);
            // Reaching a stopover makes it the current spot before the next one is requested.
            // SetNewStopOver returns true when it has stopped the route.
            if (SetNewStopOver())
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// 到達地点を更新：次に進みますよー
        /// </summary>
        public bool SetNewStopOver()
        {
            // Returns true when movement ends here (no current spot, no next spot, a blocked leg
            // or a near miss) and false when a new leg has been set up.
            var current = MA.VirtualPosition.CurrentLandingSpot;
            if (current.IsEmpty)
            {
                Debug.LogWarning("empty current landing spot");
                checker.StopMoving(MA);
                return true;
            }

            var currentLandingSpot = current.Get();

            // destination に向かっていくのだが、まだついていない
            var next = routeStrategy.GetNextDestination(currentLandingSpot, destination);
            // A route that yields nothing, or the same spot again, cannot progress, so the
            // marionette stops.
            if (next.IsEmpty || next.Get().Equals(currentLandingSpot))
            {
                checker.StopMoving(MA);
                return true;
            }
            // A leg that cannot be walked switches to Jump regardless of the chosen pattern. For
            // example, a running marionette facing an unwalkable link jumps, and that clears
            // runningStartTime.
            var spot = next.Value;

            // currentLandingSpot から spot へ歩いて行けないなら jump する
            var currentMovingPattern = currentLandingSpot.IsWalkable(spot) ? movingPattern : MovingPattern.Jump;

            // その地点に向かって動く
            mover.SetNextStopOver(spot, currentMovingPattern);

            if (currentMovingPattern == MovingPattern.Run)
            {
                if (!runningStartTime.HasValue)
                {
                    runningStartTime = Time.realtimeSinceStartup;
                }
            }
            else
            {
                runningStartTime = null;
            }
            
            // 進める状態でないなら移動をやめる
            if (checker.CheckMovable(MA, mover.StopOver, mover.MovingPattern))
            {
                checker.StopMoving(MA);
                return true;
            }

            // 経路上に他の船がいたので回避する
            if (checker.CheckOtherCaptainOnRoute(MA, mover.StopOver))
            {
                checker.StopMoving(MA);
                return true;
            }

            // The stopover joins the virtual position's current spots before the pose changes.
            // StopMoving later picks among these spots by tile and distance.
            MA.VirtualPosition.AddCurrentLandingSpot(mover.StopOver);
            arrivedAtStopOver = false;
            mover.SetPose();
            return false;
        }

        protected override void FinishChildAdditionally()
        {
        }

        public void SetDestination(LandingSpot destination)
        {
            this.destination = destination;
        }
    }
}
