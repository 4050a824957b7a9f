/*
 * Presentation settings for the deck select prefab when used for quests: the user status bar is
 * shown, the center cloth is hidden, and the deck selecting title bar is used.
 */
using Belretec.Home;
using UnityEngine;

namespace Belretec.BattleEntrance
{
    public class DeckSelectUIForQuestParameter :
        PlaneUIParameter
    {
        public override bool ShowsUserStatusUI
        {
            get { return true; }
        }

        protected override string UIPath
        {
            get { return "Prefabs/BattleEntrance/DeckSelectUI"; }
        }

        public override bool ShowsCenterCloth
        {
            get { return false; }
        }

        public override string TitleImagePath
        {
            get { return "Common/TitleBar/DeckSelecting"; }
        }
    }
}
