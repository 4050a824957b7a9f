namespace Belretec.Network.API.Models
{
    /// <summary>
    /// How the client's island agrees with the owned tiles, items and status the server sent.
    /// </summary>
    public enum IntegrityCheckResult
    {
        NoCollision,
        LightCollision,
        FatalCollision,
    }
}
