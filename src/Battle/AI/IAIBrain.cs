using System;
using System.Collections;
using Belretec.Battle.LogicalClone;

namespace Belretec.Battle.AI
{
    /// <summary>
    /// Decides the operation of one side, working on a logical clone of the battle.
    /// </summary>
    public interface IAIBrain
    {
        void SetOwner(bool ownerIsLeft);

        /// <summary>
        /// Runs as a coroutine and hands the operation to callback when it is decided.
        /// </summary>
        IEnumerator DecideOperation(LogicalCloner.SceneClone sceneClone, Action<PlayerOperation> callback);
    }
}
