/*
 * Carries the starting category for ShopShowcaseUI, which reads it in Start, and describes the
 * shop plane: its prefab path, user status bar, background colours, title image and subtitle.
 */
using UnityEngine;

namespace Belretec.Shop.UI.Canvas
{
    public class ShopShowcaseUIArgument
    {
        public ShopShowcaseUIArgument(Common.Enum.ShopShowCaseType category)
        {
            this.Category = category;
        }

        /// <summary>
        /// カテゴリID
        /// </summary>
        public Common.Enum.ShopShowCaseType Category { get; private set; }
    }

    public class ShopShowcaseUIParameter : Belretec.Home.PlaneUIParameter
    {
        /// <summary>
        /// Returning true keeps the user status UI shown on this plane.
        /// </summary>
        public override bool ShowsUserStatusUI { get { return true; } }
        protected override string UIPath { get { return "Prefabs/Shop/Canvas/ShopShowcaseUI"; } }

        public override Color32 BrightBackgroundColor { get { return new Color32(175, 123, 80, 255); } }

        public override Color32 DarkBackgroundColor { get { return new Color32(91, 58, 38, 255); } }

        public override string TitleImagePath { get { return "Common/TitleBar/Shop"; } }

        public override string SubTitleString { get { return "資源やアイテムを購入することができます"; } }
    }
}
