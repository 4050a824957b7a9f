/*
 * Fills the deck-detail window from a list of owned card ids and a deck id. Init hides the canvas,
 * writes each id into a bench slot without triggering updates, creates the window with a close
 * callback, and builds the deck name and cost. One frame later the slot selection is updated and
 * the canvas is shown.
 */
using Belretec.Card.UI.CloseButton;
using Belretec.Common;
using Belretec.Common.Cache;
using Belretec.Common.UI;
using Belretec.Common.UI.UICanvas;
using Belretec.Network.API.Models;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Belretec.Card.UI.DeckDetail
{
    public class DeckDetailRoot : SingletonMonoBehaviour<DeckDetailRoot>, ICloseButtonOwner
    {
        [SerializeField]
        RectTransform windowTransform;

        [SerializeField]
        Selection.SelectionCollector deckCardsBenchCollector;

        [SerializeField]
        DeckNameBuilder deckNameBuilder;

        [SerializeField]
        DeckCostBuilder deckCostBuilder;

        [SerializeField]
        Canvas canvas;

        public void Init(List<long> ownedCardIdList, long deckId)
        {

            // The canvas stays hidden until LateInit, so the slots are not seen before they are
            // refreshed.
            canvas.enabled = false;
            for (int i = 0; i < ownedCardIdList.Count; i++)
            {
                // Invalid ids become null, which the bench shows as an empty slot.
                var ocId = (OwnedCardInfo.IsValidId(ownedCardIdList[i]) == true) ? (long?)ownedCardIdList[i] : null;
                deckCardsBenchCollector.SetValueWithoutUpdate(i, ocId);
            }

            WindowInstantiater.CreateWindow(windowTransform, false, ClickCloseButton);

            deckNameBuilder.Build(deckId);
            deckCostBuilder.Build(ownedCardIdList);

            StartCoroutine(InitAsync());
        }

        IEnumerator InitAsync()
        {
            // Waits one frame before refreshing the slots and showing the canvas.
            yield return null;
            LateInit();
        }

        void LateInit()
        {
            deckCardsBenchCollector.UpdateSelection();
            canvas.enabled = true;
        }

        public void ClickCloseButton()
        {
            // Closes the top canvas of this scene's canvas stack.
            CanvasStack.GetInstance(this.gameObject.scene).CloseCanvas();
        }
    }
}
