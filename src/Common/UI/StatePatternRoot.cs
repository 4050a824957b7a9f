/*
 * Singleton base that tracks an integer state and maps each state to a child root, which the
 * subclass registers in SetChildRoot. Awake sets CurrentState to DefaultState before calling
 * SetChildRoot, so an override of Awake must call this one. ChangeState raises StateChanging with
 * the old and new values before it updates CurrentState.
 */
using System.Collections.Generic;

namespace Belretec.Common.UI
{
    public abstract class StatePatternRoot<T, TChildRoot> : SingletonMonoBehaviour<T> where T : StatePatternRoot<T, TChildRoot>
    {
        protected abstract void SetChildRoot();

        public delegate void StateChangingEventHandler(int currentState, int newState);
        public event StateChangingEventHandler StateChanging;

        public int CurrentState { get; protected set; }
        protected Dictionary<int, TChildRoot> childDictionary = new Dictionary<int, TChildRoot>();
        
        /// <summary>
        /// Throws KeyNotFoundException if no child is registered for CurrentState.
        /// </summary>
        public virtual TChildRoot CurrentChild { get { return this.childDictionary[CurrentState]; } }

        protected virtual void Awake()
        {
            CurrentState = DefaultState;
            SetChildRoot();
        }

        public abstract int DefaultState { get; }

        public void ChangeState(int newState)
        {
            if (this.StateChanging != null)
            {
                this.StateChanging(CurrentState, newState);
            }
            CurrentState = newState;
        }
    }
}
