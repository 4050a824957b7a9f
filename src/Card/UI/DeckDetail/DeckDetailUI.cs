/*
 * Opens the deck-detail canvas as a modal prefab through the scene's canvas stack, then hands the
 * card ids and deck id to its root.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Belretec.Common.UI.UICanvas;
using Belretec.Common;

namespace Belretec.Card.UI.DeckDetail
{
    public class DeckDetailUI : UICanvasBehaviour
    {
        public DeckDetailRoot deckDetailRoot;

        public override bool IsPrefab { get { return true; } }
        public override bool IsModal { get { return true; } }

        public static void Open(List<long> ownedCardIdList, long deckId, Scene scene)
        {
            var detailUi = CanvasStack.GetInstance(scene).OpenCanvasByDirName<DeckDetailUI>("Card/UI/");
            // Without an assigned root, the error is logged and Init is not called.
            if (detailUi.deckDetailRoot == null)
            {
                Debug.LogError("cannot find deck detail root");
                return;
            }

            detailUi.deckDetailRoot.Init(ownedCardIdList, deckId);
        }
    }
}
