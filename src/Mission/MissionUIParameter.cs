/*
 * Describes the mission screen to the plane UI: the prefab path to load, no user status bar, its
 * bright and dark background colors, the title bar image and the subtitle text.
 */
using Belretec.Common.UI;
using UnityEngine;

namespace Belretec.Mission
{
    public class MissionUIParameter : Belretec.Home.PlaneUIParameter
    {
        protected override string UIPath { get { return "Prefabs/Mission/MissionUI"; } }
        public override bool ShowsUserStatusUI { get { return false; } }
        /// <summary>
        /// Both background colors are fully opaque, with alpha 0xFF.
        /// </summary>
        public override Color32 BrightBackgroundColor { get { return new Color32(0xBF, 0xAD, 0x7B, 0xFF); } }
        public override Color32 DarkBackgroundColor { get { return new Color32(0x55, 0x47, 0x3A, 0xFF); } }
        public override string TitleImagePath { get { return "Common/TitleBar/Mission"; } }
        public override string SubTitleString { get { return "任務を遂行して報酬を受け取ります"; } }
    }
}
