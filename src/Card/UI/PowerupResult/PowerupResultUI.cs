/*
 * Opens the power-up result as a modal prefab canvas from the scene's CanvasStack. One overload
 * serves card-based results and the other serves item use. Both call Init, which starts a
 * coroutine that lets PowerupResultRoot fill the window and only then shows the canvas. The root's
 * OK button calls Close, which hides the canvas. While the user is not logged in, the system back
 * action returns false without reaching the base handling.
 */
using System.Collections;
using System.Collections.Generic;
using Belretec.Common;
using Belretec.Common.Storage;
using Belretec.Common.UI;
using Belretec.Common.UI.UICanvas;
using Belretec.Network;
using Belretec.Network.API.Models;
using JetBrains.Annotations;
using Elrezo;
using UnityEngine.SceneManagement;

namespace Belretec.Card.UI.PowerupResult
{
    [UsedImplicitly]
    public class PowerupResultUI : AnimationUICanvasBehaviour
    {
        public PowerupResultRoot powerupResultRoot;

    #region override
        public override bool IsPrefab => true;
        public override bool IsModal => true;
        
        /// <summary>
        /// This overload passes no item and a quantity of 0; because the UseItem top message needs
        /// an item, it is meant for the other result types.
        /// </summary>
        public static void OpenPowerupResult(PowerupResultType type, OwnedCardInfo oldTarget, OwnedCardInfo newTarget, Scene scene, List<OwnedCardInfo> consumes = null)
        {
            var canvas = SingletonMonoBehaviour<CanvasStack>.GetInstance(scene).OpenCanvasByDirName<PowerupResultUI>("Card/UI/");
            // When the prefab has no root reference, an error is logged and Init is skipped.
            if (canvas.powerupResultRoot == null)
            {
                Debug.LogError("cannot find deck detail root");
                return;
            }

            canvas.Init(type, oldTarget, newTarget, consumes, null, 0);
        }
        
        public static void OpenPowerupResult(PowerupResultType type, OwnedCardInfo oldTarget, OwnedCardInfo newTarget, ItemData usedItemData, int usedQuantity, Scene scene)
        {
            // Only item-use results are expected here; the assertion logs a mismatch but does not
            // stop execution.
            Debug.AssertFormat(type == PowerupResultType.UseItem, "Unexpected State");
            var canvas = SingletonMonoBehaviour<CanvasStack>.GetInstance(scene).OpenCanvasByDirName<PowerupResultUI>("Card/UI/");
            if (canvas.powerupResultRoot == null)
            {
                Debug.LogError("cannot find deck detail root");
                return;
            }

            canvas.Init(type, oldTarget, newTarget, null, usedItemData, usedQuantity);
        }

        public void Init(PowerupResultType type, OwnedCardInfo oldTarget, OwnedCardInfo newTarget, List<OwnedCardInfo> consumes, ItemData consumeItem, int consumeItemQuantity)
        {
            // The coroutine runs on this canvas, so it stops if the canvas object is destroyed or
            // deactivated.
            StartCoroutine(InitAsync(type, oldTarget, newTarget, consumes, consumeItem, consumeItemQuantity));
        }

        private IEnumerator InitAsync(PowerupResultType type, OwnedCardInfo oldTarget, OwnedCardInfo newTarget, List<OwnedCardInfo> consumes, ItemData consumeItem, int consumeItemQuantity)
        {
            yield return powerupResultRoot.InitAsync(type, oldTarget, newTarget, Close, consumes, consumeItem, consumeItemQuantity);
            // Show runs only after the root has filled the window and the voice coroutine has
            // finished.
            Show();
        }

        private void Close()
        {
            base.Hide();
        }

        /// <summary>
        /// While logged out this returns false and the base handling is never consulted.
        /// </summary>
        public override bool OnSystemBackWhenOpening()
        {
            if (!NetworkMaster.Instance.IsLogin)
                return false;
            
            return base.OnSystemBackWhenOpening();
        }
    #endregion
    }
}
