/*
 * Builds the sort keys for owned-card lists. CreateDefaultSortKeyList registers ten keys with the
 * PreservedSortKeys base, and SetFirstSettings chooses which of them are current for a given UI
 * id. The deck key's flaunt mode comes from the uiId held by the base.
 */
using Belretec.Common.Storage;
using Belretec.Common.Storage.Local;
using Belretec.Network.API.Models;

namespace Belretec.Common.UI.SortAndFilter
{
    /// <summary>
    /// OwnedCardList 用のソートキーのインスタンスを保持するクラス
    /// 追加する際には、
    /// CreateDefaultSortKeyList に AddDefaultSortKey を追加して
    /// Keyの実装を追加する。
    /// </summary>
    public class OwnedCardInfoSortKeys : PreservedSortKeys<OwnedCardInfo, SortKey<OwnedCardInfo>>
    {
        public OwnedCardInfoSortKeys(UIUsingSortAndFilter uiId) : base(uiId)
        {
        }

        protected override void CreateDefaultSortKeyList()
        {
            AddDefaultSortKey(new OwnedCardInfoSortKeyNewer());
            AddDefaultSortKey(new OwnedCardInfoSortKeyName());
            AddDefaultSortKey(new OwnedCardInfoSortKeyHero());
            AddDefaultSortKey(new OwnedCardInfoSortKeyLevel());
            AddDefaultSortKey(new OwnedCardInfoSortKeyHP());
            AddDefaultSortKey(new OwnedCardInfoSortKeyAttack());
            AddDefaultSortKey(new OwnedCardInfoSortKeySpeed());
            AddDefaultSortKey(new OwnedCardInfoSortKeySkillCost());
            AddDefaultSortKey(new OwnedCardInfoSortKeyRarity());
            // The deck key ranks against the flaunt cards only for DeckEditorFlaunt. Every other
            // UI ranks against the latest deck.
            AddDefaultSortKey(new OwnedCardInfoSortKeyDeck(uiId == UIUsingSortAndFilter.DeckEditorFlaunt));
        }

        protected override void SetFirstSettings(UIUsingSortAndFilter uiId)
        {
            // Keys are added with AddCurrentSortKey in the order listed, with the flag given per
            // UI.
            switch (uiId)
            {
                // CardSelector, Composition and DeckEditor share the same setup: Level, then
                // Rarity, each with true.
                case UIUsingSortAndFilter.CardSelector:
                    AddCurrentSortKey(SortKeyEnum.OwnedCardInfoLevel, true);
                    AddCurrentSortKey(SortKeyEnum.OwnedCardInfoRarity, true);
                    break;
                case UIUsingSortAndFilter.Composition:
                    AddCurrentSortKey(SortKeyEnum.OwnedCardInfoLevel, true);
                    AddCurrentSortKey(SortKeyEnum.OwnedCardInfoRarity, true);
                    break;
                case UIUsingSortAndFilter.DeckEditor:
                    AddCurrentSortKey(SortKeyEnum.OwnedCardInfoLevel, true);
                    AddCurrentSortKey(SortKeyEnum.OwnedCardInfoRarity, true);
                    break;
                case UIUsingSortAndFilter.OwnedCardList:
                    AddCurrentSortKey(SortKeyEnum.OwnedCardInfoNewer, false);
                    break;
                // Repatration reverses that pairing, putting Rarity before Level, and passes false
                // for both.
                case UIUsingSortAndFilter.Repatration:
                    AddCurrentSortKey(SortKeyEnum.OwnedCardInfoRarity, false);
                    AddCurrentSortKey(SortKeyEnum.OwnedCardInfoLevel, false);
                    break;
                // Any other id, DeckEditorFlaunt among them, gets no current key here.
                default:
                    break;
            }
        }
    }
}
