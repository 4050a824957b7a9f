using System;
using Belretec.Shop.UI.Canvas;
using UnityEngine.SceneManagement;

namespace Belretec.Common.UI.UserStatus
{
    /// <summary>
    /// The action of a plus button on the status bar: it opens the shop of its treasure unless a
    /// screen has put its own action in place.
    /// </summary>
    public abstract class BasePlusButton
    {
        private Action<Scene, Action> action;

        protected BasePlusButton()
        {
            action = DefaultAction;
        }

        public abstract void DefaultAction(Scene scene, Action onClose);

        public void OverwriteAction(Action<Scene, Action> action)
        {
            this.action = action;
        }

        public void Action(Scene scene, Action onClose)
        {
            action.SafeCall(scene, onClose);
        }
    }

    public class GoldPlusButton : BasePlusButton
    {
        public override void DefaultAction(Scene scene, Action onClose)
        {
            ShopSingleCategoryShowcaseUI.OpenCanvasForGold(scene, onClose);
        }
    }

    /// <summary>
    /// The price is the amount of gems the player is short of; 0 opens the gem shop as it is.
    /// </summary>
    public class GemPlusButton : BasePlusButton
    {
        private readonly int price;

        public GemPlusButton(int price = 0)
        {
            this.price = price;
        }

        public override void DefaultAction(Scene scene, Action onClose)
        {
            ShopSingleCategoryShowcaseUI.OpenCanvasForGem(scene, price, onClose);
        }
    }

    public class RationPlusButton : BasePlusButton
    {
        public override void DefaultAction(Scene scene, Action onClose)
        {
            RationSupplyPopupUI.Open(scene, onClose: onClose);
        }
    }
}
