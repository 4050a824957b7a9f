/*
 * Full-size tile image builder: the fallback sprite loads from a fixed Resources path, and each
 * tile uses its own TileImagePath.
 */
using UnityEngine;
using UnityEngine.UI;
using Belretec.Common.Cache;
using Belretec.Common.Storage;

namespace Belretec.Common.UI.PartsBuilder
{
    public class WholeTileBuilder: TileImageBuilder
    {
        protected override string NoBrowsableTilePath 
        {
            get { return "NoBrowsable" ; }
        }

        protected override string GetTileImagePath(TileData tileData)
        {
            return tileData.TileImagePath;
        }
    }
}
