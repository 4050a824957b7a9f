/*
 * Drives the power-up result window. InitAsync stores the before and after cards and creates a
 * window whose title depends on the result type. It then sets the top message, wires the OK button
 * to the caller's close action, has the builder fill the panel, and waits on a captain voice
 * coroutine. OnCardLongPress reads the stored cards, so on a fresh instance a long press before
 * InitAsync has run does nothing. The voice is skipped for a composition that gained no level;
 * otherwise it plays the level-up or rarity-up situation.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Belretec.Card.UI.CardDetail;
using Belretec.Common;
using Belretec.Common.Cache;
using Belretec.Common.Enum;
using Belretec.Common.Storage;
using Belretec.Common.UI;
using Belretec.Constants;
using Belretec.Home;
using Belretec.Network;
using Belretec.Network.API.Models;
using Belretec.Network.API.Models.Responses;
using JetBrains.Annotations;
using Elrezo;
using Belretec.Common.Sounds.CriWare;
using UnityEngine;
using UnityEngine.UI;

namespace Belretec.Card.UI.PowerupResult
{
    [UsedImplicitly]
    public class PowerupResultRoot : HomeSingletonMonoBehaviour<PowerupResultRoot>, IAutoCreate
    {
        [SerializeField] private RectTransform windowRectTransform;
        [SerializeField] private Text topMessageText;
        [SerializeField] private PowerupResultBuilder builder;
        [SerializeField] private Button ok;

        private PowerupResultType type;
        /// <summary>
        /// Set by InitAsync and read by OnCardLongPress to decide which card's detail view to open.
        /// </summary>
        private OwnedCardInfo oldOwnedCardInfo;
        private OwnedCardInfo newOwnedCardInfo;

        private static readonly string UseItemTitle = "アイテム使用結果";
        private static readonly string EvolutionTitle = "覚醒結果";
        private static readonly string CompositionTitle = "合成結果";
        
        private static readonly string EvolutionTopMessage = "覚醒が完了しました";
        private static readonly string UseItemTopMessage = "{0}を{1}個使用しました";
        private static readonly string CompositionTopMessage = "合成が完了しました";

        /// <summary>
        /// Both situations are searched together, so either one can be played once the voice is
        /// ready.
        /// </summary>
        private static readonly List<Situation> PowerupSituations = new List<Situation>()
            {Situation.CardLevelUp, Situation.CardRarityUp};

        /// <summary>
        /// For UseItem, consumeItem must not be null, because its name is inserted into the top
        /// message.
        /// </summary>
        public IEnumerator InitAsync(PowerupResultType type, OwnedCardInfo oldTarget, OwnedCardInfo newTarget,
            Action onClose, List<OwnedCardInfo> consumes, ItemData consumeItem, int consumeItemQuantity)
        {
            this.type = type;
            this.oldOwnedCardInfo = oldTarget;
            this.newOwnedCardInfo = newTarget;
            // Composition and Evolution have their own titles; every other type falls back to the
            // item-use title.
            var title = this.type ==  PowerupResultType.Composition ? CompositionTitle: this.type == PowerupResultType.Evolution? EvolutionTitle: UseItemTitle;
            
            var window = WindowInstantiater.CreateWindow(windowRectTransform, title);
            window.ShowBottomBar(true);

            // For item use, {0} is the item name and {1} the quantity; using 3 of an item shows
            // its name with 3.
            this.topMessageText.text = type ==  PowerupResultType.Composition ? CompositionTopMessage: this.type == PowerupResultType.Evolution? EvolutionTopMessage : UseItemTopMessage.Fmt(consumeItem.name, consumeItemQuantity);

            // Clearing the listeners first stops a reopened window from gaining a second close
            // handler.
            this.ok.onClick.RemoveAllListeners();
            this.ok.onClick.AddListener(() =>
            {
                onClose.SafeCall();
            });

            this.builder.Build(this.type, oldTarget, newTarget);
            // Yielding here holds the caller, which shows the canvas afterwards, until the
            // PlayVoice coroutine finishes.
            yield return PlayVoice(this.type, oldTarget, newTarget);
        }

        public void OnCardLongPress()
        {
            // The new card is preferred; the old card is the fallback when the new one is null or
            // its id is invalid.
            if (newOwnedCardInfo != null && OwnedCardInfo.IsValidId(newOwnedCardInfo.id))
            {
                CardDetailUI.OpenByOwnedCardId(newOwnedCardInfo.id, gameObject.scene, true);
                SoundConst.OKSEPath.Play();
            }
            else if(oldOwnedCardInfo != null && OwnedCardInfo.IsValidId(oldOwnedCardInfo.id))
            {
                CardDetailUI.OpenByOwnedCardId(oldOwnedCardInfo.id, gameObject.scene, true);
                SoundConst.OKSEPath.Play();
            }
        }

        private static IEnumerator PlayVoice(PowerupResultType type, OwnedCardInfo oldTarget, OwnedCardInfo newTarget)
        {
            var cardId = newTarget.cardId;
            // A composition that did not raise the level plays no voice.
            if (type == PowerupResultType.Composition && oldTarget.Level == newTarget.Level)
            {
                yield break;
            }

            // Both the search delegate and the callback capture the new card's id, so the voice
            // belongs to the card as it is after the power-up.
            yield return CaptainVoice.CreateCR(cardId,
                () => TalkStorage.Search(cardId, PowerupSituations), 
                captainVoice =>
                {
                    // Evolution plays the rarity-up line; composition and item use play the
                    // level-up line.
                    var situation = type != PowerupResultType.Evolution
                        ? Situation.CardLevelUp
                        : Situation.CardRarityUp;
                    captainVoice.Play(situation, () =>
                    {
                        // Guards against the voice object having been destroyed before playback
                        // finished.
                        if (captainVoice != null)
                        {
                            Destroy(captainVoice.gameObject);
                        }
                    });
                });
        }
    }
}
