namespace Belretec.Common.Enum
{
    public static class PortraitStateExtensions
    {
        /// <summary>
        /// Whether the hero speaks in this scene, and so stands in front of the student.
        /// </summary>
        public static bool IsHeroTalking(this PortraitState state)
        {
            return state == PortraitState.HeroTaking || state == PortraitState.BothTalking || state == PortraitState.HeroOnly;
        }

        /// <summary>
        /// Whether no portrait is shown in this scene.
        /// </summary>
        public static bool IsHiding(this PortraitState state)
        {
            return state == PortraitState.None || state == PortraitState.NoneButTalking;
        }
    }
}
