namespace Belretec.Constants
{
    /// <summary>
    /// The text colours of TextColorConst; the "Back" variants are for black or white grounds.
    /// </summary>
    public enum TextColorEnum
    {
        NormalBlack,
        NormalWhite,
        HighlightingBlackBack,
        HighlightingWhiteBack,
        ParameterDown,
        ParameterUpBlackBack,
        ParameterUpWhiteBack,
        Recovery,
        Damage,
        LightGreen,
        InPrexentBox,
    }
}
