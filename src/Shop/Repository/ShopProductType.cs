namespace Belretec.Shop.Repository
{
    /// <summary>
    /// What a showcase product gives, as ShopProductTreasureModel classifies it.
    /// </summary>
    public enum ShopProductType
    {
        Card,
        Island,
        Item,
        Gold,
        Gem,
        Ration,
        Set,
        ExtendMaxOwnedCardsLimit
    }
}
