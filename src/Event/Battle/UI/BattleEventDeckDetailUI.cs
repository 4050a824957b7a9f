/*
 * Modal prefab canvas that shows another user's event deck from a ranking entry. Open pushes it
 * onto the scene's canvas stack from the "Event/Battle" directory and then calls Init. Init fills
 * the header texts, hands each card to the slot builder whose index equals the card's color, wires
 * the buttons, and shows the canvas. The formation button turns the same cards into a five-slot
 * list indexed by color for the formation detail view. Close plays the hide animation and removes
 * the canvas from the stack afterwards.
 */
using Belretec.Card.UI.CardDetail;
using Belretec.Card.UI.FormationDetail;
using Belretec.Common;
using Belretec.Common.Storage;
using Belretec.Common.UI;
using Belretec.Common.UI.Input;
using Belretec.Common.UI.PartsBuilder;
using Belretec.Common.UI.UICanvas;
using Belretec.Constants;
using Belretec.Network.API.Models;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Belretec.Event.Battle.UI
{
    public class BattleEventDeckDetailUI : AnimationUICanvasBehaviour
    {
        #region StaticArea

        public static void Open(BattleEventRankingUserInfo rankingUserInfo, Scene scene)
        {
            var ui = CanvasStack.GetInstance(scene).OpenCanvasByDirName<BattleEventDeckDetailUI>("Event/Battle");
            ui.Init(rankingUserInfo);
        }

        #endregion

        #region AnimationUICanvasBehaviour

        public override bool IsModal
        {
            get
            {
                return true;
            }
        }

        public override bool IsPrefab
        {
            get
            {
                return true;
            }
        }

        #endregion

        #region MonoBehaviour

        [SerializeField]
        private List<BattleEventDeckDetailItemBuilder> builders = null;

        [SerializeField]
        private Text deckName = null;

        [SerializeField]
        private Text whosDeck = null;

        [SerializeField]
        private ButtonEventTrigger formationButton = null;

        [SerializeField]
        private ButtonEventTrigger closeButton = null;

        #endregion

        #region MyMethod

        /// <summary>
        /// {0} receives a color hex and {1} the user name, so only the name is tinted inside the
        /// fixed sentence.
        /// </summary>
        private static readonly string WhosDeckFormat = "<color={0}>{1}</color>のデッキが表示されています";

        public void Init(BattleEventRankingUserInfo rankingUserInfo)
        {
            deckName.text = rankingUserInfo.deckName;
            // The name is wrapped in the highlight color taken from the shared text color table.
            whosDeck.text = StringExtension.Fmt(WhosDeckFormat, TextColorConst.ColorDictinoary[TextColorEnum.HighlightingWhiteBack].Hexadecimal, rankingUserInfo.userName);
            for (int i = 0; i < rankingUserInfo.cards.Count; i++)
            {
                var cardInfo = rankingUserInfo.cards[i];
                // The card's color is used directly as the slot index, so it must lie within 0 to
                // builders.Count - 1. Two cards of the same color rebuild one slot and the later
                // card wins. A slot with no card keeps whatever it showed before.
                builders[cardInfo.color].Build(cardInfo);
            }
            // Listeners are cleared before adding so that calling Init again does not stack
            // handlers. The formation handler captures this call's rankingUserInfo.
            closeButton.onClick.RemoveAllListeners();
            closeButton.onClick.AddListener(Close);
            formationButton.onClick.RemoveAllListeners();
            formationButton.onClick.AddListener(() => OnFormationClick(rankingUserInfo));
            Show(null);
        }

        private void OnFormationClick(BattleEventRankingUserInfo rankingUserInfo)
        {
            // Five null entries are added first so that cards can be stored by color index. For
            // example, cards of colors 0 and 3 give [card, null, null, card, null]. A color above
            // 4 would be out of range.
            var cardListData = new List<OwnedCardInfo>(5);
            for (int i = 0; i < 5; i++)
            {
                cardListData.Add(null);
            }
            for (int i = 0; i < rankingUserInfo.cards.Count; i++)
            {
                var cardInfo = rankingUserInfo.cards[i];
                // Built with UndefinedId and, like the item builder, the card's limitLevelRarityId.
                var ownedCardInfo = new OwnedCardInfo(OwnedCardInfo.UndefinedId, cardInfo.cardId, cardInfo.exp, cardInfo.rarityPoint, false, cardInfo.limitLevelRarityId);
                cardListData[cardInfo.color] = ownedCardInfo;
            }
            FormationDetailUI.Open(cardListData, gameObject.scene);
        }

        private void Close()
        {
            // The canvas is removed from the stack only in the callback that runs after the hide
            // animation.
            Hide(() => CanvasStack.GetInstance(gameObject.scene).CloseCanvas(this));
        }

        #endregion
    }
}
