/*
 * Fills the evolution scroll view with the ids of owned cards that pass the selected evolution
 * status filter, ordered by a status-dependent score. Init stores the shared variables, subscribes
 * to status changes, sets the empty-list message and builds the list at once. Later status changes
 * only raise a flag, and Update rebuilds the list on the next frame. Each rebuild reads the owned
 * cards cache, filters with FilterByStatus, sorts with OwnedCardInfoComparer and hands only the
 * ids to the scroll view.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Belretec.Common.Cache;
using Belretec.Common.UI.SavingScroll;
using Belretec.Network.API.Models;
using Belretec.Network.API.Models.Responses;
using UnityEngine;

namespace Belretec.Card.UI.Evolution
{
    public class EvolutionUIScrollViewRoot : MonoBehaviour
    {
        /// <summary>
        /// Passed with emptyScrollViewMessageParent to SetEmptyScrollViewMessage during Init.
        /// </summary>
        private const string EmptyScrollViewMessage = "該当する武将がいません\n" + "<size=40>RPとLVがMAXになった武将が覚醒できます</size>";
        private EvolutionUIVariables variables;
        
        [SerializeField]
        private EvolutionScrollView evolutionScrollView;

        [SerializeField]
        private RectTransform emptyScrollViewMessageParent;

        /// <summary>
        /// Set by the status handler and cleared by Update, so several status changes within one
        /// frame cause only one rebuild.
        /// </summary>
        private bool needUpdate = false;

        public void Init(EvolutionUIVariables variables, ScrollViewInitParameter parameter)
        {
            this.variables = variables;
            // The handler stays subscribed for the life of this object, and the filter and sort
            // read variables later, so Init must run before any rebuild.
            variables.EvolutionStatus.Changing += OnSelectingEvolutionStatusChanging;
            
            evolutionScrollView.SetEmptyScrollViewMessage(emptyScrollViewMessageParent, EmptyScrollViewMessage);
            UpdateScrollView(parameter);
        }

        private void OnSelectingEvolutionStatusChanging(SelectingEvolutionStatus newStatus)
        {
            needUpdate = true;
        }

        private void Update()
        {
            if (needUpdate == false)
            {
                return;
            }
            needUpdate = false;
            
            // Rebuilds after the first use pass no init parameter; only the call from Init
            // forwards one.
            UpdateScrollView();
        }

        private void UpdateScrollView(ScrollViewInitParameter parameter = null)
        {
            var optionOwnedCards = OwnedCardsCache.Instance.SafeGetAll();
            // If the cache yields nothing, the error is logged and the scroll view keeps whatever
            // it showed before.
            if (optionOwnedCards.IsEmpty)
            {
                Debug.LogError("cannot load own cards cache");
                return;
            }

            var ownedCardList = optionOwnedCards.Get();
            // FindAll returns a new list, so the sort below leaves the cached list unchanged.
            var filteredList = ownedCardList.FindAll(Filter);
            Sort(filteredList);
            var values = filteredList.ConvertAll(ownedCardInfo => ownedCardInfo.id);
            evolutionScrollView.Init(values, parameter);
        }

        private bool Filter(OwnedCardInfo info)
        {
            if (FilterByStatus(info, variables.EvolutionStatus.Value) == false)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// A card passes when it meets the need tied to the status. All passes every card,
        /// Available needs a card that can evolve or limit break, EnoughLv needs the exp
        /// requirement met and EnoughRarity needs the rarity point requirement met.
        /// </summary>
        private bool FilterByStatus(OwnedCardInfo info, SelectingEvolutionStatus status)
        {
            switch (status)
            {
                case SelectingEvolutionStatus.All:
                    return true;
                
                case SelectingEvolutionStatus.Available:
                    return info.CanEvolveOrDoLimitBreak;
                
                case SelectingEvolutionStatus.EnoughLv:
                    return info.HasExpNecessaryForEvolutionOrLimitBreak;
                
                case SelectingEvolutionStatus.EnoughRarity:
                    return info.HasRarityPointNecessaryForEvolutionOrLimitBreak;
            }
            
            // An unknown status logs an error and drops the card, so the list comes out empty.
            Debug.LogError("undefined selecting evolution status");
            return false;
        }

        private void Sort(List<OwnedCardInfo> list)
        {
            var status = variables.EvolutionStatus.Value;
            // The comparer takes the status read at sort time, so it always matches the filter
            // used in the same rebuild.
            var comparer = new OwnedCardInfoComparer(status);
            list.Sort(comparer);
        }

        public void StopScroll()
        {
            // ScrollRect.StopMovement zeroes the scroll velocity, which halts any inertial
            // scrolling still running.
            evolutionScrollView.ScrollRect.StopMovement();
        }

        /// <summary>
        /// Orders cards by a float score in descending order, breaking ties by higher RarityRank
        /// first.
        /// </summary>
        private class OwnedCardInfoComparer : IComparer<OwnedCardInfo>
        {
            private SelectingEvolutionStatus status;
            public OwnedCardInfoComparer(SelectingEvolutionStatus status)
            {
                this.status = status;
            }
            
            /// <summary>
            /// All adds the exp ratio and the RP ratio, so the score runs from 0 to 2. EnoughLv
            /// cards already meet the exp need and are ranked by RP progress, and EnoughRarity
            /// cards are ranked by exp progress the same way. Available uses the rank itself.
            /// </summary>
            private float GetValue(OwnedCardInfo ownedCardInfo)
            {
                switch (status)
                {
                    case SelectingEvolutionStatus.All:
                        return GetExpRatio(ownedCardInfo) + GetRpRatio(ownedCardInfo);
                    
                    case SelectingEvolutionStatus.Available:
                        return GetRank(ownedCardInfo);
                    
                    case SelectingEvolutionStatus.EnoughLv:
                        return GetRpRatio(ownedCardInfo);
                    
                    case SelectingEvolutionStatus.EnoughRarity:
                        return GetExpRatio(ownedCardInfo);
                }
                
                Debug.LogError("undefined selecting evolution status");
                // An unknown status scores 0, so only the rank tiebreak orders those cards.
                return 0.0f;
            }
            
            private float GetExpRatio(OwnedCardInfo ownedCardInfo)
            {
                // A card with no exp requirement scores 0. Otherwise the progress is capped at 1:
                // for example, 600 exp against a need of 400 gives 1.5, which is reported as 1.
                var optionTotalNecessaryExp = ownedCardInfo.ExpNecessaryForEvolutionOrLimitBreak;
                if (optionTotalNecessaryExp.IsEmpty)
                {
                    return 0.0f;
                }
                var totalNecessaryExp = optionTotalNecessaryExp.Get();
                var currentExp = ownedCardInfo.exp;
                return Mathf.Min(currentExp / (float)totalNecessaryExp, 1.0f);
            }

            private float GetRpRatio(OwnedCardInfo ownedCardInfo)
            {
                // Same rule as GetExpRatio, applied to rarity points: no requirement scores 0, and
                // progress is capped at 1.
                var optionTotalNecessaryRp = ownedCardInfo.RarityPointNecessaryForEvolutionOrLimitBreak;
                if (optionTotalNecessaryRp.IsEmpty)
                {
                    return 0.0f;
                }
                var totalNecessaryRp = optionTotalNecessaryRp.Get();
                var currentRp = ownedCardInfo.rarityPoint;
                return Mathf.Min(currentRp / (float)totalNecessaryRp, 1.0f);
            }
            
            private int GetRank(OwnedCardInfo ownedCardInfo)
            {
                return ownedCardInfo.RarityRank;
            }

            public int Compare(OwnedCardInfo x, OwnedCardInfo y)
            {
                // The score gap is scaled by 10000 and truncated. With x scoring 0.5 and y scoring
                // 0.75, the result is 2500, which is positive, so y sorts before x. Gaps under
                // 0.0001 truncate to 0 and fall through to the tiebreak.
                var val = (int)(10000 * (GetValue(y) - GetValue(x)));
                if (val != 0)
                {
                    return val;
                }
                // Equal scores put the higher RarityRank first.
                return GetRank(y) - GetRank(x);
            }
        }
    }
}
