/*
 * Adds nothing to AutoMoveScrollView; it gives the tile scroll storekeeper its own view type.
 */
using UnityEngine;

namespace Belretec.Island.UI.TileScroll
{
    public class TileScrollView : Belretec.Common.UI.SavingScroll.AutoMoveScrollView
    {
    }
}
