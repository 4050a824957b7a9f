/*
 * Base for the mission screen's child states: the back button returns to the home UI, while the
 * filter, reward and per-update hooks are empty, so a state that does not override one ignores
 * that input.
 */
using Belretec.Common.UI;
using Belretec.Home;
using UnityEngine;

namespace Belretec.Mission
{
    public class MissionUIChildRoot : UIPrefabChildRoot
    {
        public override void ClickBackButton()
        {
            PlaneParentUIRoot.TransitionAndOpenHomeUI(gameObject.scene);
        }

        public virtual void ClickSelectStatusButton(SelectingMissionStatus status)
        {
        }

        public virtual void ClickSelectFrequencyButton(SelectingMissionFrequency frequency)
        {
        }

        public virtual void ClickGetRewardButton(long missionStatusId)
        {
        }

        public virtual void ClickGetRewardsOnPageButton()
        {
        }

        public virtual void UpdateByRoot()
        {
        }
    }
}
