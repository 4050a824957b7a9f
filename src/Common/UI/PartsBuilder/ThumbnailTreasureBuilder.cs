/*
 * The non-generic closure of ThumbnailTreasureBuilder over ITreasureIconOwner, used as the prefab
 * type in ThumbnailRewardBuilder.
 */
using Belretec.Treasure;

namespace Belretec.Common.UI.PartsBuilder
{
    public class ThumbnailTreasureBuilder: ThumbnailTreasureBuilder<ITreasureIconOwner>
    {
    }
}
