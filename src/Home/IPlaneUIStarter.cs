namespace Belretec.Home
{
    /// <summary>
    /// The part of a plane screen that builds its contents; the screen's switch opens it only once
    /// IsPrepared turns true.
    /// </summary>
    public interface IPlaneUIStarter
    {
        bool IsPrepared { get; }
    }
}
