// Stand-in for Prime31's GoogleSkuInfo: one product listed in the store.
namespace Prime31
{
    public class GoogleSkuInfo
    {
        public string title { get; set; }
        public string price { get; set; }
        public string type { get; set; }
        public string description { get; set; }
        public string productId { get; set; }

        public override string ToString()
        {
            return string.Format("<GoogleSkuInfo> title: {0}, price: {1}, productId: {2}", title, price, productId);
        }
    }
}
