/*
 * Forwards pointer down, up, enter and drag events on a stockpile gauge to the island scene's
 * current child. The gauge is identified by the tile ID of the TileStockpileBuilder on the same
 * object.
 */
using Belretec.Common;
using Belretec.Common.UI;
using Belretec.Common.UI.PartsBuilder;
using Belretec.Constants;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Belretec.Island
{
    /// <summary>
    /// お宝アイコンの入力を受け取る
    /// </summary>
    public class TileStockpileResponder : IslandEventResponder
    {
        private long? ownedTileId = null;

        /// <summary>
        /// 作成ゲージを持つタイルのID
        /// </summary>
        public long OwnedTileId {
            get {
                // Once a builder is found, its ID is cached. If this is read before the builder's
                // Init, the default 0 is cached and kept. With no builder the result is 0 and the
                // lookup repeats on the next read.
                if (ownedTileId.HasValue){
                    return ownedTileId.Value;
                }
                var builder = GetComponent<TileStockpileBuilder>();
                if (builder != null){
                    ownedTileId = builder.OwnedTileId;
                }
                if (ownedTileId.HasValue){
                    return ownedTileId.Value;
                }
                return 0;
            }
        }


        protected override void OnPointerDown(PointerEventData eventData)
        {
            IslandSceneRoot.Instance.CurrentChild.PointerDownTileStockpile(OwnedTileId);
        }

        protected override void OnPointerUp(PointerEventData eventData)
        {
            IslandSceneRoot.Instance.CurrentChild.PointerUpTileStockpile(OwnedTileId);
        }

        protected override void OnPointerEnter(PointerEventData eventData)
        {
            IslandSceneRoot.Instance.CurrentChild.PointerEnterTileStockpile(OwnedTileId);
        }

        protected override void OnDrag(PointerEventData eventData)
        {
            // Drag passes the raw event data instead of the tile ID.
            IslandSceneRoot.Instance.CurrentChild.DragTileStockpile(eventData);
        }
    }
}
