/*
 * Presentation settings for the same deck select prefab, with the same status bar, cloth and title
 * settings as the quest variant. It also gives its own bright and dark background colours and
 * background file name.
 */
using Belretec.Home;
using UnityEngine;

namespace Belretec.BattleEntrance
{
    public class DeckSelectUIParameter :
        PlaneUIParameter
    {
        public override bool ShowsUserStatusUI
        {
            get { return true; }
        }

        protected override string UIPath
        {
            get { return "Prefabs/BattleEntrance/DeckSelectUI"; }
        }

        /// <summary>
        /// Both colours use alpha 0xFF, so they are fully opaque.
        /// </summary>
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
            get { return "Common/TitleBar/DeckSelecting"; }
        }
    }
}
