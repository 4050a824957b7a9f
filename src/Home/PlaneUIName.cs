namespace Belretec.Home
{
    /// <summary>
    /// Every screen of the home scene; PlaneParentUISwitcher.PlaneUIParameters maps each to its
    /// prefab. The first members keep the numbering of HelpUIName.
    /// </summary>
    public enum PlaneUIName
    {
        HomeEntrance = 1,
        LoginBonus,
        CardEntrance,
        Encyclopedia,
        OwnedCardList,
        Composition,
        Evolution,
        Repatration,
        DeckEditor,
        SelectFavorite,
        PrepartionVersus,
        PrepartionSiege,
        PrepartionQuest,
        Mission,
        PresentBox,
        MyPage,
        BattleLog,
        ShopShowcase,
        EtcetraMenu,
        UseItemSelect,
        UseItemTargetCard,
        BattleEntrance,
        DeckSelectForVersus,
        DeckSelectForVersusByCode,
        IslandHome,
        IslandEditing,
        IslandHidden,
        TileWarehouse,
        TileUpgrade,
        Summon,
        Quest,
        PrepartionVersusByCode,
        DeckSelectForQuest,
        IslandFriend,
        BattleEventEntrance,
        BattleEventRanking,
        BattleEventReward,
    }
}
