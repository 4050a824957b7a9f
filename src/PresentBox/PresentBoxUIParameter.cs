/*
 * Fixed settings for opening the present box as a plane UI. They give the prefab resource path, no
 * user status bar, two fixed background colours, the title bar image path and a subtitle string.
 */
using UnityEngine;

using Belretec.Home;

namespace Belretec.PresentBox {
    public class PresentBoxUIParameter : PlaneUIParameter {
        protected override string UIPath { get { return "Prefabs/PresentBox/PresentBoxUI"; } }
        public override bool ShowsUserStatusUI { get { return false; } }
        public override Color32 BrightBackgroundColor { get { return new Color32(191, 173, 123, byte.MaxValue); } }
        public override Color32 DarkBackgroundColor { get { return new Color32(85, 71, 58, byte.MaxValue); } }
        public override string TitleImagePath { get { return "Common/TitleBar/PresentBox"; } }
        public override string SubTitleString { get { return "プレゼントを受け取れます"; } }
    }
}
