/*
 * Draws the thumbnail of one owned tile inside a scroll item and keeps it current. Init records
 * the tile id, draws the thumbnail and subscribes once to changes of the selection list and of the
 * client tiles. Those handlers only set a flag, and Update redraws at most once per frame. Each
 * redraw reuses a single instantiated thumbnail builder and gives it the tile id, the tile's
 * 1-based position in the selection and whether the setting allows selecting it.
 */
using Belretec.Common;
using System.Collections.Generic;
using Elrezo;
using Belretec.Common.Sounds.CriWare;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Belretec.Island.UI.TileScroll
{
    public class TileScrollItemBuilder : Belretec.Common.UI.SavingScroll.AutoMoveScrollItemBuilder<TileScrollItem>
    {
        [SerializeField]
        RectTransform thumbnailTileParent = default;
        [SerializeField]
        Belretec.Common.UI.ThumbnailTileBuilder thumbnailTilePrefab = default;


        Belretec.Common.UI.ThumbnailTileBuilder thumbnailTileBuilder = default;

        long? displayedOwnedTileId = default;

        /// <summary>
        /// Prevents subscribing twice if Init runs more than once, and skips unsubscribing when
        /// nothing was added.
        /// </summary>
        bool areEventListenersAdded = false;
        bool needUpdate = false;

        ListWithChangedEvent<long> SelectingOwnedTileIds => scrollItem.TileScrollSetting.SelectingOwnedTileIds;

        int MaxSelectingTilesCount => scrollItem.TileScrollSetting.MaxSelectingTilesCount;

        protected override void Init(long ownedTileId)
        {
            displayedOwnedTileId = ownedTileId;

            SetThumbnail();
            AddEventListeners();
        }

        void OnDestroy()
        {
            RemoveEventListeners();
        }

        void AddEventListeners()
        {
            if (areEventListenersAdded)
            {
                return;
            }

            areEventListenersAdded = true;
            SelectingOwnedTileIds.ResistChangedListener(OnSelectingOwnedTileIdsChanged, true);
            Debug.LogWarning("### Add OnClientTilesChanged - " + GetType().Name);
            OneSceneSingletonMonoBehaviour<ClientTileRepository>.Instance.ClientTilesChanged += OnClientTilesChanged;
        }

        void RemoveEventListeners()
        {
            if (!areEventListenersAdded)
            {
                return;
            }

            areEventListenersAdded = false;
            // Both sources are null-checked here, since either can already be gone when this
            // object is destroyed.
            if(SelectingOwnedTileIds != null)
                SelectingOwnedTileIds.UnresistChangedListener(OnSelectingOwnedTileIdsChanged);
             if (OneSceneSingletonMonoBehaviour<ClientTileRepository>.Instance != null)
                OneSceneSingletonMonoBehaviour<ClientTileRepository>.Instance.ClientTilesChanged -= OnClientTilesChanged;
        }

        void OnSelectingOwnedTileIdsChanged(List<long> selectingOwnedTileIds)
        {
            needUpdate = true;
        }

        void OnClientTilesChanged(HashSet<long> ownedTileIds)
        {
            Debug.LogWarning("### Start OnClientTilesChanged - " + GetType().Name);
            // Only a tile change that includes this item's Id triggers a redraw.
            if (ownedTileIds.Contains(Id))
            {
                needUpdate = true;
            }
        }

        void Update()
        {
            if (!needUpdate)
            {
                return;
            }

            needUpdate = false;
            SetThumbnail();
        }

        void SetThumbnail()
        {
            // Nothing is drawn until Init has given an id.
            if (!displayedOwnedTileId.HasValue)
            {
                return;
            }

            // The thumbnail is created on the first draw and kept; later draws rebuild the same
            // instance.
            if (thumbnailTileBuilder == null)
            {
                thumbnailTileBuilder = Instantiate(thumbnailTilePrefab);
                thumbnailTileBuilder.transform.SetParent(thumbnailTileParent, false);
            }

            Belretec.Common.UI.ThumbnailTileParameterByOwnedTileId parameter
                = new Belretec.Common.UI.ThumbnailTileParameterByOwnedTileId(displayedOwnedTileId.Value);

            // For example, with a selection of [7, 3, 9] and tile 3, index is 1, so the thumbnail
            // shows selection number 2. A tile not in the list gives -1 and is shown as
            // unselected.
            int index = SelectingOwnedTileIds.FindIndex(id => id == displayedOwnedTileId.Value);
            if (0 <= index)
            {
                parameter.Select(index + 1);
            }
            else
            {
                parameter.Unselect();
            }

            // With the base TileScrollSetting, a tile that is already selected also reads as not
            // selectable once the selection is full, because CanSelect only compares the count
            // with the maximum.
            bool flag = scrollItem.TileScrollSetting.CanSelect(displayedOwnedTileId.Value);
            parameter.SetEnabledFlag(flag);

            thumbnailTileBuilder.Build(parameter);
        }

        /// <summary>
        /// Hiding is left empty, so the thumbnail stays as last drawn.
        /// </summary>
        protected override void Hide()
        {
        }
    }
}
