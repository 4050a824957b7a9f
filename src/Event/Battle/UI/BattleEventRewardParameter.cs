using Belretec.Home;
using UnityEngine;

namespace Belretec.Event.Battle.UI
{
    /// <summary>
    /// Static settings for the reward list screen of a battle event, in the colours of the
    /// entrance and ranking screens, with the user status bar hidden.
    /// </summary>
    public class BattleEventRewardParameter : PlaneUIParameter
    {
        protected override string UIPath
        {
            get { return "Prefabs/Event/Battle/BattleEventRewardUI"; }
        }

        public override bool ShowsUserStatusUI
        {
            get { return false; }
        }

        public override Color32 BrightBackgroundColor
        {
            get { return new Color32(191, 173, 123, 255); }
        }

        public override Color32 DarkBackgroundColor
        {
            get { return new Color32(85, 71, 58, 255); }
        }

        public override string TitleImagePath
        {
            get { return "Common/TitleBar/EventReward"; }
        }
    }
}
