namespace Belretec.Shop.Repository
{
    /// <summary>
    /// Which purchase path ShopPurchasePopupController.Buy takes for a product.
    /// </summary>
    public enum ShopProductAPIType
    {
        GameResource,
        ExtendOwnedCardsMax,
        RealMoney
    }
}
