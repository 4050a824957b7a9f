/*
 * Advances a marionette's real position toward the current stopover each frame, according to its
 * moving pattern. The moving child sets the stopover with SetNextStopOver and then calls SetPose,
 * which records when the pose changed and clears the jump start point. Move then turns the body
 * and either steps along the ground or interpolates through the air. The same instance is handed
 * to the running-accident child, so both share the stopover and pattern.
 */
using Belretec.Card;
using UnityEngine;

namespace Belretec.Island.Marionettes
{
    public class MarionetteChildMovingMover
    {
        private IMarionetteAccessor ma;

        /// <summary>
        /// Where the current jump left the ground. It stays null until the first aerial frame after
        /// SetPose.
        /// </summary>
        private LocationOnIsland startLocation;
        
        /// <summary>
        /// The value returned by SetPose. MoveInAir waits until Pose.SetTime reaches it.
        /// </summary>
        private float poseSetTime;

        public MarionetteChildMovingMover(IMarionetteAccessor ma)
        {
            this.ma = ma;
        }

        public void SetNextStopOver(LandingSpot stopOver, MovingPattern movingPattern)
        {
            StopOver = stopOver;
            MovingPattern = movingPattern;
        }

        public LandingSpot StopOver { get; private set; }

        public MovingPattern MovingPattern { get; private set; }

        /// <summary>
        /// Call this after SetNextStopOver, because the pose is looked up in Parameters.Poses by
        /// the pattern just stored.
        /// </summary>
        public void SetPose()
        {
            // pose を切り替えた時刻を覚えておく
            poseSetTime = ma.Pose.SetPose(ma.Parameters.Poses[MovingPattern]);
            startLocation = null;
        }

        public void Move()
        {
            // Nothing happens without a stopover or when its world point is unknown.
            if (StopOver == null)
            {
                return;
            }
            var destinationOption = StopOver.GetWorldPointOfLandingSpot();
            if (!destinationOption.HasValue)
            {
                return;
            }

            var destination = destinationOption.Value;

            // 進行方向を向く
            ma.Angle.TurnGradually(StopOver);

            // 移動方法によって分岐
            switch (MovingPattern)
            {
                case MovingPattern.Walk:
                    MoveOnGround(ma, destination, StopOver, ma.Parameters.WalkingSpeedPerFrame);
                    break;
                case MovingPattern.Run:
                    MoveOnGround(ma, destination, StopOver, ma.Parameters.RunningSpeedPerFrame);
                    break;
                case MovingPattern.Jump:
                    MoveInAir(ma, destination, StopOver);
                    break;
                default:
                    Debug.LogError("undefined moving pattern");
                    break;
            }
        }

        #region 新あるくあるく

        private void MoveOnGround(IMarionetteAccessor ma, Vector3 destination, LandingSpot spot, float movingSpeedPerFrame)
        {
            // 移動前の OwnedTileId を持っておく：TileMap を超えて進んだら landingSpot を新しい方に切り替える
            var currentOwnedTileId = ma.RealPosition.OwnedTileId;
            
            // 次のポイントまで進む
            var distanceXZ = destination - ma.RealPosition.CurrentWorldPosition;
            // The full offset, height included, is compared with one frame's step. If the point
            // lies within a step, the marionette snaps onto it with the spot's tile. For example,
            // at speed 0.1 a remaining 0.05 snaps, while 0.5 moves 0.1 along the direction.
            if (distanceXZ.sqrMagnitude > movingSpeedPerFrame * movingSpeedPerFrame)
            {
                var diff = distanceXZ.normalized * movingSpeedPerFrame;
                ma.RealPosition.MoveOnGround(diff);
            }
            else
            {
                ma.RealPosition.MoveByWorldPosition(destination, spot.ownedTileId);
            }
        
            
            // 移動後の OwnedTileId が変わったら landingSpot を FIT する
            var movedOwnedTileId = ma.RealPosition.OwnedTileId;
            // Crossing into another tile refits the virtual spot to the new tile.
            if (movedOwnedTileId != currentOwnedTileId)
            {
                ma.VirtualPosition.FitToRealPosition(movedOwnedTileId);
            }
        }

        private void MoveInAir(IMarionetteAccessor ma, Vector3 destination, LandingSpot spot)
        {
            // pose を変更して最初のフレームは、各値の初期化が終わっていないので return
            if (ma.Pose.SetTime < poseSetTime)
            {
                // Frames whose pose timestamp is earlier than the latest SetPose are skipped.
                return; 
            }

            // 空中比を計算
            var aerialOption = ma.Pose.AerialRatio;
            if (aerialOption.IsEmpty)
            {
                return;
            }
            var aerialRatio = aerialOption.Get();

            // The aerial ratio splits the jump into three phases: before takeoff nothing moves, in
            // the air the position is interpolated, and after landing it snaps to the destination.
            if (aerialRatio.IsBeforeAerial)
            {
                // 空中前は動かさない
            }
            else if (aerialRatio.IsAerial)
            {
                // 空中中は実位置を動かす
                if (startLocation == null)
                {
                    // The first airborne frame captures the takeoff point and switches the virtual
                    // spot to the stopover, so the line below starts from a fixed point.
                    startLocation = ma.RealPosition.Location;

                    // 虚位置のスポットを移す
                    ma.VirtualPosition.SetCurrentLandingSpot(StopOver);
                }

                var startPosition = startLocation.WorldPosition;
                // Straight-line interpolation by Ratio. For example, ratio 0.5 from (0,0,0) to
                // (2,0,4) gives (1,0,2).
                var hermiteCurvePosition = startPosition + (destination - startPosition)*aerialRatio.Ratio;
            
                ma.RealPosition.MoveByWorldPosition(hermiteCurvePosition, spot.ownedTileId);
            }
            else
            {
                // 空中後はジャンプ先に移動させる
                ma.RealPosition.MoveByWorldPosition(destination, spot.ownedTileId);
            }
        }

        #endregion
    }
}
