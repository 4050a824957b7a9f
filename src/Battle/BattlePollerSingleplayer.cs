/*
 * Wraps locally made player operations as operation events and puts them straight into the battle
 * dispatcher's event queue. A single-player battle therefore goes through the same event path as
 * events polled from the network. Each event takes its id from a counter that starts at 0.
 */
using UnityEngine;
using Belretec.Common.EventExecutor;
using Belretec.Network.API.Models;
using Belretec.Network;
using Belretec.Common;
using Belretec.Common.Enum;

namespace Belretec.Battle
{
	public class BattlePollerSingleplayer : MonoBehaviour
	{
        public BattleDispatcher dispatcher;

        private long previousId = 0L;

		public void EnqueueOperation(PlayerOperation operation, int previousHash)
		{
            // The post-increment gives the first event id 0, the next id 1, and so on.
            var battleApiEvent = new BattleApiOperationEventInfo(this.previousId++, 12, operation.MakeOperationInfoList(), previousHash);
			dispatcher.EventQueue.Enqueue(battleApiEvent);
		}

		public void EnqueSkip(int previousHash)
		{
			// A skip is enqueued as the shared skip operation, using the same id counter.
			EnqueueOperation(PlayerOperation.SkipOperation, previousHash);
		}
	}
}
