/*
 * Modal confirmation window for an evolution or a limit break. Init builds a preview keyed on the
 * EvolutionType in EvolutionUIRoot's shared variables: the current parameters, a card built from
 * an "after" OwnedCardInfo shown with before and after parameters, and the gold cost. Start opens
 * the user status bar and the title cover, and keeps them and this window transparent while the
 * frames are built, then reveals all three together. OnClose closes the cover and the status bar,
 * then calls CloseCanvas on the scene's CanvasStack. The OK button, the back button and
 * CloseCanvas all route through it.
 */
using Belretec.Card.UI.BackButton;
using Belretec.Card.UI.HomeButton;
using Belretec.Card.UI.Parts.Parameter;
using Belretec.Common;
using Belretec.Common.Storage;
using Belretec.Common.UI;
using Belretec.Common.UI.PartsBuilder;
using Belretec.Common.UI.SceneTransition;
using Belretec.Common.UI.UICanvas;
using Belretec.Common.UI.UserStatus;
using Belretec.Network.API.Models;
using System;
using Elrezo;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Belretec.Card.UI.Evolution
{
    public class EvolutionConfirmWindow : UICanvasBehaviour,  IBackButtonOwner,  IHomeButtonOwner
    {
        [SerializeField]
        protected RectTransform windowParentTransform = null;

        [SerializeField]
        protected RectTransform cardTransform = null;

        [SerializeField]
        protected RectTransform buttonsTransform = null;

        [SerializeField]
        protected RectTransform paperTransform = null;

        [SerializeField]
        protected CardParameterUI beforeParameterUI = null;

        [SerializeField]
        protected CardParameterUI afterParameterUI = null;

        [SerializeField]
        protected Text evolutionGoldLabel = null;

        [SerializeField]
        protected Button okButton = null;

        /// <summary>
        /// Both are assigned in Start, which must run before OnClose uses them.
        /// </summary>
        UserStatusUI userStatusUI;
        CoverPillarsUI coverUI;

        public override bool IsPrefab {
            get { return true; }
        }

        public override bool IsModal {
            get { return true; }
        }

        /// <summary>
        /// Init should run before the user can press OK, because it both builds the preview and
        /// wires the OK callback.
        /// </summary>
        public void Init(OwnedCardInfo ownedCard, Action ok)
        {
            BuildByOwnedCardInfo(ownedCard);
            SetOkButton(ok);
        }

        protected void Start()
        {
            userStatusUI = UserStatusUI.Open(true, gameObject.scene);
            // Each overlay is made transparent right after it opens, and alpha returns to 1 only
            // at the end of Start.
            var userStausUICanvas = HideByCanvasGroup(userStatusUI.gameObject);

            coverUI = CoverPillarsUICanvas<CoverPillarsUI>.OpenUsingTitleImage(
                "Common/TitleBar/Evolution",
                gameObject.scene,
                ClickBackButton,
                ClickHomeButton
            );

            var coverUICanvas = HideByCanvasGroup(coverUI.gameObject);
            var thisCanvas = HideByCanvasGroup(this.gameObject);

            // 枠を作る
            WindowInstantiater.CreateWindow(windowParentTransform, "覚醒確認");
            // The button frame gets corner decorations: small grass on the top-left and
            // bottom-right corners, and the normal pattern on the other two.
            var buttonWindow = WindowInstantiater.CreateWindow(buttonsTransform, false);
            (CornerDecorationInstantiater.CreateDecoration(buttonWindow.CornerDecorationParent))
                .SetDecoration(CornerDecoration.Corner.TopLeft, CornerDecoration.Pattern.SmallGrass)
                .SetDecoration(CornerDecoration.Corner.TopRight, CornerDecoration.Pattern.Normal)
                .SetDecoration(CornerDecoration.Corner.BottomLeft, CornerDecoration.Pattern.Normal)
                .SetDecoration(CornerDecoration.Corner.BottomRight, CornerDecoration.Pattern.SmallGrass);

            // Moving the frame to the first sibling draws it behind the other children of
            // buttonsTransform.
            buttonWindow.transform.SetAsFirstSibling();
            PaperWindowInstantiater.CreateWindow(paperTransform);

            // All three canvases become visible only after the frames and decorations exist.
            coverUICanvas.alpha = 1f;
            userStausUICanvas.alpha = 1f;
            thisCanvas.alpha = 1f;
        }

        /// <summary>
        /// Reuses an existing CanvasGroup or adds one, sets its alpha to zero and returns it so the
        /// caller can restore visibility later.
        /// </summary>
        CanvasGroup HideByCanvasGroup(GameObject hideRoot)
        {
            var canvasGroup = hideRoot.GetOrAddComponent<CanvasGroup>();
            canvasGroup.alpha = 0f;
            return canvasGroup;
        }

        void BuildByOwnedCardInfo(OwnedCardInfo info)
        {
            info.CardData.Foreach(
                cardData =>
                {
                    var evolutionUIRoot = EvolutionUIRoot.Instance;
                    // カード本体を色違いで作るために、覚醒後カードの情報に書き換えたownedCardを作る

                    // 通常の覚醒
                    if(evolutionUIRoot.Variables.EvolutionType.Value == EvolutionActionType.Evolution)
                    {
                        cardData.EvolvedCardData.Foreach(
                            newCardData =>
                            {
                                // For a normal evolution, the copy keeps the instance id, exp,
                                // rarity points, lock and limit-level rarity, and swaps only the
                                // card id for the evolved card's id.
                                var newOCI = new OwnedCardInfo(info.id, newCardData.id, info.exp, info.rarityPoint, info.locked, info.limitLevelRarityId);
                                this.BuildByAfterCardData(info, newOCI);
                            }
                        );
                    }
                    // 限界突破
                    else
                    {
                        // Any type other than Evolution takes this branch, including Unavailable.
                        // The card id stays the same, and only the last argument becomes the next
                        // limit-break rarity's id, or 0 when there is none.
                        var newOCI = new OwnedCardInfo(info.id
                            , info.cardId
                            , info.exp
                            , info.rarityPoint
                            , info.locked
                            , info.NextLimitBreakRarityData.Map(r => r.id).GetOrElse(0)
                        );
                        BuildByAfterCardData(info, newOCI);
                    }

                    cardData.RarityData.Foreach(
                        rarityData => {
                            BuildByRarityData(rarityData);
                        });
                }
            );
            // This runs outside the card-data callback. beforeParameterUI gets only the current
            // info, while afterParameterUI receives both old and new info in BuildByAfterCardData.
            this.beforeParameterUI.Set(info, null);
        }

        void BuildByAfterCardData(OwnedCardInfo oldInfo, OwnedCardInfo newInfo)
        {
            WholeCardBuilder builder = CardPartsInstantiater.WholeCard(cardTransform);
            // The card image shows the after state, built from newInfo rather than the current
            // card.
            builder.Build(newInfo);
            this.afterParameterUI.Set(oldInfo, newInfo);
        }

        void BuildByRarityData(RarityData rarityData)
        {
            var variables = EvolutionUIRoot.Instance.Variables;
            var currentActionType = variables.EvolutionType.Value;
            // Uses the same mapping as EvolutionButton: a placeholder for Unavailable,
            // evolutionGold for Evolution, and limitBreakCost for every other type.
            switch (currentActionType)
            {
                case EvolutionActionType.Unavailable:
                    evolutionGoldLabel.text = "？";
                    break;
                case EvolutionActionType.Evolution:
                    evolutionGoldLabel.text = rarityData.evolutionGold.ToSeparatedNumber();
                    break;
                default:
                    evolutionGoldLabel.text = rarityData.limitBreakCost.ToSeparatedNumber();
                    break;
            }
        }

        /// <summary>
        /// Closes everything through OnClose and always reports success.
        /// </summary>
        public override bool CloseCanvas()
        {
            OnClose();
            return true;
        }

        void OnClose()
        {
            coverUI.CloseCanvas();
            userStatusUI.CloseCanvas();
            SingletonMonoBehaviour<CanvasStack>.GetInstance(gameObject.scene).CloseCanvas();
        }

        void SetOkButton(Action ok)
        {
            // Clearing the listeners first keeps repeated Init calls from stacking handlers.
            // OnClose is registered before ok, so the overlays close before the callback runs, and
            // a null ok just closes.
            okButton.onClick.RemoveAllListeners();
            okButton.onClick.AddListener(OnClose);
            okButton.onClick.AddListener(() =>
            {
                if (ok != null) ok();
            });
        }
        #region // NaviBar

        public void ClickBackButton()
        {
            OnClose();
        }

        public void ClickHomeButton()
        {
            // Home pushes the Home scene behind a loading fade screen without calling OnClose.
            SceneTransitionManager.Instance.PushScene(Common.ScenePath.Home, NowLoadingFadeScreen.OpenNowLoadingScreen(true), null, null, null);
        }

        #endregion
    }
}
