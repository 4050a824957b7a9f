namespace Belretec.Payment
{
    /// <summary>
    /// State of a store transaction in the local purchase history; NotFinished ones are sent to
    /// the server again.
    /// </summary>
    public enum PurchaseState
    {
        NotFinished,
        Finished,
        Failed
    }
}
