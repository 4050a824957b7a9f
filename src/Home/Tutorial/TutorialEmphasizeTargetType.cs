namespace Belretec.Home.Tutorial
{
    /// <summary>
    /// Names the element of a home screen that a tutorial step points at; set on its
    /// TutorialEmphasizeTarget.
    /// </summary>
    public enum TutorialEmphasizeTargetType
    {
        CardMenu,
        CompositionMenu,
        CompositionTargetScroll,
        CompositionTargetDetail,
        CompositionConsumeScroll,
        CompositionAutoSelect,
        CompositionDecide,
        CompositionOk,
        PowerUpResultOk,
        Back,
        EvolutionMenu,
        EvolutionTargetScroll,
        EvolutionTargetDetail,
        EvolutionGauge,
        EvolutionDecide,
        EvolutionOk,
    }
}
