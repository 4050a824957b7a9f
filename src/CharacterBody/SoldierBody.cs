/*
 * Drives a soldier's Animator through poses in the same way as the captain body, except that the
 * extra animator value is an IsSelf flag instead of a weapon. Init stores the flag, and the base
 * class writes Pose and IsSelf after its Empty-state wait. motionDict supplies the start and end
 * hashes for the one-time listeners. SetColorMaterial swaps the body's material directly.
 */
using System;
using System.Collections.Generic;
using Belretec.Common;
using UnityEngine;

namespace Belretec.CharacterBody
{
    public class SoldierBody : UnitBody
    {
        public Pose CurrentPose { get; set; }
        public Pose DefaultPose { get; set; }

        /// <summary>
        /// Side flag from Init, written to the animator's IsSelf bool on each deferred update.
        /// </summary>
        bool isSelf;

        /// <summary>
        /// Poses with Self and Opponent variants list both as ends, so Walk starts at Walk and
        /// finishes on Walk Self or Walk Opponent, whichever is reached. RunAway starts at
        /// RunAwayBegin and counts as finished on RunAwayLoop. A Pose with no entry throws
        /// KeyNotFoundException.
        /// </summary>
        private Dictionary<SoldierBody.Pose, SoldierBody.Motion> motionDict = new Dictionary<Pose, UnitBody.Motion>()
        {
            { Pose.Idle , new  Motion ( "Idle" , "Idle Self" , "Idle Opponent" ) }, 
            { Pose.Death , new  Motion ( "Death" ) }, 
            { Pose.SkillCharge , new  Motion ( "Skill charge" ) },
            { Pose.Attack , new  Motion ( "Attack" ) }, 
            { Pose.PushCharge , new  Motion ( "Push charge" ) }, 
            { Pose.PushForward ,  new  Motion ("Push forward") }, 
            { Pose.PushBackward ,  new  Motion ("Push backward") }, 
            { Pose.Walk , new  Motion ( "Walk" , "Walk Self" , "Walk Opponent" ) }, 
            { Pose.Kneel , new  Motion ( "Kneel", "KneelLoop" ) }, 
            { Pose.HitShieldInGround , new  Motion ( "HitShieldInGround" ) }, 
            { Pose.HitSpearInGround , new  Motion ( "HitSpearInGround" , "HitSpearInGroundSelf" , "HitSpearInGroundOpponent" ) }, 
            { Pose.HoldShield , new  Motion ( "HoldShield" ) }, 
            { Pose.JumpFromRun , new  Motion ( "JumpFromRun" , "JumpFromRunSelf" , "JumpFromRunOpponent" ) }, 
            { Pose.LookAround , new  Motion ( "LookAround" ) }, 
            { Pose.RunAway , new  Motion ( "RunAwayBegin" ,"RunAwayLoop") }, 
            { Pose.Run , new  Motion ( "Run" , "RunSelfLoop" , "RunOpponentLoop") }, 

            { Pose.JumpAfterPrepareFoot , new  Motion ( "JumpAfterPrepareFootLoot") }, 
            { Pose.JumpFromIdle , new  Motion ( "JumpFromIdleLoop") }, 
            { Pose.RaiseSpear , new  Motion ( "RaiseSpear") }, 
            { Pose.WaveSpear , new  Motion ( "WaveSpear") }, 

        };


        /// <summary>
        /// SetPose writes these numbers; the custom poses start at 10001, clear of the 1 to 16
        /// range.
        /// </summary>
        public enum Pose
        {
            Idle = 1, 
            Death = 2, 
            SkillCharge = 3, 
            Attack = 4, 
            PushCharge = 5,
            PushForward = 6,
            PushBackward = 7,
            Walk = 8,
            Kneel = 9, 
            HitShieldInGround = 10,
            HitSpearInGround = 11,
            HoldShield = 12,
            JumpFromRun = 13,
            LookAround = 14,
            RunAway = 15,
            Run = 16,

            // custom poses
            JumpAfterPrepareFoot = 10001,
            JumpFromIdle = 10002,
            RaiseSpear = 10003,
            WaveSpear = 10004,
        }

        public void Init(bool isSelf)
        {
            base.Init();
            this.isSelf = isSelf;
        }

        public void SetColorMaterial(Material colorMaterial)
        {
            // Replaces the renderer's first material with the given one; other slots are
            // untouched.
            personRenderer.material = colorMaterial;
        }

        protected override void SetAnimatorValuesToCurrent()
        {
            SetPose((int)CurrentPose);
            SetSelf(isSelf);
        }

        // force
        protected void SetSelf(bool isSelf)
        {
            bodyAnimator.animator.SetBool("IsSelf", isSelf);
        }

        /// <summary>
        /// One-step block that sets the pose, requests the deferred update and completes on the
        /// pose's start state; UpdatePose only flags, so the listener is in place before the
        /// animator moves.
        /// </summary>
        public AnimationBlockLibrary.AnimationBlock EnterPoseAnim(Pose pose)
        {            
            var sequence = new AnimationBlockLibrary.SequentialAnimationCollection();

            sequence.Add(new AnimationBlockLibrary.SingleAnimation(callback =>
            {
                CurrentPose = pose;
                UpdatePose();
            
                AddPoseStartOneTimeListener(pose, callback);
            }));          

            return sequence;
        }

        /// <summary>
        /// Waits on the end states of whichever pose is current when the step runs, then enters
        /// DefaultPose as read now.
        /// </summary>
        public AnimationBlockLibrary.AnimationBlock FinishPoseAndResetToDefault()
        {
            var sequence = new AnimationBlockLibrary.SequentialAnimationCollection();

            sequence.Add(new AnimationBlockLibrary.SingleAnimation(callback =>
            {       
                AddPoseFinishOneTimeListener(callback);
            }));

            sequence.Add(EnterPoseAnim(DefaultPose));

            return sequence;
        }

        #region start action
        public void AddPoseStartOneTimeListener(Action callback)
        {
            // Uses CurrentPose as it is at call time.
            AddPoseStartOneTimeListener(CurrentPose, callback);
        }

        public void AddPoseStartOneTimeListener(Pose pose, Action callback)
        {
            base.AddPoseStartOneTimeListener(motionDict[pose].startHash, callback);
        }
        #endregion

        #region end action
        public void AddPoseFinishOneTimeListener(Action callback)
        {
            AddPoseFinishOneTimeListener(CurrentPose, callback);
        }

        public void AddPoseFinishOneTimeListener(Pose pose, Action callback)
        {
            // Completes on the first PoseFinish event that carries one of the pose's end hashes.
            AddPoseFinishOneTimeListener(motionDict[pose].endHashs, callback);
        }
        #endregion

        // 最終Stateがend判定 が完璧に入るわけではない
        #region end action
        public void AddPoseInFinalStateOneTimeListener(Action callback)
        {
            AddPoseInFinalStateOneTimeListener(CurrentPose, callback);
        }

        public void AddPoseInFinalStateOneTimeListener(Pose pose, Action callback)
        {
            // Completes on entering an end state, through StateEnter.
            AddPoseInFinalStateOneTimeListener(motionDict[pose].endHashs, callback);
        }
        #endregion

    }

}
