/*
 * Supplies fixed settings for the evolution card screen: its prefab path, a visible user status
 * bar, two background colours, the title image path that EvolutionConfirmWindow also opens, and a
 * Japanese subtitle.
 */
using UnityEngine;

namespace Belretec.Card.UI.Evolution
{
    public class EvolutionUIParameter : global::Belretec.Home.CardUIParameter
    {
        protected override string UIPath
        {
            get { return "Prefabs/Card/UI/EvolutionUI";}
        }

        public override bool ShowsUserStatusUI { get { return true; } }

        public override Color32 BrightBackgroundColor { get { return new Color32(0x7A, 0x94, 0x93, 0xff); } }
        public override Color32 DarkBackgroundColor { get { return new Color32(0x0B, 0x20, 0x21, 0xff); } }

        public override string TitleImagePath { get { return "Common/TitleBar/Evolution"; } }
        public override string SubTitleString { get { return "武将を覚醒させることができます"; } }

    }
}
