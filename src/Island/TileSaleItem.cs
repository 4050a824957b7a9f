/*
 * Defines the scroll-list item that shows one tile in the sale as a thumbnail. The builder stores
 * the owned-tile id passed to Init, creates the thumbnail and rebuilds it whenever
 * ClientTileRepository reports a change that includes that id. The responder opens the tile
 * information screen on a long press.
 */
using System.Collections.Generic;
using System.Linq;
using Belretec.Common;
using Belretec.Common.Storage;
using Belretec.Common.UI;
using Belretec.Common.UI.SavingScroll;
using Belretec.Island.UI.TileInformation;
using UnityEngine;

namespace Belretec.Island
{
    public class TileSaleItem : AutoMoveScrollItem
    {
    }

    public class TileSaleItemBuilder : AutoMoveScrollItemBuilder<TileSaleItem>
    {
        [SerializeField] private RectTransform tileThumbnailParentRectTransform;
        [SerializeField] private ThumbnailTileBuilder tileThumbnailPrefab;

        private ThumbnailTileBuilder thumbnailTileBuilder;
        /// <summary>
        /// Set by each Init call, and matched against the id sets that arrive with repository
        /// change events.
        /// </summary>
        private long ownedTileId;

        protected override void Start()
        {
            base.Start();
            Debug.LogWarning("### Add OnClientTilesChanged - " + GetType().Name);
            ClientTileRepository.Instance.ClientTilesChanged += OnClientTilesChanged;
        }
        private void OnDestroy()
        {
            // The repository may already be gone during teardown, so the unsubscribe runs only
            // when an instance exists.
            if (ClientTileRepository.Instance != null)
            {
                ClientTileRepository.Instance.ClientTilesChanged -= OnClientTilesChanged;
            }
        }

        private void OnClientTilesChanged(HashSet<long> ownedTileIds)
        {
            Debug.LogWarning("### Start OnClientTilesChanged - " + GetType().Name);

            // Change batches that do not include this item's tile are ignored.
            if (ownedTileIds.Contains(ownedTileId))
            {
                Build();
            }
        }

        protected override void Init(long ownedTileId)
        {
            this.ownedTileId = ownedTileId;

            // The thumbnail is instantiated only while none exists, and later Init calls reuse it
            // and just rebuild it.
            if (thumbnailTileBuilder == null)
            {
                thumbnailTileBuilder = Instantiate(tileThumbnailPrefab);
                thumbnailTileBuilder.transform.SetParent(tileThumbnailParentRectTransform, false);
            }

            Build();
        }

        private void Build()
        {
            thumbnailTileBuilder.Build(new ThumbnailTileParameterByOwnedTileId(ownedTileId).SaleThumbnailTile);
        }

        protected override void Hide()
        {
        }
    }

    public class TileSaleItemResponder : AutoMoveScrollItemResponder<TileSaleItem>
    {
        protected override void OnLongPress()
        {
            // Opens the information screen for this item's Id in the item's own scene, through the
            // id-only overload that uses the close-only base caller.
            TileInformationUICanvas.Open(Id, gameObject.scene);
        }
    }
}
