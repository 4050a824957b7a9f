using Belretec.Card.UI.Title;
using Belretec.Home;

namespace Belretec.Card.UI.CardEntrance
{
    /// <summary>
    /// Screen settings for the card hub, opened as PlaneUIName.CardEntrance from home and the
    /// island.
    /// </summary>
    public class CardEntranceUIParameter : CardUIParameter
    {
        protected override string UIPath => uiDir + "CardEntranceUI";
        public override bool ShowsUserStatusUI => true;
        public override string TitleImagePath => TitleBarBuilder.CardEntrance;
    }
}
