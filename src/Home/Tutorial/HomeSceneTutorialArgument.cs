/*
 * A home scene argument that also carries a FirstCaptain value for the tutorial; its constructors
 * pass straight through to the base class.
 */
using Belretec.Common.Enum;

namespace Belretec.Home.Tutorial
{
    public class HomeSceneTutorialArgument : HomeSceneArgument
    {
        public FirstCaptain firstCaptain;

        public HomeSceneTutorialArgument() { }

        public HomeSceneTutorialArgument(PlaneUIName uiName, object uiArg = null) : base(uiName, uiArg) { }

        public HomeSceneTutorialArgument(PlaneUIDecider uiDecider) : base(uiDecider) { }
    }
}
