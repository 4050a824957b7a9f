/*
 * Settings for the battle event entrance plane UI: its prefab path, a hidden user status bar,
 * fixed opaque bright and dark background colors, and the title bar image path.
 */
using Belretec.Common;
using Belretec.Common.Cache;
using Belretec.Common.UI;
using Belretec.Home;
using UnityEngine;

namespace Belretec.Event.Battle.UI
{
    public class BattleEventEntranceParameter : PlaneUIParameter
    {
        override protected string UIPath
        {
            get { return "Prefabs/Event/Battle/BattleEventEntranceUI"; }
        }

        public override bool ShowsUserStatusUI
        {
            get { return false; }
        }

        public override Color32 BrightBackgroundColor
        {
            // The colors are RGBA bytes, and an alpha of 255 makes them fully opaque.
            get { return new Color32(191, 173, 123, 255); }
        }

        public override Color32 DarkBackgroundColor
        {
            get { return new Color32(85, 71, 58, 255); }
        }

        public override string TitleImagePath
        {
            get { return "Common/TitleBar/EventEntrance"; }
        }
    }
}
