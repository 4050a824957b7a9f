/*
 * Fills the comparison confirmation window. Init picks the title, message and cost line from the
 * ComparizonType, creates the window and rewires the OK and cancel buttons to the given callbacks.
 * It then builds the before panel from the old card and the after panel from both cards.
 */
using Belretec.Common;
using Belretec.Common.Storage;
using Belretec.Common.UI;
using Belretec.Common.UI.Input;
using Belretec.Home;
using Belretec.Network.API.Models;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Belretec.Card.UI.Comparizon
{
    public class CardComparisonRoot : HomeSingletonMonoBehaviour<CardComparisonRoot>, IAutoCreate
    {
        [SerializeField] private RectTransform windowRectTransform = null;
        [SerializeField] private Text topMessageText = null;
        [SerializeField] private CardComparisonBuilder beforeBuilder = null;
        [SerializeField] private CardComparisonBuilder afterBuilder = null;
        [SerializeField] private GameObject bottomMessageObject = null;
        [SerializeField] private Text evolutionCostText = null;
        [SerializeField] private ButtonEventTrigger okButton = null;
        [SerializeField] private ButtonEventTrigger cancelButton = null;
        
        private static readonly string DeckEditTitle = "編成変更確認";
        /// <summary>
        /// 編成メッセージ
        /// </summary>
        private static readonly string DeckEditMessage = "編成を変更しますがよろしいでしょうか？";
        /// <summary>
        /// 覚醒タイトル
        /// </summary>
        private static readonly string EvolutionTitle = "覚醒確認";
        /// <summary>
        /// 覚醒メッセージ
        /// </summary>
        private static readonly string EvolutionMessage = "覚醒しますがよろしいでしょうか？";

        /// <summary>
        /// For Evolution and LimitBreak oldTarget must not be null, since its RarityData is read;
        /// for DeckEdit it may be null. Other types leave the title and message empty and the
        /// bottom message unchanged.
        /// </summary>
        public void Init(ComparizonType type, OwnedCardInfo oldTarget, OwnedCardInfo newTarget, Action ok, Action cancel)
        {
            string title = string.Empty;
            string message = string.Empty;

            //ウィンドウのセット
            switch (type)
            {
                case ComparizonType.DeckEdit:
                    title = DeckEditTitle;
                    message = DeckEditMessage;
                    bottomMessageObject.SetActive(false);
                    break;
                case ComparizonType.Evolution:
                    title = EvolutionTitle;
                    message = EvolutionMessage;
                    bottomMessageObject.SetActive(true);
                    // The cost text changes only when rarity data exists, otherwise it keeps its
                    // previous value; "#,0" groups digits, e.g. 12345 shows as 12,345 under a
                    // comma-separated culture.
                    oldTarget.RarityData.Foreach(rarityData =>
                    {
                        evolutionCostText.text = $"{rarityData.evolutionGold:#,0}";
                    });
                    break;
                // Limit break reuses the evolution title and message but shows limitBreakCost.
                case ComparizonType.LimitBreak:
                    title = EvolutionTitle;
                    message = EvolutionMessage;
                    bottomMessageObject.SetActive(true);
                    oldTarget.RarityData.Foreach(rarityData =>
                    {
                        evolutionCostText.text = $"{rarityData.limitBreakCost:#,0}";
                    });
                    break;
            }
            Window window = WindowInstantiater.CreateWindow(windowRectTransform, title);
            window.ShowBottomBar(true);
            //上部テキストのセット
            topMessageText.text = message;

            //ボタン
            okButton.onClick.RemoveAllListeners();
            // Listeners are cleared before adding so reusing this root for another Init replaces
            // the callbacks instead of stacking them.
            okButton.onClick.AddListener(() =>
            {
                okButton.interactable = false; //連打抑止
                ok.SafeCall();
            });

            cancelButton.onClick.RemoveAllListeners();
            cancelButton.onClick.AddListener(() =>
            {
                // Disabled like the OK button so repeated taps call cancel only once.
                cancelButton.interactable = false;
                cancel.SafeCall();
            });

            // The before panel gets only oldTarget, so it always shows the current state; stars
            // are hidden for deck edits.
            bool showBeforeDetail = oldTarget != null;
            bool showBeforeStar = (type != ComparizonType.DeckEdit);
            beforeBuilder.Build(oldTarget, null, showBeforeDetail, showBeforeStar);

            // The after panel falls back to oldTarget when newTarget is null; its long press opens
            // details only for a deck edit with a new card.
            bool showAfterDetail = (newTarget != null && type == ComparizonType.DeckEdit);
            bool showAfterStar = (type != ComparizonType.DeckEdit);
            //ビフォーアフタービルド
            afterBuilder.Build(oldTarget, newTarget, showAfterDetail, showAfterStar);
        }
    }
}
