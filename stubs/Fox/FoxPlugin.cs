// Stand-in for the FoxPlugin ad-tracking plug-in (FoxPlugin): accepts every call and sends nothing.
public static class FoxPlugin
{
    public static void sendConversion(string url)
    {
    }

    public static void sendStartSession()
    {
    }

    public static void sendLtv(int ltvId)
    {
    }

    public static void addParameter(string name, string value)
    {
    }

    public static void sendEventPurchase(string eventName, string action, string label, string orderId, string sku, string itemName, double price, int quantity, string currency)
    {
    }
}
