namespace Belretec.Tutorial
{
    /// <summary>
    /// The steps of the first-run tutorial, stored as their number. Preload assets are needed
    /// before ResourceCheck (below 70), tutorial assets only after the opening (above 10).
    /// </summary>
    public enum TutorialState
    {
        None = 0,
        Preload = 1,
        TutorialOpening = 10,
        InputName = 20,
        TutorialAwaking = 30,
        SelectFirstCaptain = 40,
        TutorialSummon = 50,
        TutorialBattle = 60,
        TutorialComposition = 65,
        ActionHowToComposit2 = 66,
        ResourceCheck = 70,
        CreateUser = 80,
        /// <summary>
        /// Stored by TutorialStatusStorage.UpdateStateCompleted once the tutorial has ended.
        /// </summary>
        Completed = 999999,
    }
}
