/*
 * Supplies constant settings for the battle event ranking plane UI: the prefab resource path, a
 * hidden user status UI, bright and dark background colors, the title bar image path and the
 * subtitle text.
 */
using Belretec.Home;
using UnityEngine;

namespace Belretec.Event.Battle.UI
{
    public class BattleEventRankingParameter : PlaneUIParameter
    {
        protected override string UIPath
        {
            get
            {
                return "Prefabs/Event/Battle/BattleEventRankingUI";
            }
        }

        public override bool ShowsUserStatusUI
        {
            get
            {
                return false;
            }
        }

        public override Color32 BrightBackgroundColor
        {
            get
            {
                // Color32 channels run from 0 to 255, and both background colors use 255 alpha, so
                // they are fully opaque.
                return new Color32(191, 173, 123, 255);
            }
        }

        public override Color32 DarkBackgroundColor
        {
            get
            {
                return new Color32(85, 71, 58, 255);
            }
        }

        public override string TitleImagePath
        {
            get
            {
                return "Common/TitleBar/EventRanking";
            }
        }

        public override string SubTitleString
        {
            get
            {
                return "イベントポイントのランキング上位を確認できます";
            }
        }
    }
}
