// Stand-in for Prime31's GooglePurchase: a store purchase receipt, as the GoogleIAB stand-in hands it on.
namespace Prime31
{
    public class GooglePurchase
    {
        public enum GooglePurchaseState
        {
            Purchased,
            Canceled,
            Refunded
        }

        public string packageName { get; set; }
        public string orderId { get; set; }
        public string productId { get; set; }
        public string developerPayload { get; set; }
        public string type { get; set; }
        public long purchaseTime { get; set; }
        public GooglePurchaseState purchaseState { get; set; }
        public string purchaseToken { get; set; }
        public string signature { get; set; }
        public string originalJson { get; set; }

        public override string ToString()
        {
            return string.Format("<GooglePurchase> packageName: {0}, orderId: {1}, productId: {2}, developerPayload: {3}, purchaseToken: {4}, purchaseState: {5}",
                packageName, orderId, productId, developerPayload, purchaseToken, purchaseState);
        }
    }
}
