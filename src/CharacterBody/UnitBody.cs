/*
 * Base for animated unit bodies: it applies pose values to an Animator on a delay and offers
 * one-time listeners for animator states. UpdatePose only sets a flag, and Update then calls
 * DoUpdatePose. That first brings layer 0 to the Empty state by firing EmptyTrigger, and only on
 * entering it calls the subclass's SetAnimatorValuesToCurrent. workingOnUpdate stops a second
 * update from starting while one waits. The listener methods subscribe to AnimatorHelper events
 * and remove themselves after the first match.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using Belretec.Common;
using UnityEngine;

namespace Belretec.CharacterBody
{
    public abstract class UnitBody : MonoBehaviour
    {
        public AnimatorHelper bodyAnimator;
        public Renderer personRenderer;
        private string EmptyTriggerName = "EmptyTrigger";
        private int EmptyAnimHash = Animator.StringToHash("Empty");

        /// <summary>
        /// Start hash and set of end hashes for one pose. A one-string call binds to the one-string
        /// constructor, which C# prefers over the params form, so start and end are the same state.
        /// endHashs is a HashSet, so repeated names collapse and Contains is a hash lookup.
        /// </summary>
        protected struct Motion
        {
            public readonly int startHash;
            public readonly ICollection<int> endHashs;

            public Motion(string startPose, params string[] endPoses)
            {
                startHash = Animator.StringToHash(startPose);
                endHashs = new HashSet<int>();

                foreach (var p in endPoses)
                {
                    endHashs.Add(Animator.StringToHash(p));
                }
            }

            public Motion(string pose) : this(pose, pose)
            {

            }
        }


        protected abstract void SetAnimatorValuesToCurrent();

        /// <summary>
        /// needsUpdate marks a pending write; workingOnUpdate is true from the start of
        /// DoUpdatePose until cb1 writes the values.
        /// </summary>
        private bool needsUpdate, workingOnUpdate;

        protected UnitBody() : base()
        {
        }

        protected virtual void Init()
        {
        }

        // force
        protected void SetPose(int pose)
        {
            bodyAnimator.animator.SetInteger("Pose", pose);
        }

        private void OnEnable()
        {
            UpdatePose();
        }

        private void OnDisable()
        {
            // Clears the wait flag so that after re-enabling, Update can begin a fresh
            // DoUpdatePose for a request still pending.
            workingOnUpdate = false;
        }

        public void UpdatePose()
        {
            needsUpdate = true;
        }

        private void Update()
        {
            if (needsUpdate && !workingOnUpdate)
            {
                DoUpdatePose();
            }
        }

        private void DoUpdatePose()
        {
            #region do later pt.2
            void cb1()
            {
                SetAnimatorValuesToCurrent();
                workingOnUpdate = false;
                needsUpdate = false;
            }
            #endregion

            #region do later
            void cb2()
            {
                // The listener is added before the trigger, so the entry into Empty is not missed.
                bodyAnimator.AddStateEnterOneTimeListener(EmptyAnimHash, cb1);
                bodyAnimator.animator.SetTrigger(EmptyTriggerName);
            }
            #endregion

            var curState = bodyAnimator.animator.GetCurrentAnimatorStateInfo(0);
            var nextState = bodyAnimator.animator.GetNextAnimatorStateInfo(0);
            var inTransition = bodyAnimator.animator.IsInTransition(0);

            workingOnUpdate = true;

            // If layer 0 is already in Empty, or moving into it, values are written now; otherwise
            // cb2 fires the trigger and cb1 runs on entry. cb1 reads the current values when it
            // runs, so a pose changed during the wait is still the one applied.
            if ((!inTransition && curState.shortNameHash == EmptyAnimHash)
            || (inTransition && nextState.shortNameHash == EmptyAnimHash))
            {
                // Empty状態
                cb1();
                return;
            }

            cb2();
        }

        public void ResetPose()
        {
            // Deactivating and reactivating the animator's GameObject makes the Animator start
            // over from its default state.
            bodyAnimator.gameObject.SetActive(false);
            bodyAnimator.gameObject.SetActive(true);
        }

        #region poseMotion
        #region start listener
        protected void AddPoseStartOneTimeListener(ref Motion motion, Action callback)
        {
            bodyAnimator.AddStateEnterOneTimeListener(motion.startHash, callback);
        }

        protected void AddPoseStartOneTimeListener(int startHash, Action callback)
        {
            bodyAnimator.AddStateEnterOneTimeListener(startHash, callback);
        }
        #endregion

        #region end listener
        protected void AddPoseFinishOneTimeListener(ref Motion motion, Action callback)
        {
            AddPoseFinishOneTimeListener(motion.endHashs, callback);
        }

        protected void AddPoseFinishOneTimeListener(ICollection<int> endHashs, Action callback)
        {
            // h starts as null so the lambda can refer to itself. It stays subscribed through
            // non-matching events and is removed before the callback on the first PoseFinish whose
            // hash is in endHashs.
            EventHandler<AnimatorHelper.StateEventArgsWithHash> h = null;
            h = (sender, e) =>
            {
                if (endHashs.Contains(e.shortNameHash))
                {
                    bodyAnimator.PoseFinish -= h;
                    callback();
                }
            };

            bodyAnimator.PoseFinish += h;
        }
        
        #endregion

        protected void AddPoseInFinalStateOneTimeListener(ref Motion motion, Action callback)
        {
            AddPoseInFinalStateOneTimeListener(motion.endHashs, callback);
        }

        protected void AddPoseInFinalStateOneTimeListener(ICollection<int> endHashs, Action callback)
        {
            // Same self-removing pattern on StateEnter, matched against the entered state's short
            // name hash.
            EventHandler<AnimatorHelper.StateEventArgs> h = null;
            h = (sender, e) =>
            {
                if (endHashs.Contains(e.stateInfo.shortNameHash))
                {
                    bodyAnimator.StateEnter -= h;
                    callback();
                }
            };

            bodyAnimator.StateEnter += h;
        }
        #endregion


        #region 元トリガー
        public void FireGenericTrigger()
        {
            // The trigger stays set until a transition consumes it; ResetGenericTrigger clears it
            // if none did.
            bodyAnimator.animator.SetTrigger("GenericTrigger");
        }
        public void ResetGenericTrigger()
        {
            bodyAnimator.animator.ResetTrigger("GenericTrigger");
        }

        #endregion

        #region anim event
        public void AddAnimationEventOneTimeListener(Action callback)
        {
            bodyAnimator.AddAnimationEventOneTimeListener(callback);            
        }
        #endregion

        #region state
        public bool IsInState(string state)
        {
            // Checks only layer 0 and compares short name hashes; during a transition the current
            // state is still the source state.
            return bodyAnimator.animator.GetCurrentAnimatorStateInfo(0).shortNameHash == UnityEngine.Animator.StringToHash(state);
        }
        #endregion
    }
}
