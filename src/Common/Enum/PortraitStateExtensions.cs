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
    }
}
