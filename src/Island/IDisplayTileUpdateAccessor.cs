namespace Belretec.Island
{
    /// <summary>
    /// How DisplayTileRepository reaches a displayed tile: Check asks it to look at its state again,
    /// Exit removes it from the island.
    /// </summary>
    public interface IDisplayTileUpdateAccessor
    {
        void Check();

        void Exit();
    }
}
