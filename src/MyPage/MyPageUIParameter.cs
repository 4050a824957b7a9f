/*
 * Supplies the fixed settings for the MyPage plane UI: it shows the user status bar, names the
 * prefab resource path and the title image path, and gives the bright and dark background colors.
 */
using UnityEngine;
using Belretec.Common;
using Belretec.Common.UI;
using Belretec.Home;

namespace Belretec.MyPage
{
    public class MyPageUIParameter : PlaneUIParameter
    {
        #region 通常UIの設定

        public override bool ShowsUserStatusUI
        {
            get
            {
                return true;
            }
        }

        protected override string UIPath
        {
            // A resource path with no extension, under which the MyPage UI prefab is loaded.
            get { return "Prefabs/MyPage/MyPageUI"; }
        }

        public override Color32 BrightBackgroundColor
        {
            get { return new Color32(0xA6,0xBE,0xCB,0xFF); }
        }

        public override Color32 DarkBackgroundColor
        {
            get { return new Color32(0,0x39,0x48,0xFF); }
        }

        public override string TitleImagePath
        {
            get { return "Common/TitleBar/MyPage"; }
        }
        #endregion
    }
}
