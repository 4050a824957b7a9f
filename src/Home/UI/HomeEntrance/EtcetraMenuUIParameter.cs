/*
 * Supplies the fixed settings that the plane UI host reads to show the etcetera menu entrance.
 * These are the prefab path to load, bright and dark background colors, the background file name,
 * the title bar image and the subtitle. It also sets flags that turn on the user status UI and the
 * center cloth and allow going back on a tap of the block cover. Every value is a constant.
 */
using Belretec.Home;
using UnityEngine;

namespace Belretec.Home.UI.HomeEntrance
{
    public class EtcetraMenuUIParameter : PlaneUIParameter
    {
        public override bool ShowsUserStatusUI
        {
            get
            {
                return true;
            }
        }

        protected override string UIPath
        {
            get
            {
                // Same prefab path that EtceteraMenuEntranceUI.Open passes to the canvas stack.
                return "Prefabs/Island/UI/EtceteraMenuEntranceUI";
            }
        }

        public override Color32 BrightBackgroundColor
        {
            get
            {
                return new Color32(0xAF, 0x7B, 0x50, 0xFF);
            }
        }
        public override Color32 DarkBackgroundColor
        {
            get
            {
                return new Color32(0x5B, 0x3A, 0x26, 0xFF);
            }
        }
        protected override string BackgroundFileName
        {
            get
            {
                return "HomeBackground";
            }
        }
        public override bool ShowsCenterCloth
        {
            get
            {
                return true;
            }
        }
        public override bool CanBackWhenTapBlockCover
        {
            get
            {
                return true;
            }
        }
        public override string TitleImagePath
        {
            get
            {
                return "Common/TitleBar/Etcetera";
            }
        }
        public override string SubTitleString
        {
            get
            {
                return "その他の操作を選択できます";
            }
        }
    }
}
