/*
 * Settings for the owned card list screen: the prefab path, hiding the user status UI, the two
 * background colors, the title image path and the subtitle text.
 */
using Belretec.Common.Storage;
using Belretec.Home;
using UnityEngine;

namespace Belretec.Card.UI.OwnedCardList
{
    public class OwnedCardListUIParameter : CardUIParameter
    {
        protected override string UIPath => "Prefabs/Card/UI/OwnedCardListUI";
        
        public override bool ShowsUserStatusUI { get { return false; } }
        public override Color32 BrightBackgroundColor { get { return new Color32(178, 130, 130, 255); } }
        public override Color32 DarkBackgroundColor { get { return new Color32(58, 17, 15, 255); } }
        public override string TitleImagePath { get { return "Common/TitleBar/OwnedCardList"; } }
        public override string SubTitleString { get { return "タップすると詳細が見られます"; } }
    }
}
