/*
 * A filter that matches owned cards whose card data has one given weapon id. The FilterEnum id is
 * passed in so several weapon buttons can share the class, and the icon is chosen from the weapon
 * id.
 */
using Belretec.Common.Storage;
using Belretec.Network.API.Models;
using Elrezo;
using UnityEngine;

namespace Belretec.Common.UI.SortAndFilter
{
    public class OwnedCardInfoFilterWeapon : Filter<OwnedCardInfo>
    {
        private FilterEnum filterId;
        private long weaponId;

        public OwnedCardInfoFilterWeapon(FilterEnum filterId, long weaponId) : base()
        {
            this.filterId = filterId;
            this.weaponId = weaponId;
        }

        public override FilterEnum Id { get { return filterId; } }

        public override bool DefaultEnabled => true;

        public override bool ApplyFilter(OwnedCardInfo t)
        {
            // Cards without card data compare as -1, so they fail for any positive weapon id.
            return weaponId == t.CardData.Map((card) => card.weaponId).GetOrElse(-1);
        }

        public override Sprite GetIconSprite(FilterAssets filterAssets)
        {
            // Only ids 1 to 3 have icons, and other ids return null.
            switch (weaponId)
            {
                case 1: return filterAssets.weaponSword;
                case 2: return filterAssets.weaponSpear;
                case 3: return filterAssets.weaponBow;
            }

            return null;
        }
    }
}
