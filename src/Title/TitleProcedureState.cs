/*
 * Wraps an int state of Empty, Uncompleted or Completed with query and setter methods, an implicit
 * conversion from int and value equality on the wrapped state.
 */
using Elrezo;
using UnityEngine;

namespace Belretec.Title
{
    public class TitleProcedureState
    {
        protected int state;

        public static readonly int Empty = 0;

        public static readonly int Uncompleted = 1;

        public static readonly int Completed = 2;

        public TitleProcedureState(int state)
        {
            this.state = state;
        }

        public bool IsEmpty()
        {
            return state == Empty;
        }

        public bool IsCompleted()
        {
            return state == Completed;
        }

        public bool IsUncompleted()
        {
            // Anything other than Completed counts, so an Empty state is also reported as
            // uncompleted.
            return !IsCompleted();
        }

        public void Update(bool v)
        {
            // Update never produces Empty: true maps to Completed (2) and false maps to
            // Uncompleted (1).
            state = v ? Completed : Uncompleted;
        }

        public void SetCompleted()
        {
            state = Completed;
        }

        public void SetUncompleted()
        {
            state = Uncompleted;
        }

        public override string ToString()
        {
            return "TitleProcedureState[state={0}]".Fmt(state);
        }

        public static implicit operator TitleProcedureState(int state)
        {
            return new TitleProcedureState(state);
        }

        public static bool operator ==(TitleProcedureState a, TitleProcedureState b)
        {
            // Compares the wrapped ints, so two separate objects built from 2 are equal.
            return a.state == b.state;
        }

        public static bool operator !=(TitleProcedureState a, TitleProcedureState b)
        {
            return a.state != b.state;
        }
    }
}
