/*
 * A filter that passes an owned card only when its locked flag is set, and shows the locked icon
 * from the filter assets.
 */
using Belretec.Network.API.Models;
using UnityEngine;

namespace Belretec.Common.UI.SortAndFilter
{
    public class OwnedCardInfoFilterLock : Filter<OwnedCardInfo>
    {
        public OwnedCardInfoFilterLock() : base()
        {
        }

        public override FilterEnum Id { get { return FilterEnum.OwnedCardInfoLock; } }

        /// <summary>
        /// Off by default, unlike the rarity and weapon filters, which default to on.
        /// </summary>
        public override bool DefaultEnabled => false;

        public override bool ApplyFilter(OwnedCardInfo t)
        {
            return t.locked;
        }

        public override Sprite GetIconSprite(FilterAssets filterAssets)
        {
            return filterAssets.locked;
        }
    }
}
