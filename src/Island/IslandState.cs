namespace Belretec.Island
{
    /// <summary>
    /// The island scene's states by the names their users give them; the values are those of
    /// IslandSceneState.
    /// </summary>
    public static class IslandState
    {
        public const int BeginningHome = IslandSceneState.HomeBeginning;
        public const int NormalHome = IslandSceneState.HomeNormal;
        public const int HoldingHome = IslandSceneState.HomeHolding;
        public const int LiftingHome = IslandSceneState.HomeLifting;
        public const int PlacingHome = IslandSceneState.HomePlacing;
        public const int PickingHome = IslandSceneState.HomePicking;

        // The tile command menu's names: a tile being moved is placed anew, then the island is back
        // at its top.
        public const int Moving = PlacingHome;
        public const int Top = NormalHome;

        public const int NormalEditing = IslandSceneState.EditingNormal;
        public const int LiftingEditing = IslandSceneState.EditingLifting;
        public const int PlacingEditing = IslandSceneState.EditingPlacing;
        public const int TakingOutEditing = IslandSceneState.EditingTakingOut;

        public const int PeekingFriend = IslandSceneState.PeekingFriend;
        public const int PeekingSiege = IslandSceneState.PeekingSiege;
    }

    /// <summary>
    /// States every scene root has: the shared child root's key, and the state with the UI hidden.
    /// </summary>
    public static class SceneState
    {
        public const int Common = IslandSceneState.Undefined;
        public const int HiddenUI = IslandSceneState.HiddenUI;
    }
}
