/*
 * Opens the card entrance UI for this object's scene, deferred to the next frame through the
 * shared CoroutineRunner.
 */
using Belretec.Common.UI;
using Belretec.Island;
using Debug = UnityEngine.Debug;

using UnityEngine;

namespace Belretec.Card.Test
{
    public class CardEntranceTest : MonoBehaviour
    {
        void Start()
        {
            CoroutineRunner.Instance.SafeDoOnNextFrame(()=>{
                CardEntranceOnIslandSceneUI.Open(gameObject.scene);
            });
        }
    }
}
