namespace Belretec.Island
{
    /// <summary>
    /// Reactions to a tap; the values are the card demeanor's action ids (0 is the empty motion).
    /// </summary>
    public enum TappedMotion
    {
        GazeAndDash = 1,
        GazeOnly = 2,
        WaveHand = 3,
    }
}
