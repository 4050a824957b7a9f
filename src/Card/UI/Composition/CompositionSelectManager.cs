/*
 * Manages card selection on the composition screen. One card is the solvent, kept in slot 0 of a
 * serialized SelectionCollector, and material cards sit on the bench inherited from SelectManager.
 * When no solvent exists, a palette click sets the solvent; once one exists, palette clicks add or
 * remove bench cards. GetPaletteItemParameter uses the CompositionRoot state and the current
 * solvent to decide how each owned card is drawn and whether it can be picked. SetSolvent keeps
 * the root state and the bench in line with the solvent, then notifies listeners. The two Compute
 * methods sum the bench cards' rarity points and experience for the preview.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using Elrezo;

using Belretec.Card.UI.Selection;
using Belretec.Network.API;
using Belretec.Network.API.Models;
using Belretec.Network.API.Models.Responses;
using Belretec.Common.Cache;
using Belretec.Common.UI;
using Belretec.Common.Storage;

namespace Belretec.Card.UI.Composition
{
    public class CompositionSelectManager : SelectManager
    {
        /// <summary>
        /// Orders cards by higher rarityPoint first, with ties broken by higher exp. For example,
        /// (rp 5, exp 10) sorts before (rp 5, exp 3), which sorts before (rp 2, exp 99). Fully
        /// equal cards return 0, and List.Sort is not stable, so their relative order is
        /// unspecified.
        /// </summary>
        public class BenchCardsSelector : IComparer<OwnedCardInfo>
        {
            public int Compare (OwnedCardInfo info1, OwnedCardInfo info2) {
                if (info1.rarityPoint > info2.rarityPoint) {
                    return -1;
                }
                if (info1.rarityPoint < info2.rarityPoint) {
                    return 1;
                }
                if (info1.exp > info2.exp) {
                    return -1;
                }
                if (info1.exp < info2.exp) {
                    return 1;
                }
                return 0;
            }
        }

        /// <summary>
        /// Holds the solvent's owned card id in slot 0 and is accessed only through
        /// SolventOwnedCardId.
        /// </summary>
        [SerializeField]
        private SelectionCollector solvent;

        public event System.Action<long?> onSolventUpdated;

        /// <summary>
        /// The three last-selected properties below exclude each other: each setter clears the
        /// other two, so at most one of them is non-null at a time.
        /// </summary>
        protected long? lastSelectedSolvent = null;

        public override long? LastSelectedPaletteItem {
            get { return lastSelectedPaletteItem; }
            protected set { lastSelectedPaletteItem = value; lastSelectedBenchIndex = null; lastSelectedSolvent = null; }
        }
        public override int? LastSelectedBenchIndex {
            get { return lastSelectedBenchIndex; }
            protected set { lastSelectedBenchIndex = value; lastSelectedPaletteItem = null; lastSelectedSolvent = null; }
        }
        public long? LastSelectedSolvent {
            get { return lastSelectedSolvent; }
            protected set { lastSelectedPaletteItem = null; lastSelectedBenchIndex = null; lastSelectedSolvent = value; }
        }

        /// <summary>
        /// Used only by automatic bench filling. A card qualifies only if it has the same hero as
        /// the solvent, so feed cards are left out here even though manual selection accepts them.
        /// The null check must come first because IsSameHeroId reads SelectingSolventItem.Value.
        /// </summary>
        protected bool CanAddPaletteToBenchForAutoButton (long ownedCardId)
        {
            return SelectingSolventItem != null && OwnedCardInfo.IsSameHeroId(SelectingSolventItem.Value, ownedCardId) && GetPaletteItemParameter(ownedCardId).State == PaletteItemState.SelectableSolventAndBench;
        }

        /// <summary>
        /// Manual bench adds accept same-hero cards and feed cards, but only while the palette
        /// state is SelectableSolventAndBench. The null check short-circuits before
        /// CanCompositeCard dereferences the solvent id.
        /// </summary>
        public override bool CanAddPaletteToBench(long ownedCardId)
        {
            return SelectingSolventItem != null && CanCompositeCard(ownedCardId) && GetPaletteItemParameter(ownedCardId).State == PaletteItemState.SelectableSolventAndBench;
        }

        private bool CanCompositeCard (long ownedCardId)
        {
            return OwnedCardInfo.IsSameHeroId(SelectingSolventItem.Value, ownedCardId) || OwnedCardInfo.IsFeed(SelectingSolventItem.Value, ownedCardId);
        }

        /// <summary>
        /// The solvent can only be moved to the bench if it exists, is not locked, and is not
        /// included in any deck.
        /// </summary>
        public bool CanExchangeSolventToBench ()
        {
            if (!ExistsSolvent ()) {
                return false;
            }
            if (IsLocked (SolventOwnedCardId.Value)) {
                return false;
            }
            if (DecksCache.Instance.IsOwnedCardIncluding (SolventOwnedCardId.Value)) {
                return false;
            }
            return true;
        }

        /// <summary>
        /// A card missing from the cache is logged and reported as locked, so it cannot be used as
        /// material.
        /// </summary>
        private bool IsLocked (long ownedCardId)
        {
            var infoOption = OwnedCardsCache.Instance.SafeGetById (ownedCardId);

            if (infoOption.IsEmpty) {
                Debug.LogError (CardErrorMessage.CannotFindOwnedCardInfo (ownedCardId));
                return true;
            }

            return infoOption.Get().locked;
        }

        /// <summary>
        /// Compares rarity ranks: with a candidate at rank 4 and the solvent at rank 3 the result
        /// is true, and equal ranks give false. Missing card or rarity data on either side also
        /// counts as high rarity, which greys the card out.
        /// </summary>
        private bool IsHighRarity (long ownedCardId)
        {
            var ownedCardOption = OwnedCardsCache.Instance.SafeGetById (ownedCardId);
            var ownedCardRarityOption = ownedCardOption.FlatMap<RarityData>(ownedCardInfo => ownedCardInfo.RarityData).Map<long>(rarity => rarity.rank);

            var solventRarityOption = SolventOwnedCardInfo.FlatMap<RarityData>(ownedCardInfo => ownedCardInfo.RarityData).Map<long>(rarity => rarity.rank);

            if (ownedCardRarityOption.IsEmpty || solventRarityOption.IsEmpty) {
                return true;
            }

            return ownedCardRarityOption.Get() > solventRarityOption.Get();
        }

        public long? SelectingSolventItem
        {
            get { return SolventOwnedCardId; }
            protected set { SolventOwnedCardId = value; }
        }

        /// <summary>
        /// Clears the bench and palette selection before it records the solvent id and switches to
        /// the Solvent selection state.
        /// </summary>
        public void ChangeStateSolvent (long? ownedCardId)
        {
            SelectingBenchIndex = null;
            SelectingPaletteItem = null;
            SelectingSolventItem = ownedCardId;
            State = CompositionSelectionState.Solvent;
        }

        /// <summary>
        /// With no solvent, the clicked card becomes the solvent. Otherwise, a card already on the
        /// bench is removed (Unselected), an addable card is added (Selected), and anything else
        /// gives CannotSelect without a state change.
        /// </summary>
        protected override SelectResult PaletteItemClicked (long ownedCardId)
        {
            var result = SelectResult.Selected;

            if (ExistsSolvent ()) {
                if (ExistsOwnedCardInBench(ownedCardId)) {
                    RemoveBenchItem(ownedCardId);
                    ChangeStateNone();
                    result = SelectResult.Unselected;
                } else if (CanAddPaletteToBench(ownedCardId)) {
                    AddBenchItem(ownedCardId);
                    ChangeStateNone();
                } else {
                    result = SelectResult.CannotSelect;
                }
            } else {
                SetSolvent(ownedCardId);
                ChangeStateNone();
            }

            return result;
        }

        /// <summary>
        /// In NoSet, every card is selectable, and deck or flaunt cards are only marked with the
        /// Deck parameter. In Editing, the checks run in a fixed order and the first match wins:
        /// solvent, bench, deck, flaunt, locked, feed, high rarity, other hero, then selectable.
        /// </summary>
        public override PaletteItemParameter GetPaletteItemParameter (long ownedCardId)
        {
            var deckHas = DecksCache.Instance.IsOwnedCardIncluding (ownedCardId);
            var flauntHas = FlauntCardsCache.Instance.IsOwnedCardIncluding (ownedCardId);
            var isHave = deckHas || flauntHas;

            switch (CompositionRoot.Instance.CurrentState)
            {
                case CompositionRootState.NoSet:
                    if (isHave) {
                        return new PaletteItemParameterDeck (PaletteItemState.SelectableSolventAndBench, false);
                    }
                    return new PaletteItemParameterNoSet (PaletteItemState.SelectableSolventAndBench);

                case CompositionRootState.Editing:
                    if (SolventOwnedCardId == ownedCardId && SolventOwnedCardId != null) {
                        return new PaletteItemParameterSolvent (isHave);
                    }
                    if (ExistsOwnedCardInBench(ownedCardId)) {
                        return new PaletteItemParameterBench (this, ownedCardId);
                    }
                    if (deckHas) {
                        return new PaletteItemParameterDeck (PaletteItemState.Deck, true);
                    }
                    if (flauntHas) {
                        return new PaletteItemParameterDeck (PaletteItemState.Flaunt, true);
                    }
                    if (IsLocked(ownedCardId)) {
                        return new PaletteItemParameterGrayCover (PaletteItemState.Locked);
                    }
                    // Reading .Value relies on Editing being set only together with a non-null
                    // solvent, which SetSolvent ensures. Feed cards skip the rarity and hero
                    // checks and stay selectable.
                    if (OwnedCardInfo.IsFeed(SolventOwnedCardId.Value, ownedCardId)) {
                        return new PaletteItemParameterNoSet (PaletteItemState.SelectableSolventAndBench);
                    } else if (IsHighRarity(ownedCardId)) {
                        return new PaletteItemParameterGrayCover (PaletteItemState.HighRarity);
                    } else if (SolventOwnedCardId != null && !OwnedCardInfo.IsSameHeroId(SolventOwnedCardId.Value, ownedCardId)) {
                        return new PaletteItemParameterGrayCover (PaletteItemState.OtherHero);
                    }
                    return new PaletteItemParameterNoSet (PaletteItemState.SelectableSolventAndBench);

                // An unknown root state is logged and the card is drawn with the None state.
                default:
                    Debug.LogError ("undefined composition state: " + CompositionRoot.Instance.CurrentState);
                    return new PaletteItemParameterNoSet (PaletteItemState.None);
            }
        }

        protected override void BenchItemClicked (int benchIndex)
        {
        }

        protected override void BenchItemDoubleClicked (int benchIndex)
        {
        }

        /// <summary>
        /// Cached whenever SolventOwnedCardId is set. It is null when the id is null or when the
        /// card is missing from the cache.
        /// </summary>
        public long? SolventOwnedCardHeroId { get; protected set; }

        public long? SolventOwnedCardId {
            get { return solvent.GetNullableValue (0); }
            // The slot is written before SolventOwnedCardInfo is read, because that property reads
            // the id back from the slot. Reversing the order would look up the previous solvent.
            protected set { solvent.SetValue (0, value);
                if (value == null) {
                    SolventOwnedCardHeroId = null;
                } else {
                    var optionInfo = SolventOwnedCardInfo;
                    if (optionInfo.IsDefined) {
                        SolventOwnedCardHeroId = optionInfo.Get().HeroId;
                    } else {
                        SolventOwnedCardHeroId = null;
                    }
                }
            }
        }

        public Option<OwnedCardInfo> SolventOwnedCardInfo
        {
            get {
                if (SolventOwnedCardId == null) {
                    return Option<OwnedCardInfo>.None();
                }
                return OwnedCardsCache.Instance.SafeGetById(SolventOwnedCardId.Value);
            }
        }

        /// <summary>
        /// The bench is cleared when the solvent is removed, is set for the first time, or changes
        /// to a card of a different hero. Switching between cards of the same hero keeps the bench.
        /// The clear skips its own refresh because UpdateBench runs at the end. The root state
        /// changes before the id is stored so that dependent views see a matching state.
        /// </summary>
        public void SetSolvent (long? ownedCardId)
        {
            if (SolventOwnedCardId == null || ownedCardId == null || !OwnedCardInfo.IsSameHeroId(SolventOwnedCardId.Value, ownedCardId.Value)) {
                ClearBenchWithoutUpdate();
            }

            if (ownedCardId == null) {
                CompositionRoot.Instance.ChangeState(CompositionRootState.NoSet);
            } else {
                CompositionRoot.Instance.ChangeState(CompositionRootState.Editing);
            }
            SolventOwnedCardId = ownedCardId;
            UpdateSolvent ();
            UpdateBench();
        }

        public bool ExistsSolvent ()
        {
            return SolventOwnedCardId != null;
        }

        /// <summary>
        /// Swaps the solvent with the card in the given bench slot: the slot takes the old solvent
        /// and the slot's card becomes the solvent. A missing solvent or an empty slot clears the
        /// solvent instead. A solvent that cannot go to the bench opens a dialog and leaves both
        /// unchanged.
        /// </summary>
        private void ExchangeSolventBench (int benchIndex) {
            if (!ExistsSolvent ()) {
                SetSolvent (null);
                return;
            }
            var benchId = bench.GetNullableValue (benchIndex);
            if (benchId == null) {
                SetSolvent (null);
                return;
            }
            if (!CanExchangeSolventToBench()) {
                CommonDialog.OpenDialog ("このカードは合成素材にできません", base.gameObject.scene);
                return;
            }
            var tmpId = benchId;
            bench.SetValue (benchIndex, SolventOwnedCardId);
            SetSolvent (tmpId);
        }

        /// <summary>
        /// Notifies solvent listeners with the current id, which may be null, then refreshes the
        /// main scroll view.
        /// </summary>
        public void UpdateSolvent ()
        {
            onSolventUpdated.SafeCall(SolventOwnedCardId);
            CompositionRoot.Instance.UpdateMainScrollView();
        }

        /// <summary>
        /// Needs a valid solvent id and a loaded card cache. It clears the bench, gathers the
        /// same-hero candidates, sorts them with BenchCardsSelector, and fills as many slots as
        /// fit. For example, 7 candidates and 5 slots put the top 5 on the bench.
        /// </summary>
        public void SelectBenchesAutomatically ()
        {
            if (!OwnedCardInfo.IsValidId (SolventOwnedCardId)) {
                return;
            }

            var ownedCardsOption = OwnedCardsCache.Instance.SafeGet ();
            if (ownedCardsOption.IsEmpty) {
                return;
            }

            var ownedCards = ownedCardsOption.Get().cards;
            ClearBench ();
            var benchCandidates = new List<OwnedCardInfo> ();
            foreach (var info in ownedCards) {
                if (CanAddPaletteToBenchForAutoButton(info.id)) {
                    benchCandidates.Add (info);
                }
            }
            benchCandidates.Sort (new BenchCardsSelector ());

            var maxIndex = Mathf.Min (benchCandidates.Count, bench.Count);
            for (int i = 0; i < maxIndex; ++i) {
                AddBenchItem (benchCandidates [i].id);
            }
            UpdateBench ();
        }

        /// <summary>
        /// Sums rarityPoint across bench slots. Invalid ids, such as empty slots, are skipped. Ids
        /// missing from the cache are logged and skipped, so an empty bench gives 0.
        /// </summary>
        public long ComputeAdditionalRarityPoint ()
        {
            long result = 0;
            foreach (var item in bench.GetSelectionList()) {
                if (!OwnedCardInfo.IsValidId (item)) {
                    continue;
                }
                var infoOption = OwnedCardsCache.Instance.SafeGetById (item);

                if (infoOption.IsEmpty) {
                    Debug.LogError (CardErrorMessage.CannotFindOwnedCardInfo (item));
                    continue;
                }

                var info = infoOption.Get();
                result += info.rarityPoint;
            }
            return result;
        }

        /// <summary>
        /// Each bench card adds its exp plus its rarity's compositeExpBonus, or 0 when it has no
        /// rarity data. For example, exp 100 with a bonus of 50 adds 150.
        /// </summary>
        public long ComputeAdditionalExperience ()
        {
            long result = 0;
            foreach (var item in bench.GetSelectionList()) {
                if (!OwnedCardInfo.IsValidId (item)) {
                    continue;
                }
                var infoOption = OwnedCardsCache.Instance.SafeGetById (item);

                if (infoOption.IsEmpty) {
                    Debug.LogError (CardErrorMessage.CannotFindOwnedCardInfo (item));
                    continue;
                }

                var info = infoOption.Get();
                result += info.exp + info.RarityData.Map<int>(rarityData => rarityData.compositeExpBonus).GetOrElse(0);
            }
            return result;
        }
    }
}
