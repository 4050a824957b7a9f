/*
 * Drives AI decisions for one player. Init needs brainFactory already assigned; it builds a brain
 * and tells it which side it owns. DecideOperation snapshots the current battle state into a clone
 * scene and hands the brain's decision routine, along with the callback, to FrameRateKeeper.
 */
using Belretec.Battle.LogicalClone;
using Belretec.Common;
using UnityEngine;

namespace Belretec.Battle.AI
{
    // プレイヤー操作情報を決定する
    public class AIBrainRunner : MonoBehaviour
    {
        [SerializeField]
        Controller controller;
        public AIBrainFactoryBase brainFactory;
        IAIBrain brain;
        bool ownerIsLeft;

        [SerializeField]
        LogicalCloner.SceneClone cloneScene = new LogicalCloner.SceneClone();

        Singletons Singletons
        {
            get
            {
                return controller.Singletons;
            }
        }

        public void Init(Player player)
        {
			// Side is found by comparing with the left player; any other player counts as right.
			ownerIsLeft = player == this.Singletons.players.LeftPlayer;
			brain = brainFactory.CreateAIBrain();
			brain.SetOwner(ownerIsLeft);
        }

        public void DecideOperation(System.Action<PlayerOperation> callback)
        {
			LogicalCloner.CopyCurrentState(cloneScene, this.Singletons);
			FrameRateKeeper.StartOperation(brain.DecideOperation(cloneScene, callback), null);
        }

        public void DestroyCloneSceneGameObject()
        {
            // The clone scene's root object is destroyed only if it exists.
            if (cloneScene != null && cloneScene.root != null)
            {
                GameObject.Destroy(cloneScene.root);
            }
        }

    }
}
