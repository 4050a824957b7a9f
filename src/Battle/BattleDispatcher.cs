/*
 * Passes battle API events from the dispatcher base class to a listener and runs an optional reply
 * timeout. DispatchEvent picks the listener call by the event's runtime type and repeats it once
 * per frame until it returns true, so the listener can delay taking the event. Every dispatched
 * event clears the flag that the timeout wait polls. StartTimeoutCount replaces any running wait,
 * and WaitTimeout invokes the callback only when the wait ran out by timeout.
 */
using Belretec.Common.EventExecutor;
using Belretec.Common.Enum;
using Belretec.Common.Utils;
using Belretec.Network.API.Models;
using System;
using System.Collections;
using UnityEngine;

namespace Belretec.Battle
{
    public class BattleDispatcher : EventDispatcher<BattleApiEventInfo>
    {
        private const float DefaultTimeoutSec = 20f;

        public IBattleDispatcherListener listener;

        private Coroutine waitTimeoutCoroutine;
        private bool waitingTimeout;
        private Action onTimeout;

        protected override IEnumerator DispatchEvent(BattleApiEventInfo eventInfo)
        {
            // An incoming event counts as the awaited reply, so clearing the flag makes the
            // pending timeout wait stop without running its callback.
            this.waitingTimeout = false;

            if (eventInfo is BattleApiErrorEventInfo)
            {
                var ei = eventInfo as BattleApiErrorEventInfo;
                Debug.LogError(ei);
                // Each branch retries its listener call every frame until the listener accepts it.
                while (!this.listener.SwitchToSingle())
                {
                    yield return null;
                }
            }
            else if (eventInfo is BattleApiOperationEventInfo)
            {
                var ei = eventInfo as BattleApiOperationEventInfo;
                var playerOperation = PlayerOperation.FromEvent(ei);
                while (!this.listener.RequestOpponentOperation(playerOperation, ei.prevHash))
                {
                    yield return null;
                }
            }
            else if (eventInfo is BattleApiResultEventInfo)
            {
                // 이미 결과가 도착했다.
                Debug.LogError("Result received from opponent before the game ended!");
                // A result that arrives mid-game is treated as a conflict and passes
                // ConflictByResultMiss to the listener.
                while (!this.listener.SwitchToSingle(BattleApiEventType.ConflictByResultMiss))
                {
                    yield return null;
                }
            }
            else if (eventInfo is BattleApiResignEventInfo)
            {
                while (!this.listener.ResignOpponent())
                {
                    yield return null;
                }
            }
            else if (eventInfo is BattleApiReadyEventInfo)
            {
                while (!this.listener.ReadyBattle())
                {
                    yield return null;
                }
            }
            else
            {
                Debug.LogError("Not a valid BattleApiEventInfo type!");
            }

            yield return null;
        }

        public void StartTimeoutCount(float timeoutSec = DefaultTimeoutSec, Action onTimeout = null)
        {
            // Stopping first ensures that an earlier wait and its callback cannot fire during the
            // new count.
            this.StopWaitingTimeout();

            this.onTimeout = onTimeout;
            this.waitingTimeout = true;
            this.waitTimeoutCoroutine = this.StartCoroutine(this.WaitTimeout(timeoutSec));
        }

        public void StopWaitingTimeout()
        {
            this.waitingTimeout = false;
            if (this.waitTimeoutCoroutine != null)
            {
                this.onTimeout = null;
                this.StopCoroutine(this.waitTimeoutCoroutine);
                this.waitTimeoutCoroutine = null;
            }
        }

        private IEnumerator WaitTimeout(float timeoutSec)
        {
            // The wait runs while waitingTimeout stays true, so StopWaitingTimeout or a dispatched
            // event can end it early.
            var timeoutChecker = new WaitWhileWithTimeout(() => { return this.waitingTimeout; }, timeoutSec);
            yield return timeoutChecker;

            if (timeoutChecker.IsTimeout)
            {
                Debug.LogWarning("Timeout");
                this.onTimeout.SafeCall();
                this.waitingTimeout = false;
            }

            // Clearing the handle lets a later StopWaitingTimeout skip StopCoroutine on a finished
            // coroutine.
            this.waitTimeoutCoroutine = null;
            this.onTimeout = null;
        }
    }
}
