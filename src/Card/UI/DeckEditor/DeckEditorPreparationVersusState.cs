/*
 * Handles the back button for the deck editor reached from versus opponent selection. While
 * something is selected, a press only resets the selection to None. With nothing selected,
 * SaveDeck runs first, and its callback opens DeckSelectForVersus in the same scene, so the screen
 * changes only after SaveDeck calls back.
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
    /// デッキ編集 > バトルの対戦相手選択から遷移
    /// </summary>
    public class DeckEditorPreparationVersusState : DeckEditorPreparationState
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
                PlaneParentUIRoot.TransitionAndOpenUI(PlaneUIName.DeckSelectForVersus, gameObject.scene);
            });
        }
    }
}
