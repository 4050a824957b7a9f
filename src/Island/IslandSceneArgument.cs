/*
 * Carries the scene mode and the island owner's user id; the parameterless constructor is private,
 * so outside callers supply both together.
 */
namespace Belretec.Island
{
    public class IslandSceneArgument
    {
        public IslandSceneMode mode;
        public long ownerUserId;

        private IslandSceneArgument() { }

        public IslandSceneArgument(IslandSceneMode mode, long islandOwnerId)
        {
            this.mode = mode;
            ownerUserId = islandOwnerId;
        }
    }
}
