namespace Belretec.Island.Marionettes
{
    /// <summary>
    /// How a marionette moves; the values are the card demeanor's action ids.
    /// </summary>
    public enum MovingPattern
    {
        Walk = 1,
        Run = 2,
        Jump = 3,
    }
}
