namespace Belretec.Tutorial
{
    /// <summary>
    /// Which guide a GuidePointer shows; the value is handed to its Animator as "GuideType".
    /// </summary>
    public enum GuidePointerType
    {
        TouchCardMenu,
        TouchCompositionMenu,
        TouchCompositionTarget,
        TouchCompositionAutoSelect,
        TouchCompositionDecideConsumes,
        TouchCompositionOk,
        TouchPowerUpOk,
        TouchBackButton,
        TouchEvolutionMenu,
        TouchEvolutionTarget,
        TouchEvolutionGauge,
        TouchEvolutionStar,
        TouchEvolutionDecide,
        TouchEvolutionOk,
    }
}
