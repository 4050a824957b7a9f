/*
 * Shared behavior of the island editing states: saving, cancelling, undoing and moving tiles to
 * the warehouse or sell box, working through ClientTileRepository and ChangeHistory. Saving first
 * requires every placing tile to be inside the placeable area; if tiles are waiting to be sold, a
 * sale confirmation opens and its OK button continues the save. The save then confirms the edit
 * through the API and returns to NormalHome once the call finishes. Cancel restores the first
 * change record and undo applies the most recently popped one. Releasing a lifted tile either
 * stores it in the warehouse, when released over the warehouse button, or places it and enters
 * PlacingEditing.
 */
using Belretec.Common;
using Belretec.Common.Cache;
using Belretec.Common.UI;
using Belretec.Common.UI.Input.Multi;
using Belretec.Island.UI.IslandEditing;
using Belretec.Island.UI.TileWarehouse;
using System.Collections.Generic;
using System.Linq;
using Elrezo;
using UnityEngine.EventSystems;

namespace Belretec.Island
{
    public class IslandEditingBase : IslandChildRoot
    {
        //保存処理確認時に売却する見本を表示するための実装
        public class TileSaleUICallerInEditingState : ITileSaleUICaller
        {
            /// <summary>
            /// Called when the sale confirmation's OK button is pressed; here it holds the step
            /// that finishes saving.
            /// </summary>
            private System.Action onClickOKButton;

            public TileSaleUICallerInEditingState(System.Action onClickOKButton)
            {
                this.onClickOKButton = onClickOKButton;
            }

            public void ClickOKButton()
            {
                this.onClickOKButton.Invoke();
            }

            public List<long> BeingSoldOwnedTileIds
            {
                get
                {
                    // Read live from the repository, so the confirmation shows the tiles pending
                    // sale at that moment.
                    return ClientTileRepository.Instance.BeingSoldOwnedTileIds;
                }
            }
        }
        /// <summary>
        /// ウェアハウスを表示する
        /// </summary>
        public override void ClickShowWarehouseButton()
        {
            // The editing tile id is cleared before the warehouse opens.
            IslandVariables.Instance.EditingOwnedTileId.SetValue(null);
            this.ShowWarehousButton();
        }

        protected void RemoveAllTilesToWarehouse()
        {
            this.RemoveAllTiles(ClientTileRepository.Instance.RemoveToWarehouse);
        }

        private void RemoveAllTiles(System.Action<long> funcToRemove)
        {
            foreach (var clientTile in ClientTileRepository.Instance.GetAllDisplayingClientTiles())
            {
                // Each displayed tile is passed with the removal action that stores it in the
                // warehouse.
                IslandChildRoot.RemoveClientTile(clientTile.OwnedTileId, funcToRemove);
            }
        }

        //移動中の島データをウェアハウスにしまって徐去する
        protected void RemoveLiftingTileToWarehouse(long ownedTileId)
        {
            this.RemoveLiftingTile(ownedTileId, ClientTileRepository.Instance.RemoveToWarehouse);
        }

        private void RemoveLiftingTile(long ownedTileId, System.Action<long> funcToRemove)
        {
            // Clearing the editing tile id and switching to NormalEditing follow the removal, so
            // the lifted tile is no longer tracked.
            IslandChildRoot.RemoveClientTile(ownedTileId, funcToRemove);

            //リフト中ブロックIDを空にして通常編集状態に戻す
            IslandVariables.Instance.EditingOwnedTileId.SetValue(null);

            // Back to the normal editing state.
            IslandSceneRoot.Instance.ChangeState(IslandState.NormalEditing);
        }

        /// <summary>
        /// ブロックの編集状態の変更を保存
        /// </summary>
        protected void SaveEditing()
        {
            //全部配置可能範囲にあるかどうか
            if (!ClientTileRepository.Instance.AreAllTilesInPlacableArea())
            {
                // With a tile outside the placeable area, saving stops silently.
                return;
            }

            //売却予定のブロックがある時は売却確認画面を開く
            if (ClientTileRepository.Instance.BeingSoldOwnedTileIds.Count > 0)
            {
                // The remaining save steps run only when the sale dialog's OK button is pressed.
                TileSaleUICanvas.Open(new TileSaleUICallerInEditingState(this.DoAfterSaveEditing), this.gameObject.scene);
                return;
            }

            // With nothing to sell, saving continues at once.
            this.DoAfterSaveEditing();
        }

        //編集内容を確定し、API通信完了後に島情報の状態に戻る
        private void DoAfterSaveEditing()
        {
            IslandUtility.ConfirmEditingAndWaitAPIFinished(delegate
            {
                // The state changes only after the API call has finished.
                IslandSceneRoot.Instance.ChangeState(IslandState.NormalHome);
            });
        }

        /// <summary>
        /// 編集の保存が出来ない状態なら理由文を返す
        /// </summary>
        public override void ClickSaveEditingButtonDisabled()
        {
            List<string> errors = ClientTileRepository.Instance.CanSaveEditing();

            // Joins the messages with "\n\r", e.g. two errors A and B give "A\n\rB"; Aggregate
            // throws on an empty list, so this expects at least one error.
            var errorStr = errors.Aggregate((_1, _2) => _1 + "\n\r" + _2);

            PopUp.OpenDialog(errorStr, this.gameObject.scene, null);
        }

        /// <summary>
        /// ブロックの変更を キャンセルして
        /// ブロックの編集状態の開始した状態に戻す
        /// </summary>
        protected void CancelEditing()
        {
            //最初のレコードの状態に戻す
            ChangeRecord.SetChangeRecordToClientTiles(ChangeHistory.Instance.FirstRecord);

            // The state changes after the tiles are restored.
            IslandSceneRoot.Instance.ChangeState(IslandState.NormalHome);
        }

        /// <summary>
        ///ブロックの変更を一つ戻す
        /// </summary>
        protected void UndoEditing()
        {
            //直前のレコードを取り出して反映する
            var optionRecord = ChangeHistory.Instance.PopChangeRecord();
            // With no record to pop, undo does nothing.
            if (optionRecord.IsEmpty)
            {
                return;
            }
            var record = optionRecord.Get();

            ChangeRecord.SetChangeRecordToClientTiles(record);
        }

        /// <summary>
        /// アップグレードする
        /// </summary>
        /// <param name="ownedTileIds"></param>
        public override void ClickUpgradeTileButoon(IEnumerable<long> ownedTileIds)
        {
        }

        /// <summary>
        /// ブロックを配置する
        /// </summary>
        /// <param name="ownedTileIds"></param>
        public override void ClickPlaceTilesButoon(IEnumerable<long> ownedTileIds)
        {
            foreach (var ownedTileId in ownedTileIds)
            {
                // Each id is placed one at a time in the order given.
                this.PlaceTileFromNoDisplay(ownedTileId);
            }
        }

        /// <summary>
        /// ウェアハウスにしまう
        /// </summary>
        /// <param name="ownedTileIds"></param>
        public override void ClickWithdrawTilesButoon(IEnumerable<long> ownedTileIds)
        {
            foreach (var ownedTileId in ownedTileIds)
            {
                // Each tile is moved through ClientTileRepository.RemoveToWarehouse without
                // changing the editing state.
                IslandChildRoot.RemoveClientTile(ownedTileId, ClientTileRepository.Instance.RemoveToWarehouse);
            }
        }

        /// <summary>
        /// 売却する
        /// </summary>
        /// <param name="ownedTileIds"></param>
        public override void ClickSellTilesButoon(IEnumerable<long> ownedTileIds)
        {
            foreach (var ownedTileId in ownedTileIds)
            {
                ClientTileRepository.Instance.MoveToSellBox(ownedTileId);
            }

            // Warehouse UI variables are reinitialized after all tiles are moved, so it reflects
            // the new sell box contents.
            TileWarehouseUIRoot.Instance.Variables.Init();
        }

        /// <summary>
        /// 配置可能範囲の座標数を返す
        /// </summary>
        /// <returns></returns>
        protected override int GetPlacableTileCount()
        {
            // The placeable count is the number of coordinates in PlacableArea.
            return IslandUtility.PlacableArea.Count;
        }

        /// <summary>
        /// ブロック編集状態で共通に使われる島を移動中にアイランドボタンの移動処理をする
        /// </summary>
        /// <param name="eventData"></param>
        protected void DragTileInEditingState(PointerEventData eventData)
        {
            // ブロックの移動中には、ポインタの位置に依存する外見の処理を行う
            this.UpdatePointerPosition(eventData);
        }

        protected void PointerUpTileInEditingState(long ownedTileId, PointerEventData eventData)
        {
            // ウェアハウスボタン上で離された場合、しまう処理を行う
            if (eventData != null && IslandUIPointerOnWarehouseButton.Instance.IsOnTileWarehouse(eventData))
            {
                this.RemoveLiftingTileToWarehouse(ownedTileId);
                return;
            }

            this.PlaceLiftingTile(ownedTileId);
            // Placing is followed by a switch to PlacingEditing.
            IslandSceneRoot.Instance.ChangeState(IslandState.PlacingEditing);
        }

        #region 戻るボタン

        /// <summary>
        ///  保存せずに編集をキャンセルする
        /// </summary>
        public override void ClickBackButtonOnIslandBasicUI()
        {
            // Going back cancels the edit without saving.
            this.CancelEditing();
        }

        #endregion
    }
}
