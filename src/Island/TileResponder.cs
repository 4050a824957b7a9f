/*
 * Forwards each pointer event on a tile to the matching handler of
 * IslandSceneRoot.Instance.CurrentChild, passing OwnedTileId so the handler can tell which tile
 * was hit. The id is 0 until SetOwnedTileId is called. The receiver is looked up on each event, so
 * it is whichever child is current when the event arrives.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Belretec.Island {
    public class TileResponder : IslandEventResponder {
        [SerializeField]
        private MeshCollider meshCollider;

        public TileResponder() {
        }

        public MeshCollider MeshCollider {
            get {
                return meshCollider;
            }
        }

        /// <summary>
        /// Outside code can set this only through SetOwnedTileId, while subclasses can assign it
        /// directly.
        /// </summary>
        public long OwnedTileId { get; protected set; }

        public void SetOwnedTileId(long ownedTileId) {
            OwnedTileId = ownedTileId;
        }

        protected override void OnPointerDown(PointerEventData eventData) {
            IslandSceneRoot.Instance.CurrentChild.PointerDownTile(
                OwnedTileId,
                eventData);
        }
        protected override void OnPointerUp(PointerEventData eventData) {
            IslandSceneRoot.Instance.CurrentChild.PointerUpTile(
                OwnedTileId,
                eventData);
        }
        protected override void OnBeginDrag(PointerEventData eventData) {
            IslandSceneRoot.Instance.CurrentChild.BeginDragTile(
                OwnedTileId,
                eventData);
        }
        protected override void OnDrag(PointerEventData eventData) {
            IslandSceneRoot.Instance.CurrentChild.DragTile(
                OwnedTileId,
                eventData);
        }
        protected override void OnPointerClick(PointerEventData eventData) {
            IslandSceneRoot.Instance.CurrentChild.PointerClickTile(
                OwnedTileId,
                eventData);
        }
        /// <summary>
        /// A long press carries no PointerEventData, so only the tile id is passed on.
        /// </summary>
        protected override void OnLongPress() {
            IslandSceneRoot.Instance.CurrentChild.LongPressTile(
                OwnedTileId);
        }
        protected override void OnPointerEnter(PointerEventData eventData) {
            IslandSceneRoot.Instance.CurrentChild.PointerEnterTile(
                OwnedTileId,
                eventData);
        }
    }
}
