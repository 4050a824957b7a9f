/*
 * Handles the back button when the deck editor serves a versus-by-code match. If a selection is
 * active, the press only returns the selection manager to None. Otherwise the deck is saved, and
 * the move to the versus-by-code deck selection screen in this object's scene happens inside the
 * SaveDeck callback, so it waits for that callback.
 */
using Belretec.Card.UI.Selection;
using Belretec.Common;
using Belretec.Common.Sounds.CriWare;
using Belretec.Common.Storage;
using Belretec.Common.UI;
using Belretec.Constants;
using Belretec.Home;
using Belretec.Network;
using Belretec.Network.API.Models;
using Belretec.Network.API.Models.Responses;
using Elrezo;
using Elrezo.Concurrent;
using UnityEngine;
using UnityEngine.UI;

namespace Belretec.Card.UI.DeckEditor
{
    /// <summary>
    /// デッキ編集 > cdによる対戦状態
    /// </summary>
    public class DeckEditorPreparationVersusByCodeState : DeckEditorPreparationState
    {
        /// <summary>
        /// 戻るボタン入力時の動作
        /// </summary>
        public override void ClickBackButton()
        {
            var selectionState = DeckEditorRoot.Instance.selectionManager.State;
            if (selectionState != SelectionState.None)
            {
                DeckEditorRoot.Instance.selectionManager.ChangeStateNone();
                return;
            }

            // デッキ保存
            SaveDeck(() =>
            {
                PlaneParentUIRoot.TransitionAndOpenUI(PlaneUIName.DeckSelectForVersusByCode, gameObject.scene);
            });
        }
    }
}
