namespace Belretec.Island
{
    /// <summary>
    /// Whose island the scene shows: the player's own, a friend's or a siege target's.
    /// </summary>
    public enum IslandSceneMode
    {
        Home,
        Friend,
        Siege,
    }
}
