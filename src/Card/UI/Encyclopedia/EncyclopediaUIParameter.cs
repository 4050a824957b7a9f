/*
 * Supplies fixed display settings for the encyclopedia card screen as constant getter overrides of
 * CardUIParameter: the prefab path to load, a hidden user status bar, two background colours, a
 * title image path and a Japanese subtitle string.
 */
using UnityEngine;
using Belretec.Common.UI.Input;

namespace Belretec.Card.UI.Encyclopedia
{
    public class EncyclopediaUIParameter : global::Belretec.Home.CardUIParameter
    {
        protected override string UIPath
        {
            get { return "Prefabs/Card/UI/EncyclopediaUI";}
        }

        public override bool ShowsUserStatusUI { get { return false; } }

        public override Color32 BrightBackgroundColor { get { return new Color32(0x84, 0x88, 0x7a, 0xff); } }
        public override Color32 DarkBackgroundColor { get { return new Color32(0x0e, 0x1d, 0x08, 0xff); } }

        public override string TitleImagePath { get { return "Common/TitleBar/Encyclopedia"; } }
        public override string SubTitleString { get { return "所持武将の図鑑をみることができます"; } }
    }
}
