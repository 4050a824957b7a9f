using System;
using UnityEngine;

namespace Belretec.Common.Utils
{
    /// <summary>
    /// Waits while predicate holds, for at most timeoutSec seconds of scaled time; IsTimeout tells
    /// whether the wait ended by the timeout.
    /// </summary>
    public class WaitWhileWithTimeout : CustomYieldInstruction
    {
        private readonly Func<bool> predicate;
        private readonly float timeoutAt;

        public bool IsTimeout { get; private set; }

        public WaitWhileWithTimeout(Func<bool> predicate, float timeoutSec)
        {
            this.predicate = predicate;
            this.timeoutAt = Time.time + timeoutSec;
        }

        public override bool keepWaiting
        {
            get
            {
                if (!predicate())
                    return false;
                if (Time.time >= timeoutAt)
                {
                    IsTimeout = true;
                    return false;
                }
                return true;
            }
        }
    }
}
