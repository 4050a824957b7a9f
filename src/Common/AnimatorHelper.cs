/*
 * Turns Animator notifications into C# events and adds one-shot subscriptions on top of them.
 * Animation events arrive through EventHappened. State enter, exit and pose-finish reports arrive
 * through the IAnimStateReportListener methods, for example from AnimStateReporter, which looks
 * this component up on the animator's GameObject. Each one-shot helper builds a handler that
 * removes itself before invoking its callback; some first wait for a given event number or state
 * hash to match. PlayAnimationWithTrigger wraps "set a trigger, then wait for that state to exit"
 * into an AnimationBlock whose action receives the completion callback.
 */
using UnityEngine;
using System;

namespace Belretec.Common
{
    public class AnimatorHelper : MonoBehaviour, IAnimStateReportListener
    {
        /// <summary>
        /// Used only by PlayAnimationWithTrigger; the other members work from reported events.
        /// </summary>
        public Animator animator;

        public event EventHandler<AnimationEventArgs> AnimationEvent;
        public event EventHandler AnimationDeletedEvent;
        public event EventHandler<StateEventArgs> StateEnter;
        public event EventHandler<StateEventArgs> StateExit;
        public event EventHandler<StateEventArgsWithHash> PoseFinish;
        public class AnimationEventArgs : EventArgs 
        {
            public int eventNumber;

            public AnimationEventArgs(int eventNumber)
            {
                this.eventNumber = eventNumber;
            }
        }
        public class StateEventArgs : EventArgs
        {
            public AnimatorStateInfo stateInfo;

            public StateEventArgs(AnimatorStateInfo stateInfo)
            {
                this.stateInfo = stateInfo;
            }
        }
        public class StateEventArgsWithHash : StateEventArgs
        {
            public int shortNameHash;

            public StateEventArgsWithHash(AnimatorStateInfo stateInfo, int shortNameHash) : base(stateInfo)
            {
                this.shortNameHash = shortNameHash;
            }
        }
        
        public void EventHappened(int eventNumber)
        {
            if(AnimationEvent != null)
            {
                AnimationEvent(this, new AnimationEventArgs(eventNumber));
            }
        }
        
        // 任意のイベントが飛んできた時に、コールバックを一度だけ呼ぶ。
        public void AddAnimationEventOneTimeListener(Action callback)
        {
            // h starts as null so the lambda can refer to itself when it unsubscribes.
            EventHandler<AnimationEventArgs> h = null;
            h = (sender, e) =>
            {
                // The handler unsubscribes before running the callback, so an event raised from
                // inside the callback does not reach this handler again.
                AnimationEvent -= h;
                callback();
            };
            AnimationEvent += h;
        }
        
        // 指定のイベントが飛んできた時に、コールバックを一度だけ呼ぶ。
        public void AddAnimationEventOneTimeListener(int eventNumber, Action callback)
        {
            EventHandler<AnimationEventArgs> h = null;
            h = (sender, e) =>
            {
                // Events with other numbers leave the handler subscribed, and it keeps waiting for
                // the matching number.
                if(e.eventNumber == eventNumber) {
                    AnimationEvent -= h;
                    callback();
                }
            };
            AnimationEvent += h;
        }
        
        // アニメーションを強制的に破棄したい時に呼び出す。
        // animatorが貼られているオブジェクトを破棄し、AnimationDeletedEventを呼び出す。
        public void DestroyThis()
        {
            // Unity's Destroy takes effect at the end of the frame, so AnimationDeletedEvent
            // handlers still see the GameObject while they run.
            Destroy(this.gameObject);
            if(AnimationDeletedEvent != null)
            {
                AnimationDeletedEvent(this, EventArgs.Empty);
            }
        }
        
        // アニメーションが破棄された時に、コールバックを一度だけ呼ぶ。
        public void AddAnimationDeletedOneTimeListener(Action callback)
        {
            EventHandler h = null;
            h = (sender, e) =>
            {
                AnimationDeletedEvent -= h;
                callback();
            };
            AnimationDeletedEvent += h;
        }

        public void ReportStateEnter(AnimatorStateInfo stateInfo)
        {
            if(this.StateEnter != null)
            {
                this.StateEnter(this, new StateEventArgs(stateInfo));
            }
        }

        public void ReportStateExit(AnimatorStateInfo stateInfo)
        {
            if(this.StateExit != null)
            {
                this.StateExit(this, new StateEventArgs(stateInfo));
            }
        }

        public void ReportPoseFinish(AnimatorStateInfo stateInfo, int finishedHash)
        {
            if(this.PoseFinish != null)
            {
                this.PoseFinish(this, new StateEventArgsWithHash(stateInfo, finishedHash));
            }
        }
        
        /// <summary>
        /// The name is hashed with Animator.StringToHash so it can be compared with the reported
        /// shortNameHash; pass the bare state name, not a layer-qualified path.
        /// </summary>
        public void AddStateEnterOneTimeListener(string animName, Action callback)
        {
            this.AddStateEnterOneTimeListener(Animator.StringToHash(animName), callback);
        }

        public void AddStateEnterOneTimeListener(int animHash, Action callback)
        {
            EventHandler<StateEventArgs> h = null;
            h = (sender, e) =>
            {
                // Enters into other states keep the handler subscribed.
                if (e.stateInfo.shortNameHash == animHash)
                {
                    this.StateEnter -= h;
                    callback();
                }
            };
            this.StateEnter += h;
        }

        public void AddStateExitOneTimeListener(string animName, Action callback)
        {
            this.AddStateExitOneTimeListener(Animator.StringToHash(animName), callback);
        }

        public void AddStateExitOneTimeListener(int animHash, Action callback)
        {
            EventHandler<StateEventArgs> h = null;
            h = (sender, e) =>
            {
                if (e.stateInfo.shortNameHash == animHash)
                {
                    this.StateExit -= h;
                    callback();
                }
            };
            this.StateExit += h;
        }
        
        public AnimationBlockLibrary.AnimationBlock PlayAnimationWithTrigger(string animationName)
        {
            return this.PlayAnimationWithTrigger(animationName, animationName);
        }
        
        public AnimationBlockLibrary.AnimationBlock PlayAnimationWithTrigger(string animationName, string triggerName)
        {
            // The exit listener is registered before the trigger is set, so it is already in place
            // when the transition starts. With the one-argument overload, the state and the
            // trigger share a name.
            return new AnimationBlockLibrary.SingleAnimation(callback =>
            {
                this.AddStateExitOneTimeListener(animationName, callback);
                this.animator.SetTrigger(triggerName);
            });
        }
        
        public void AddPoseFinishOneTimeListener(string animName, Action callback)
        {
            this.AddPoseFinishOneTimeListener(Animator.StringToHash(animName), callback);
        }
        
        public void AddPoseFinishOneTimeListener(int animHash, Action callback)
        {
            EventHandler<StateEventArgsWithHash> h = null;
            h = (sender, e) =>
            {
                // Compares against the finished hash and not stateInfo, because when the state
                // changes the report names the previous state.
                if (animHash == e.shortNameHash)
                {
                    this.PoseFinish -= h;
                    callback();
                }
            };
            this.PoseFinish += h;
        }
    }
}
