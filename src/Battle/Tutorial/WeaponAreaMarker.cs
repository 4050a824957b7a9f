/*
 * Tutorial marker that shows an icon for a weapon type. Show picks the sword, spear or bow sprite
 * and then activates the object. Hide deactivates it.
 */
using UnityEngine;
using Belretec.Common.Enum;
using UnityEngine.UI;

namespace Belretec.Battle.Tutorial
{
    public class WeaponAreaMarker : MonoBehaviour
    {
        [SerializeField] private Sprite swordSprite;
        [SerializeField] private Sprite spearSprite;
        [SerializeField] private Sprite bowSprite;

        [SerializeField] private Image weaponImage;

        public void Show(WeaponType weaponType)
        {
            SetWeaponImage(weaponType);
            gameObject.SetActive(true);
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }

        private void SetWeaponImage(WeaponType weaponType)
        {
            Sprite s = null;
            switch (weaponType) {
                case WeaponType.Sword: s     = swordSprite; break;
                case WeaponType.Spear: s     = spearSprite; break;
                case WeaponType.Bow: s       = bowSprite; break;
                // Undefined logs an error and falls back to the sword sprite. Any value not listed
                // leaves s null, which clears the image.
                case WeaponType.Undefined: { Debug.LogError($"weapon type is undefined");
                    s = swordSprite; } break;
            }

            weaponImage.sprite = s;
        }
    }
}
