/*
 * Loads a tile image by tile id. Subclasses supply the fallback Resources path and the image path
 * for each tile. Build first puts in the fallback sprite, then replaces it through the base
 * LoadImage only when the tile is found.
 */
using UnityEngine;
using UnityEngine.UI;
using Elrezo;
using Belretec.Common.Cache;
using Belretec.Common.Storage;
using Belretec.Network.API.Models;


namespace Belretec.Common.UI.PartsBuilder
{
    public abstract class TileImageBuilder: BuilderBase
    {
        public Image tileImage;

        public override void Build(long tileId)
        {
            TileData cardData = GetTileData(tileId);
            // Runs before the null check, so an unknown id, or -1, leaves the fallback sprite
            // showing.
            LoadNoBrowsableCard();
            if ( cardData == null )
            {
                return;
            }
            LoadImage( tileImage, GetTileImagePath(cardData), true );
        }

        public void LoadNoBrowsableCard()
        {
            if ( tileImage == null )
            {
                return;
            }
            tileImage.sprite = Resources.Load<Sprite>(NoBrowsableTilePath);
        }
        protected TileData GetTileData(long tileId)
        {
            // An id of -1 returns null with no storage lookup and no log. Any other missing id
            // logs an error.
            if ( tileId == -1 )
            {
                return null;
            }
            Option<TileData> tileOption = TileStorage.Instance.GetDataById(tileId);
            if ( tileOption.IsEmpty )
            {
                Debug.LogError( "cannot found tile " + tileId + "(for TileStorage Id)");
                return null;
            }
            return tileOption.Get();

        }
        protected abstract string NoBrowsableTilePath { get; }

        protected abstract string GetTileImagePath(TileData tileData);

        /// <summary>
        /// Only the sprite is cleared; the colour set through SetColor stays.
        /// </summary>
        public override void ReleaseResources()
        {
            tileImage.sprite = null;
        }

        public void SetColor(Color color)
        {
            SetColor(tileImage, color);
        }
    }
}
