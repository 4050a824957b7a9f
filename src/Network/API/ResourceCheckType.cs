namespace Belretec.Network.API
{
    /// <summary>
    /// When a request checks the resource version: on the response (the default for GET), before
    /// sending (the default for POST), or not at all.
    /// </summary>
    public enum ResourceCheckType
    {
        NoCheck,
        ImmediatelyCheck,
        LateCheck,
    }
}
