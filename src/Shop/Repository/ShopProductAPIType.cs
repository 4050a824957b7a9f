namespace Belretec.Shop.Repository
{
    /// <summary>
    /// Which purchase path ShopPurchasePopupController.Buy takes for a product.
    /// </summary>
    public enum ShopProductAPIType
    {
        GameResource,
        /// <summary>
        /// A product bought with the game's own currency: GameResource under the name the server's
        /// goods are read by.
        /// </summary>
        Buy = GameResource,
        ExtendOwnedCardsMax,
        RealMoney
    }
}
