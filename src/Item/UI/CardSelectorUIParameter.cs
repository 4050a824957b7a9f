/*
 * Settings the plane parent reads when it opens the card selector: the canvas prefab path, fixed
 * bright and dark background colors, the title image path and subtitle text, and flags that hide
 * the user status UI and the center cloth.
 */
using Belretec.Common.UI;
using Belretec.Home;
using UnityEngine;

namespace Belretec.Item.UI
{
    public class CardSelectorUIParameter : PlaneUIParameter
    {
        public override bool ShowsUserStatusUI => false;
        protected override string UIPath => "Prefabs/UseItem/Canvas/CardSelectorUI";

        public override Color32 BrightBackgroundColor => new Color32(175, 123, 80, 255);
        public override Color32 DarkBackgroundColor => new Color32(91, 58, 38, 255);
        public override bool ShowsCenterCloth => false;
        public override string TitleImagePath => "Common/TitleBar/Item";
        public override string SubTitleString => "対象の武将を選択してください";
    }
}
