/*
 * Configures the tile information screen per entry point. The base class gives a close-only view
 * with selling and withdrawing disabled, and subclasses override the mode, title, message, button
 * availability and click handlers. TileInformationUIRoot keeps one caller and routes close, sell
 * and withdraw through it with the owned-tile id and canvas, so each handler decides when the
 * canvas hides. The command variant enables selling and withdrawing. The upgrade-result variant
 * shows a message and, on close, offers the warehouse if the tile is not displayed.
 */
using Belretec.Common.UI;
using Belretec.Island.UI.TileCommand;
using UnityEngine;

namespace Belretec.Island.UI.TileInformation
{
    /// <summary>
    /// Phone UIを開いたボタンの名前などを持つ。
    /// </summary>
    public class TileInformationUICaller
    {
        public TileInformationUICaller(long ownedTileId)
        {
            OwnedTileId = ownedTileId;
        }

        /// <summary>
        /// Fixed at construction and read by the root for every action, while the handlers receive
        /// it again as argOwnedTileId.
        /// </summary>
        public long OwnedTileId { get; private set; }

        /// <summary>
        /// UI全体の動作を決定する。
        /// </summary>
        public virtual TileInformationUIMode Mode
        {
            get { return TileInformationUIMode.CloseOnly; }
        }

        /// <summary>
        /// タイトル
        /// </summary>
        public virtual string Title
        {
            get { return "島詳細"; }
        }

        /// <summary>
        /// Mode.MessageOnly時に表示する
        /// </summary>
        public virtual bool ShowsMessage
        {
            // The base and command variants return false, and only the upgrade-result variant
            // turns the message on.
            get { return false; }
        }

        /// <summary>
        /// Mode.MessageOnly時に表示するテキスト
        /// </summary>
        public virtual string Message
        {
            get { return string.Empty; }
        }

        /// <summary>
        /// 閉じるボタンクリック時
        /// </summary>
        /// <param name="argOwnedTileId"></param>
        /// <param name="uiCanvas"></param>
        public virtual void OnClose(long argOwnedTileId, TileInformationUICanvas uiCanvas)
        {
            // The default close hides the canvas with no follow-up step.
            uiCanvas.Hide();
        }

        /// <summary>
        /// 売却ボタンクリック時
        /// </summary>
        /// <param name="argOwnedTileId"></param>
        /// <param name="uiCanvas"></param>
        public virtual void ClickSellTileButton(long argOwnedTileId, TileInformationUICanvas uiCanvas)
        {
        }

        /// <summary>
        /// 倉庫に収めるボタンクリック時
        /// </summary>
        /// <param name="argOwnedTileId"></param>
        /// <param name="uiCanvas"></param>
        public virtual void ClickWithdrawTileButton(long argOwnedTileId, TileInformationUICanvas uiCanvas)
        {
        }

        /// <summary>
        /// 売却ボタンが押下可能か
        /// </summary>
        public virtual bool CanSell
        {
            get { return false; }
        }

        /// <summary>
        /// 倉庫に収めるボタンが押下可能か
        /// </summary>
        public virtual bool CanWithdraw
        {
            get { return false; }
        }
    }

    /// <summary>
    /// TileCommandBehaviourから呼ばれた時用
    /// </summary>
    public class TileInformationUICallerFromTileCommand : TileInformationUICaller
    {
        public TileInformationUICallerFromTileCommand(long ownedTileId) : base(ownedTileId)
        {
        }

        public override TileInformationUIMode Mode
        {
            // SellOrPlace is the mode that WithdrawTileButton checks before showing itself.
            get { return TileInformationUIMode.SellOrPlace; }
        }


        public override void ClickSellTileButton(long argOwnedTileId, TileInformationUICanvas uiCanvas)
        {
            // The sale runs through TileCommandSell in the canvas's scene, and the canvas hides
            // only in the completion callback.
            TileCommandSell.Sell(argOwnedTileId, uiCanvas.gameObject.scene,
                () => { uiCanvas.Hide(); });
        }

        public override void ClickWithdrawTileButton(long argOwnedTileId, TileInformationUICanvas uiCanvas)
        {
            // The canvas hides only from the callback handed to TileCommandWithdrawal.Withdraw.
            TileCommandWithdrawal.Withdraw(argOwnedTileId, () => { uiCanvas.Hide(); });
        }

        /// <summary>
        /// 売却ボタンが押下可能か
        /// </summary>
        public override bool CanSell
        {
            get
            {
                // Both a tile missing from the repository and a locked tile give false. For
                // example, an unlocked tile enables the sell button, while a locked or unknown one
                // disables it.
                return ClientTileRepository.Instance.Get(OwnedTileId)
                    .Map(clientTile => !clientTile.IsLocked)
                    .GetOrElse(false);
            }
        }

        /// <summary>
        /// 倉庫に収めるボタンが押下可能か
        /// </summary>
        public override bool CanWithdraw
        {
            // Withdrawal is offered unconditionally in this variant, and WithdrawTileButton
            // re-reads this value on each change to the tile.
            get { return true; }
        }
    }

    /// <summary>
    /// 鑑定相談で覚醒した後から呼ばれた時用
    /// </summary>
    public class TileInformationUICallerToShowUpgradeResult : TileInformationUICaller
    {
        public TileInformationUICallerToShowUpgradeResult(long ownedTileId) : base(ownedTileId)
        {
        }

        public override bool ShowsMessage
        {
            get { return true; }
        }

        public override string Title
        {
            get { return "覚醒結果"; }
        }

        public override string Message
        {
            get { return "覚醒が完了しました"; }
        }

        public override void OnClose(long argOwnedTileId, TileInformationUICanvas uiCanvas)
        {
            // The follow-up is handed to Hide as its callback. A tile absent from the island
            // display prompts to open the warehouse, and the upgrade glow's destroy timer starts
            // whether or not the prompt appears.
            uiCanvas.Hide(() =>
            {
                //島にない場合は表示させるか訊く
                if (!ClientTileRepository.Instance.ExistsInDisplay(argOwnedTileId))
                {
                    //表示させる場合倉庫画面を開く
                    OkCancelPopup.OpenDialog("覚醒した島は配置されていません。\n" + "島倉庫画面を開きますか？", uiCanvas.gameObject.scene,
                        () =>
                        {
                            // Accepting opens the warehouse through the current island scene
                            // child, and cancelling does nothing.
                            IslandSceneRoot.Instance.CurrentChild.ClickShowWarehouseButton();
                        },
                        () => { });
                }

                //覚醒した島を光らせるのをやめる
                UpgradedEffectDirector.Instance.RunDestroyTimer();
            });
        }
    }
}
