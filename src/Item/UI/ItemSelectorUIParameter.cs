/*
 * Describes how the plane UI shows the item selection screen: the prefab to load, with the user
 * status bar, without the center cloth, its title image and subtitle, and its bright and dark
 * background colours.
 */
using Belretec.Item.UI.ItemSelector;
using Belretec.Home;
using UnityEngine;
using Belretec.Constants;

namespace Belretec.Item.UI
{
    public class ItemSelectorUIParameter : PlaneUIParameter
    {

        public override bool ShowsUserStatusUI { get => true; }

        protected override string UIPath => "Prefabs/UseItem/Canvas/ItemSelectorUI";

        public override Color32 BrightBackgroundColor { get => new Color32(0xAF, 0x7B, 0x50, 255); }
        public override Color32 DarkBackgroundColor { get => new Color32(0x5B, 0x3A, 0x26, 255); }

        public override bool ShowsCenterCloth { get => false; }
        public override string TitleImagePath { get => "Common/TitleBar/Item"; }
        public override string SubTitleString => "所持しているアイテムを確認することができます";
    }
}
