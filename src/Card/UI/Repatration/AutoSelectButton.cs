/*
 * Controls an auto-select button for the repatration bench. The button is enabled while the bench
 * has a free slot and at least one owned card qualifies; a click adds every qualifying owned card
 * to the bench. A card qualifies when it has no EXP, a known rarity of rank 1 or lower, and is not
 * a Craft card. Start subscribes to the selection manager's bench updates and evaluates the
 * current bench at once, so the button state follows each bench change.
 */
using System.Collections.Generic;
using System.Linq;
using Belretec.Common.Cache;
using Belretec.Common.Enum;
using Belretec.Common.Sounds.CriWare;
using Belretec.Common.Storage;
using Belretec.Common.UI.Input;
using Belretec.Constants;
using Belretec.Network.API.Models;
using Belretec.Network.API.Models.Responses;
using JetBrains.Annotations;
using Elrezo;
using UnityEngine.Events;

namespace Belretec.Card.UI.Repatration
{
    [UsedImplicitly]
    public class AutoSelectButton : ButtonEventTrigger
    {
        /// <summary>
        /// Keeps a repeated Start from subscribing to bench updates twice.
        /// </summary>
        private bool isListenerAdded;

        /// <summary>
        /// Any card with EXP above 0 is never auto-selected.
        /// </summary>
        private const long ExpThreshold = 0;
        /// <summary>
        /// Rank 1 or lower qualifies; rank 2 and above is excluded.
        /// </summary>
        private const int RarityRankThreshold = 1;

        protected override void Start()
        {
            base.Start();

            if (!isListenerAdded)
            {
                RepatrationRoot.Instance.selectionManager.onBenchUpdated += OnBenchUpdated;
            }
            isListenerAdded = true;

            this.onClick.RemoveAllListeners();
            this.onClick.AddListener(OnClick);
            
            OnBenchUpdated(RepatrationRoot.Instance.selectionManager.GetNullableBenchCardIdList());
        }

        private void OnBenchUpdated(List<long?> benchOwnedCardIds)
        {
            if (IsEnabled(benchOwnedCardIds))
            {
                SetEnabledState();
            }
            else
            {
                SetDisabledState();
            }
        }

        public bool IsEnabled(List<long?> benchOwnedCardIds)
        {
            // A full bench disables the button; with a BenchCount of 10 and 10 non-null ids this
            // returns false.
            if (benchOwnedCardIds.Count(nullalbeId => nullalbeId != null) >= RepatrationRoot.Instance.selectionManager.BenchCount)
            {
                return false;
            }

            if (!AutoSelectableCardExists())
            {
                return false;
            }
        
            return true;
        }

        private bool AutoSelectableCardExists()
        {
            var all = OwnedCardsCache.Instance.SafeGetAll();
            if (all.IsEmpty) return false;
            var ownedCards = all.Get();

            return ownedCards.Any(ownedCard =>
                {
                    // Cards the manager will not accept on the bench are not counted, so the
                    // button is never enabled only because of cards it cannot add.
                    if (!RepatrationRoot.Instance.selectionManager.CanAddPaletteToBench(ownedCard.id))
                    {
                        return false;
                    }

                    if (!CanSelectAuto(ownedCard))
                    {
                        return false;
                    }

                    return true;
                });
        }
        
        protected void OnClick()
        {
            var all = OwnedCardsCache.Instance.SafeGetAll();
            if (all.IsEmpty) return;
            var ownedCards = all.Get();
            
            // Every qualifying card is passed to AddBenchItem; this loop itself checks neither
            // bench capacity nor CanAddPaletteToBench.
            ownedCards.ForEach(ownedCard =>
            {
                if (!CanSelectAuto(ownedCard))
                {
                    return;
                }
                
                RepatrationRoot.Instance.selectionManager.AddBenchItem(ownedCard.id);
            });
        }

        private bool CanSelectAuto(OwnedCardInfo ownedCard)
        {
            if (ownedCard.exp > ExpThreshold)
            {
                return false;
            }

            // A missing rarity maps to true, so a card without rarity data is excluded.
            if (ownedCard.RarityData.Map(rarity => rarity.rank > RarityRankThreshold).GetOrElse(true))
            {
                return false;
            }

            // A missing attribute maps to false, so only a known Craft type excludes the card.
            if (ownedCard.CardAttributeData.Map(attr => attr.cardType == (int)CardType.Craft)
                .GetOrElse(false))
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// Sound used by the base trigger while the button is enabled.
        /// </summary>
        protected override ISoundPlayable[] EnabledButtonSEPaths => new[] {SoundConst.SelectSEPath};
    }
}
