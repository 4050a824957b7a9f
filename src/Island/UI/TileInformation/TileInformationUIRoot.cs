/*
 * Central hub of the tile information screen. It stores the caller, builds the UI with Close as
 * its close action, and forwards close, sell and withdraw to the caller with the current tile id
 * and canvas. Lock toggles the tile's lock flag on the server while a blocking canvas covers
 * input.
 */
using System;
using Belretec.Common;
using Belretec.Common.UI.UICanvas;
using UnityEngine;

namespace Belretec.Island.UI.TileInformation
{
    public class TileInformationUIRoot : IslandSingletonMonoBehaviour<TileInformationUIRoot>
    {
        [SerializeField] private TileInformationUIBuilder builder;
        [SerializeField] private TileInformationUICanvas uiCanvas;

        [SerializeField] private TileInformationUICaller caller;

        [SerializeField] private BlockUICanvas blockUIPrefab;

        public TileInformationUIBuilder Builder
        {
            get { return builder; }
        }

        public TileInformationUICanvas UICanvas
        {
            get { return uiCanvas; }
        }

        public TileInformationUICaller Caller
        {
            get { return caller; }
        }

        public long OwnedTileId
        {
            get { return caller.OwnedTileId; }
        }

        /// <summary>
        /// UI表示時に呼ばれる
        /// </summary>
        /// <param name="caller"></param>
        public void Init(TileInformationUICaller caller)
        {
            // OwnedTileId and every forwarding method read the caller, so Init must come before
            // any of them.
            this.caller = caller;

            //UI生成
            Builder.Build(Close);
        }

        /// <summary>
        /// 閉じるボタンが押下された時
        /// </summary>
        public void Close()
        {
            Caller.OnClose(OwnedTileId, uiCanvas);
        }

        public void Withdraw()
        {
            caller.ClickWithdrawTileButton(OwnedTileId, uiCanvas);
        }

        public void Sell()
        {
            caller.ClickSellTileButton(OwnedTileId, uiCanvas);
        }

        /// <summary>
        /// 島の移動を禁止する/しないの切り替え時
        /// </summary>
        /// <param name="onSaved">サーバーへの書き込みが成功した時に呼ばれるコールバック</param>
        public void Lock(Action<bool> onSaved)
        {
            var tileOption = ClientTileRepository.Instance.Get(OwnedTileId);
            // For an unknown tile nothing is sent, no blocking canvas opens and onSaved is not
            // called.
            if (tileOption.IsEmpty)
            {
                return;
            }

            //ブロックUI表示
            var tile = tileOption.Get();
            var blockUI =
                SingletonMonoBehaviour<CanvasStack>.GetInstance(gameObject.scene)
                    .OpenCanvasPrefab<BlockUICanvas>(blockUIPrefab.gameObject);

            //どっちにするか決める
            var destinationLockState = !tile.IsLocked;

            //切り替え
            IslandAPI.Instance.Lock(OwnedTileId, destinationLockState, () =>
            {
                //ブロックUI終了
                SingletonMonoBehaviour<CanvasStack>.GetInstance(gameObject.scene).CloseCanvas(blockUI);

                // The blocking canvas is closed first, then onSaved receives the requested state.
                onSaved.SafeCall(destinationLockState);
            });
        }
    }
}
