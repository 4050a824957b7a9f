/*
 * Checks the owned-card sort keys of the owned card list screen: moving a key to the top,
 * reversing its order, confirming the choice and restoring it. Each test starts with the player's
 * cards set up and the screen's saved keys emptied, and sorts three owned cards, comparing the ids
 * as they come out.
 */
using System.Collections.Generic;
using System.Linq;
using Belretec.Common.Storage.Local;
using Belretec.Common.UI.SortAndFilter;
using Xunit;
using static Game.Tests.Card.CardMaster;

namespace Game.Tests.Common
{
    [Collection("Engine")]
    public class SortKeysTests
    {
        private const UIUsingSortAndFilter Screen = UIUsingSortAndFilter.OwnedCardList;

        /// <summary>
        /// The owned card list starts from its first settings, not from keys an earlier run saved.
        /// </summary>
        public SortKeysTests()
        {
            SetPlayer();
            SortKeyStorage.Instance.SaveSortKeySettings((int)Screen, new List<SortKeyData>());
        }

        private static long[] Sort(OwnedCardInfoSortKeys sortKeys)
        {
            // The key set itself is passed as the comparer, so the order follows whichever key is
            // on top and its direction.
            return new[] { OwnedRare, Owned, OwnedOther }.Select(OwnedCard).OrderBy(c => c, sortKeys).Select(c => c.id).ToArray();
        }

        [Fact]
        public void TheTopKeySortsFirstAndTheSavedKeysComeBackForTheScreen()
        {
            var sortKeys = new OwnedCardInfoSortKeys(Screen);
            // With the first settings the newer-first key is on top, which is the state the cancel
            // test restores to.
            Assert.Equal(new[] { Owned, OwnedOther, OwnedRare }, Sort(sortKeys));

            // Rarity goes highest first; a tie goes to the card whose line reaches higher.
            sortKeys.MoveToTop(SortKeyEnum.OwnedCardInfoRarity);
            Assert.Equal(SortKeyEnum.OwnedCardInfoRarity, sortKeys.TopSortKey.Id);
            Assert.Equal(new[] { OwnedRare, Owned, OwnedOther }, Sort(sortKeys));

            sortKeys.ChangeReverseOrder();
            Assert.Equal(new[] { OwnedOther, Owned, OwnedRare }, Sort(sortKeys));

            sortKeys.ConfirmChanges();
            // A fresh key set for the same screen reads the confirmed keys back from storage.
            var restored = new OwnedCardInfoSortKeys(Screen);
            Assert.Equal(SortKeyEnum.OwnedCardInfoRarity, restored.TopSortKey.Id);
            Assert.Equal(new[] { OwnedOther, Owned, OwnedRare }, Sort(restored));
        }

        [Fact]
        public void CancellingTheMenuPutsTheKeysBack()
        {
            var sortKeys = new OwnedCardInfoSortKeys(Screen);
            sortKeys.SaveCurrentStatusToRestore();
            sortKeys.MoveToTop(SortKeyEnum.OwnedCardInfoRarity, false);
            sortKeys.ChangeReverseOrder();

            // Restoring brings back the top key and its direction as they were saved before the
            // changes.
            sortKeys.RestoreStatus();
            Assert.Equal(SortKeyEnum.OwnedCardInfoNewer, sortKeys.TopSortKey.Id);
            Assert.False(sortKeys.TopSortKey.ReverseOrder);
            Assert.Equal(new[] { Owned, OwnedOther, OwnedRare }, Sort(sortKeys));
        }
    }
}
