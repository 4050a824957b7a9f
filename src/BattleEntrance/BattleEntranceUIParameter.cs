/*
 * Gives the plane UI framework fixed display settings for the battle entrance screen: the resource
 * path of its prefab, the background image name, the title bar image, the subtitle text, and the
 * bright and dark background colours. Every value is a constant override, so the screen always
 * shows the user status UI and never shows the center cloth.
 */
using Belretec.Common;
using Belretec.Common.Cache;
using Belretec.Home;
using Belretec.Network.API.Models.Responses;
using JetBrains.Annotations;
using UnityEngine;

namespace Belretec.BattleEntrance
{
    [UsedImplicitly]
    public class BattleEntranceUIParameter : PlaneUIParameter
    {
        public override bool ShowsUserStatusUI
        {
            get { return true; }
        }

        protected override string UIPath
        {
            get { return "Prefabs/BattleEntrance/BattleEntranceUI"; }
        }

        public override Color32 BrightBackgroundColor
        {
            get { return new Color32(0xAF, 0x7B, 0x50, 0xFF); }
        }

        public override Color32 DarkBackgroundColor
        {
            get { return new Color32(0x5B, 0x3A, 0x26, 0xFF); }
        }

        public override bool ShowsCenterCloth
        {
            get { return false; }
        }

        protected override string BackgroundFileName
        {
            get { return "BgBattleFront"; }
        }

        public override string TitleImagePath
        {
            get { return "Common/TitleBar/BattleEntrance"; }
        }

        public override string SubTitleString
        {
            get { return "バトルを行うことができます"; }
        }
    }
}
