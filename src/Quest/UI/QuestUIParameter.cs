/*
 * Configures the quest home screen UI: the prefab path, no block cover, user status shown, the
 * loading screen left open, and a title image chosen by quest mode.
 */
using Belretec.Common.Enum;
using Belretec.Home;

namespace Belretec.Quest.UI
{
    public class QuestUIParameter : PlaneUIParameter
    {
        private static readonly string stageAreaSelectUIPrefabPath = "Prefabs/Quest/Canvas/QuestHomeUI";
        public override bool IsBlockCoverEnabled => false;

        public override bool ShowsUserStatusUI => true;

        protected override string UIPath => stageAreaSelectUIPrefabPath;

        const string normalTitlePath = "Common/TitleBar/Quest";
        const string weekdayTitlePath = "Common/TitleBar/WeekdayQuest";
        /// <summary>
        /// Reads the mode from the scene singleton on each access. Weekday mode gives the weekday
        /// title, and any other mode gives the normal one.
        /// </summary>
        public override string TitleImagePath =>
            Common.OneSceneSingletonMonoBehaviour<StageStateMonoBehaviour<StageUIRoot>>.Instance.Mode == QuestMode.Weekday ? weekdayTitlePath : normalTitlePath;

        public override bool ShouldCloseLoadingScreen => false;
    }
}
