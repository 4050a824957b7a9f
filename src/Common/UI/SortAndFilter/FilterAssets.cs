/*
 * Holds the sprites assigned in the Inspector for filter button icons: one lock icon, five rarity
 * tiers, three weapon kinds and four production types. FilterEventResponder.Init passes this
 * component to IFilter.GetIconSprite, which chooses the sprite that a filter button shows.
 */
using UnityEngine;

namespace Belretec.Common.UI.SortAndFilter
{
    public class FilterAssets : MonoBehaviour
    {
        [SerializeField]
        public Sprite locked;
        [SerializeField]
        public Sprite rarityNormal;
        [SerializeField]
        public Sprite rarityRare;
        [SerializeField]
        public Sprite raritySuperRare;
        [SerializeField]
        public Sprite rarityUltraRare;
        [SerializeField]
        public Sprite rarityLegend;
        [SerializeField]
        public Sprite weaponSword;
        [SerializeField]
        public Sprite weaponSpear;
        [SerializeField]
        public Sprite weaponBow;
        [SerializeField]
        public Sprite productionTypeRation;
        [SerializeField]
        public Sprite productionTypeGold;
        [SerializeField]
        public Sprite productionTypeGem;
        [SerializeField]
        public Sprite productionTypeItem;
    }
}
