/*
 * Abstract base for the behaviour of each summon entrance state, so the entrance can route play,
 * close, back and home input to whichever state object is current. Subclasses call ShowConfirm to
 * open the shared confirm window and HideConfirm to close it. HideConfirm reports whether anything
 * was open, which lets Close and back spend one press on dismissing the dialog. The chosen
 * GachaModel lives in a static field shared by every subclass instance. It is written when the
 * player accepts the confirm dialog and read by the result state afterwards.
 */
using Belretec.Home;
using Belretec.Shop;
using Belretec.Shop.Repository;
using Belretec.Shop.UI.Canvas;
using Belretec.Summon.UI.Models;
using Elrezo;
using UnityEngine;

namespace Belretec.Summon.UI.Entrance
{
    public abstract class SummonEntranceChildRoot : MonoBehaviour
    {
        /// <summary>
        /// Per-instance flag, written only by ShowConfirm and HideConfirm, so each state tracks its
        /// own dialog.
        /// </summary>
        bool isShowingConfirm;

        protected bool IsShowingConfirm {
            get { return isShowingConfirm; }
            private set { isShowingConfirm = value; }
        }

        // 現在選択中の召喚ビルのモデル
        static GachaModel gachaModel;
        /// <summary>
        /// Returns the static model last stored by SetGachaModel, which is null until one is set.
        /// </summary>
        protected static GachaModel GachaModel()
        {
            return gachaModel;
        }

        public static void SetGachaModel(GachaModel gm)
        {
            gachaModel = gm;
        }

        public abstract void OnChangeState(SummonEntranceRoot root);
        public abstract void PlayGacha(GachaModel gachaModel);
        public abstract void Close();
        public abstract void ClickBackButton();
        public abstract void ClickHomeButton();

        protected void ShowConfirm(SummonEntranceRoot root, GachaModel gachaModel)
        {
            IsShowingConfirm = true;
            root.confirmWindowUI.ShowWindow(
                gachaModel: gachaModel,
                onOK: () =>
                {
                    // The model is stored before ChangeState so that a state reading GachaModel()
                    // while it is being entered sees this selection.
                    SetGachaModel(gachaModel);
                    SummonEntranceRoot.Instance.ChangeState(SummonEntranceState.Summoning);
                    HideConfirm(root);
                },
                onCancel: () =>
                {
                    HideConfirm(root);
                },
                onBuyGem: () =>
                {
                    // Passes the gacha cost so the gem shop can be opened against the amount
                    // required.
                    ShopSingleCategoryShowcaseUI.OpenCanvasForGem(gameObject.scene,  gachaModel.cost);
                },
                onBuyGold: () =>
                {
                    ShopSingleCategoryShowcaseUI.OpenCanvasForGold(gameObject.scene);
                },
                onGoShop: (model) =>
                {
                    // A non-null model opens a purchase confirmation for that item, and null sends
                    // the player to the shop showcase screen instead.
                    if (model != null)
                    {
                        var controller = ShopPurchasePopupController.GetInstance(gameObject.scene);
                        controller.OpenConfirmation(model);
                    }
                    else
                    {
                        PlaneParentUIRoot.TransitionAndOpenUI(PlaneUIName.ShopShowcase, gameObject.scene);
                    }
                }
            );
        }

        /// <summary>
        /// Returns true only when the dialog was open and has just been hidden, and false with no
        /// effect otherwise.
        /// </summary>
        protected bool HideConfirm(SummonEntranceRoot root)
        {
            if (IsShowingConfirm)
            {
                IsShowingConfirm = false;
                root.confirmWindowUI.HideWindow();
                return true;
            }
            return false;
        }
    }
}
