using Belretec.Common.Storage;

namespace Belretec.Common.UI.PartsBuilder
{
    /// <summary>
    /// A whole card that shows the card's full picture in its rarity frame.
    /// </summary>
    public class FullWholeCardBuilder : CardImageBuilder
    {
        protected override string NoBrowsableCardPath
        {
            get { return CardData.noBrowsableCardDetailPath; }
        }

        protected override string GetCardImagePath(CardData cardData)
        {
            return cardData.CardFullImagePath;
        }

        protected override string GetFrameImagePath(RarityData rarityData)
        {
            return rarityData.CardFrameDetailPrefabPath;
        }
    }
}
