/*
 * Holds the per-update decisions of a moving marionette and the queue changes that follow from
 * them. InterruptMoving swaps the queue for a short idle. StopMoving snaps the virtual spot back
 * to the nearest spot on the real tile and queues a normal idle. SetRunningAccident queues a fall
 * followed by an idle. The public checks return true when they decide the move is over, and every
 * one except CheckArriveAtDestination has already rewritten the queue by then.
 */
using System.Linq;
using Belretec.Card;
using Belretec.Common;
using Belretec.Common.Enum;
using Elrezo;
using UnityEngine;

namespace Belretec.Island.Marionettes
{
    public class MarionetteChildMovingChecker
    {
        // 動けない時は少しの間待機する
        public void InterruptMoving(IMarionetteAccessor ma)
        {
            ma.ClearQueue();
            // A 0.25-second idle with the specific-motion flag set gives a brief pause, after
            // which the marionette looks for a landing spot again instead of playing a tile
            // demeanor.
            ma.EnqueueChild<MarionetteChildIdling>(child =>
            {
                child.OverwriteIdlingTimeSeconds(0.25f);
                child.SetSpecificMotionDoneFlag();
            });
        }
        
        // 動けない時に硬直する
        public void StopMoving(IMarionetteAccessor ma)
        {
            // 同じタイルにある landingSpot のうち最も近いものに戻す
            if (ma.VirtualPosition.CurrentLandingSpotCount > 0)
            {
                // Only spots on the real position's tile qualify, and those without a world point
                // sort last through float.MaxValue. If none qualify, the virtual spot is left
                // unchanged.
                var spot = ma
                    .VirtualPosition
                    .CurrentLandingSpots()
                    .Where(spot1 => spot1.ownedTileId == ma.RealPosition.OwnedTileId)
                    .OrderBy(spot2 =>
                    {
                        var position = spot2.GetWorldPointOfLandingSpot();
                        var currentPosition = ma.RealPosition.CurrentWorldPosition;
                        return position.HasValue ?
                            (position.Value - currentPosition).sqrMagnitude :
                            float.MaxValue;
                    })
                    .FirstOpt();
                if (spot.IsDefined)
                {
                    ma.VirtualPosition.SetCurrentLandingSpot(spot.Get());
                }
            }
            else
            {
                Debug.LogError("empty landing spot");
            }
                

            // The queue is replaced whichever branch ran above, so a stopped marionette always
            // goes back to idling.
            ma.ClearQueue();
            ma.EnqueueChild<MarionetteChildIdling>();
        }
        
        /// <summary>
        /// 目的地についているかチェック
        /// </summary>
        public bool? IsNear(Vector3 position, LandingSpot spot)
        {
            // Returns null when nearness cannot be judged. Both CheckArriveAtDestination and the
            // moving child's stopover check treat null as arrival.
            if (spot == null)
            {
                return null;
            }
            
            // LandingSpot の位置が取れなければ中止
            var landingSpotPosition = spot.GetWorldPointOfLandingSpot();
            if (!landingSpotPosition.HasValue)
            {
                return null;
            }

            // Squared distance is compared against a squared threshold, which avoids a square
            // root.
            return (position - landingSpotPosition.Value).sqrMagnitude < 0.0009765625f;
        }
        
        /// <summary>
        /// 自分の船が目的地に到達したかチェック
        /// </summary>
        public bool CheckArriveAtDestination(IMarionetteAccessor ma, LandingSpot destination)
        {
            // Only a definite false keeps the marionette moving. Null (no destination point)
            // counts as arrival.
            if (IsNear(ma.RealPosition.CurrentWorldPosition, destination) == false)
            {
                return false;
            }

            // 到達したと認めて終了
            ma.VirtualPosition.SetCurrentLandingSpot(destination); // 念の為
            return true;
        }

        /// <summary>
        /// これから行く経路が通過できるかチェック
        /// </summary>
        public bool CheckMovable(IMarionetteAccessor ma, LandingSpot stopOver, MovingPattern currentMovingPattern)
        {
            // 空中のものは判定からのぞく
            if (ma.Pose.IsAerial)
            {
                // Aerial marionettes and a missing stopover are reported as movable, so a jump in
                // progress is never stopped here.
                return false;
            }
            if (stopOver == null)
            {
                return false;
            }

            if (currentMovingPattern == MovingPattern.Jump)
            {
                // Jump できるならそのまま進める
                if (ma.VirtualPosition.CurrentLandingSpot.Map(spot => spot.IsJumpable(stopOver)).GetOrElse(false))
                {
                    // Each pattern is checked by its own link test from the current spot. Without
                    // a current spot, GetOrElse yields false and the marionette stops.
                    return false;
                }
            }
            else
            {
                // Walk できるならそのまま進める
                if (ma.VirtualPosition.CurrentLandingSpot.Map(spot => spot.IsWalkable(stopOver)).GetOrElse(false))
                {
                    return false;
                }
            }
            
            // できない場合は立ち往生
            StopMoving(ma);
            // StopMoving has already replaced the queue before true is returned.
            return true;
        }

        /// <summary>
        /// 自分の船と重なっている船がないかチェック：いたら回避
        /// </summary>
        public bool CheckOtherCaptainOnRoute(IMarionetteAccessor ma, LandingSpot stopOver)
        {
            // 次の目標地点付近に誰かいるかチェック
            if (!OneSceneSingletonMonoBehaviour<MarionetteDirector>.Instance.CheckNearMiss(stopOver, ma.MarionetteId, ma.RealPosition.CurrentWorldPosition))
            {
                // The director's near-miss test around the stopover decides. On a hit the
                // marionette pauses through InterruptMoving rather than stopping for good.
                return false;
            }
            
            // いたら少し待つ
            InterruptMoving(ma);
            return true;
        }

        /// <summary>
        /// 走行がうまく行かず転倒するかチェック
        /// </summary>
        public bool CheckRunningAccident(IMarionetteAccessor ma, float runningTime, MarionetteChildMovingMover mover)
        {
            // 走り始めて1秒後以降であること
            if (runningTime < 1.0f)
            {
                // The gates run in order: at least one second of running, enough room, a random
                // roll, then the card's accident action.
                return false;
            }

            // 走る場所に「転倒する余裕」があること
            if (!HasRoomForRunningAccident(ma, mover.StopOver))
            {
                return false;
            }

            // 50%でミスの可能性
            if (UnityEngine.Random.Range(0, 100) > 50)
            {
                // Random.Range with ints excludes 100, so rolls 0 through 50 pass, giving 51 of
                // 100 outcomes that continue toward an accident.
                return false;
            }
            
            // 何のミス？
            var runningAccident = DemeanorUtility.GetAction(ma.CardId, Demeanor.RunningAccident);
            
            // ミスしない
            if (runningAccident == 1)
            {
                // Action value 1 means no accident for this card. Any other value is passed on as
                // the accident motion.
                return false;
            }
            
            // ミス設定を差し込んでミス発動
            SetRunningAccident(ma, runningAccident, mover);
            return true;
        }

        /// <summary>
        /// 転倒中に進む距離よりも stopOver までの水平距離が長いかチェック
        /// </summary>
        private bool HasRoomForRunningAccident(IMarionetteAccessor ma, LandingSpot stopOver)
        {
            if (ma == null)
            {
                return false;
            }
            var destinationOption = stopOver.GetWorldPointOfLandingSpot();
            if (!destinationOption.HasValue)
            {
                return false;
            }
            var destination = destinationOption.Value;
            var distanceXZ = destination - ma.RealPosition.CurrentWorldPosition;
            // Only horizontal distance counts, so height differences along the route add no room.
            var sqrMagnitude = new Vector2(distanceXZ.x, distanceXZ.z).sqrMagnitude;

            var range = ma.Parameters.RunningSpeedPerSecond * 0.75f;
            // The room needed is 0.75 seconds of running. For example, at 4 units per second the
            // range is 3, so a stopover qualifies when its squared horizontal distance exceeds 9.
            var hasRoom = range * range < sqrMagnitude;
            return hasRoom;
        }
        private void SetRunningAccident(IMarionetteAccessor ma, int runningAccident, MarionetteChildMovingMover mover)
        {
            ma.ClearQueue();
            ma.EnqueueChild<MarionetteChildRunningAccident>(child =>
            {
                // The accident child reuses this mover, so it keeps sliding toward the same
                // stopover while falling.
                child.SetMotionAndMover(runningAccident, mover);
            });
            ma.EnqueueChild<MarionetteChildIdling>();
        }
    
    }
}
