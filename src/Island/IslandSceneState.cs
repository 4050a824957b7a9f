/*
 * Lists island scene states as int constants grouped by tens: the 10s for home, the 20s for
 * editing, the 30s for peeking and 90 for hidden UI, with 0 meaning undefined.
 */
namespace Belretec.Island
{
    public class IslandSceneState
    {
        // たぶん、0か負の値が無難
        public const int Undefined = 0;

        public const int HomeBeginning = 10;
        public const int HomeNormal = 11;
        public const int HomeHolding = 12;
        public const int HomeLifting = 13;
        public const int HomePlacing = 14;
        public const int HomePicking = 15;

        public const int EditingNormal = 21;
        public const int EditingLifting = 22;
        public const int EditingPlacing = 23;

        public const int EditingTakingOut = 24;

        public const int PeekingFriend = 31;
        public const int PeekingSiege = 32;

        public const int HiddenUI = 90;
    }
}
