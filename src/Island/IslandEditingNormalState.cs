/*
 * Default island editing state: clicking a tile records it as the editing tile and switches to
 * PlacingEditing, while the save, cancel, undo and remove-all buttons forward to the shared
 * editing helpers. Saving may first open a sale confirmation and waits for the API before leaving
 * editing.
 */
using Belretec.Common;
using Belretec.Common.Cache;
using Belretec.Common.UI.Input.Multi;
using Belretec.Island.UI;
using UnityEngine.EventSystems;

namespace Belretec.Island
{
    public class IslandEditingNormalState : IslandEditingBase
    {
        /// <summary>
        /// ブロックがクリックされた時
        /// </summary>
        /// <param name="ownedTileId"></param>
        /// <param name="eventData"></param>
        public override void PointerClickTile(long ownedTileId, PointerEventData eventData)
        {
            //リフト中ブロックIDを更新して移動中状態に上げる
            IslandVariables.Instance.EditingOwnedTileId.SetValue(ownedTileId);

            // The editing id is set before the state changes, so it is already in place when
            // PlacingEditing begins.
            IslandSceneRoot.Instance.ChangeState(IslandState.PlacingEditing);
        }

        /// <summary>
        /// 保存ボタン
        /// </summary>
        public override void ClickSaveEditingButton()
        {
            // Saving stops when a tile lies outside the placeable area.
            this.SaveEditing();
        }

        /// <summary>
        /// キャンセルボタンで終了
        /// </summary>
        public override void ClickCancelEditingButton()
        {
            // Cancelling restores the first change record and leaves editing.
            this.CancelEditing();
        }

        /// <summary>
        /// １つ前の状態に戻る
        /// </summary>
        public override void ClickUndoEditingButton()
        {
            // Undo does nothing when no change record is left.
            this.UndoEditing();
        }

        /// <summary>
        /// すべての島ブロックをウェアハウスに収める
        /// </summary>
        public override void ClickRemoveAllToWarehouseButton()
        {
            // Only displayed tiles are moved to the warehouse.
            this.RemoveAllTilesToWarehouse();
        }
    }
}
