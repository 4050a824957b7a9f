/*
 * Supplies the deck editor screen's prefab path, title image path and two background colours, and
 * hides the user status UI. Subclasses can replace the prefab path.
 */
using Belretec.Common;
using Belretec.Common.UI;
using Belretec.Home;
using Belretec.Network.API.Models;
using Elrezo;
using UnityEngine;

namespace Belretec.Card.UI.DeckEditor
{
    public class DeckEditorUIParameter : CardUIParameter
    {
        protected override string UIPath => "Prefabs/Card/UI/DeckEditorNormalUI";

        public override bool ShowsUserStatusUI => false;

        public override Color32 BrightBackgroundColor => new Color32(0xA5, 0x79, 0x56, 0xFF);

        public override Color32 DarkBackgroundColor => new Color32(0x2E, 0x1C, 0x0E, 0xFF);

        public override string TitleImagePath => "Common/TitleBar/DeckEditor";
    }
}
