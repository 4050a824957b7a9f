/*
 * Keeps a marionette idling in place for a randomized time, then has it either play one
 * tile-specific demeanor or walk to an empty landing spot. Initialization picks the pose (standing
 * on one leg on a chimney tile) and the idle duration; an overwrite set beforehand replaces the
 * random duration. Each late update waits out that duration and then tries the specific demeanor
 * once, unless the flag is already set. Otherwise it enqueues a moving child followed by a fresh
 * idling child, so idling and moving alternate.
 */
using System;
using System.Linq;
using Belretec.Card;
using Belretec.CharacterBody;
using Elrezo;
using UnityEngine;

namespace Belretec.Island.Marionettes
{
    public class MarionetteChildIdling : MarionetteChild
    {
        private const float IdlingTimeRatioMin = 0.5f;
        private const float IdlingTimeRatioMax = 0.75f;
        private const CaptainUnitBody.Pose DefaultIdlingPose = CaptainUnitBody.Pose.IdleOnIsland;
        private float idlingTimeSeconds;
        /// <summary>
        /// Set by OverwriteIdlingTimeSeconds. When it has a value, InitChildAdditionally uses it as
        /// is and skips the random draw.
        /// </summary>
        private float? idlingTimeSecondsToOverwrite;
        /// <summary>
        /// Once true, LateUpdateChildAdditionally skips TryDoSpecificDemeanor and goes straight to
        /// looking for a landing spot.
        /// </summary>
        private bool specificMotionDone;

        public void OverwriteIdlingTimeSeconds(float seconds)
        {
            idlingTimeSecondsToOverwrite = seconds;
        }

        public void SetSpecificMotionDoneFlag()
        {
            specificMotionDone = true;
        }

        protected override void InitChildAdditionally()
        {
            var pose = GetIdlingPose();
            MA.Pose.SetPose(pose);
            // A non-default pose (one leg on a chimney) already counts as this child's special
            // motion, so the tile demeanor is not tried afterwards.
            if (pose != DefaultIdlingPose)
            {
                SetSpecificMotionDoneFlag();
            }

            if (idlingTimeSecondsToOverwrite.HasValue)
            {
                idlingTimeSeconds = idlingTimeSecondsToOverwrite.Value;
                return;
            }

            var rawIdlingTimeMiliSeconds = Marionette.GetDemeanor(Demeanor.IdlingTime);
            // The demeanor value is in milliseconds and is scaled by a random ratio in [0.5,
            // 0.75]. For example, 4000 ms with a ratio of 0.6 gives 2.4 seconds.
            idlingTimeSeconds = UnityEngine.Random.Range(IdlingTimeRatioMin, IdlingTimeRatioMax) *
                             rawIdlingTimeMiliSeconds / 1000.0f;
        }

        private CaptainUnitBody.Pose GetIdlingPose()
        {
            if (ShouldStandOnOneLeg())
            {
                return CaptainUnitBody.Pose.StandOnOneLeg;
            }

            return DefaultIdlingPose;
        }

        private bool ShouldStandOnOneLeg()
        {
            return MA.VirtualPosition.TileNodeAttributes.Contains(TileNodeAttribute.Chimney);
        }

        protected override bool LateUpdateChildAdditionally()
        {
            if (Marionette.ChildElapsedTimeSeconds < idlingTimeSeconds)
            {
                return false;
            }

            // 自分独自の動作をまだしていなければ試す
            if (!specificMotionDone)
            {
                var isDone = TryDoSpecificDemeanor();
                if (isDone)
                {
                    return true;
                }
            }

            // 空いている LandingSpot へ移動する
            var landingSpotOption = MarionetteLandingSpotUtility.GetEmptyLandingSpot(MA);
            // With no empty spot the child stays as it is and tries again on the next update.
            if (landingSpotOption.IsEmpty || landingSpotOption.Get() == null)
            {
                return false;
            }
            var destination = landingSpotOption.Get();
            // The moving child gets its destination through the callback, and the idling child
            // queued after it resumes idling once the move is over.
            MA.EnqueueChild<MarionetteChildMoving>(child =>
            {
                child.SetDestination(destination);
            });
            MA.EnqueueChild<MarionetteChildIdling>();
            return true;
        }

        #region あいどれい中：自分独自の行動を拾って発火

        private bool TryDoSpecificDemeanor()
        {
            // 現在の踏んでいる LandingSpot を取る
            var currentLandingSpotOpt = MA.VirtualPosition.CurrentLandingSpot;
            if (currentLandingSpotOpt.IsEmpty)
            {
                return false;
            }

            var currentLandingSpot = currentLandingSpotOpt.Get();

            // LandingSpot から TileNode を取る
            var tileNodeOpt = currentLandingSpot.TileNode;
            if (tileNodeOpt.IsEmpty)
            {
                return false;
            }

            var tileNode = tileNodeOpt.Get();

            // TileNode から attribute の一覧を拾う
            var attributes = tileNode.attributes;
            
            // attribute に対応する MarionetteDemeanor を拾ってシャッフルして FirstOrDefault() する
            var marionetteDemeanorCreator = attributes
                .Where(attribute => MarionetteConstants.AttributeDemeanorPairs.ContainsKey(attribute))
                .Select(attribute => MarionetteConstants.AttributeDemeanorPairs[attribute])
                .OrderBy(_ => UnityEngine.Random.Range(0.0f, 1.0f))
                .FirstOrDefault();
            
            // 拾えなければ MarionetteDemeanor のデフォルトを拾ってきとく
            IMarionetteDemeanor demeanor = null;
            // Random ordering keys make FirstOrDefault pick one matching creator at random. When
            // no attribute matches, the result is null and the default creator is used instead.
            if (marionetteDemeanorCreator != null)
            {
                demeanor = marionetteDemeanorCreator();
            }
            else
            {
                demeanor = MarionetteConstants.DefaultAttributeDemeanor();
            }

            // アピールすべきでないならアピールはしない
            if (demeanor != null && demeanor.Demeanor == Demeanor.Appeal && !MA.Variables.ShouldAppeal())
            {
                // Appeal demeanors are dropped when ShouldAppeal is false, and the method then
                // reports that nothing was done.
                demeanor = null;
            }
            
            // demeanor が拾えていれば演技
            if (demeanor != null)
            {
                // Acting counts as done: true makes LateUpdateChildAdditionally return true
                // without queuing a move.
                demeanor.Act(MA);
                return true;
            }

            return false;
        }
        #endregion
        
        protected override void FinishChildAdditionally()
        {
        }
    }
}
