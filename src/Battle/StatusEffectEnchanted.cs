/*
 * Shows a buff or debuff sprite on one image, or hides the image. Buff and DeBuff swap the sprite
 * and activate the image, while None only deactivates it and leaves the last sprite assigned.
 */
using Belretec.Battle.StatusEffects;
using UnityEngine;
using UnityEngine.UI;

namespace Belretec.Battle
{
    public class StatusEffectEnchanted : MonoBehaviour
    {
        [SerializeField] private Image image;
        [SerializeField] private Sprite buffImage;
        [SerializeField] private Sprite debuffImage;

        public void Buff() {
            image.sprite = buffImage;
            image.gameObject.SetActive(true);
        }

        public void DeBuff() {
            image.sprite = debuffImage;
            image.gameObject.SetActive(true);
        }

        public void None() {
            image.gameObject.SetActive(false);
        }
    }
}
