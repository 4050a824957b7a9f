/*
 * Fills one "captain killed" popin. Init picks the self or opponent owner label and stores the
 * explanation text from the prefab as a template. SetCaptain copies the captain's thumbnail,
 * weapon, name and color-based frame and name background. SetExplanation formats the stored
 * template with the number of captains left.
 */
using Belretec.Common.Enum;
using UnityEngine;
using UnityEngine.UI;

namespace Belretec.Battle {
    public class CaptainKilledPopin : MonoBehaviour {
        public Image iconFace;
        public Image iconFrame;
        public Image iconWeapon;
        public Text nameText;
        public Image nameBackground;
        public Image ownerText;
        public Text explanationText;

        private string startingExplanation;

        public void Init(bool self) {
            // The unformatted text is kept as the template here, so Init must run before
            // SetExplanation. Calling Init again after SetExplanation would store the
            // already-formatted text.
            this.startingExplanation = this.explanationText.text;

            if (self) {
                this.ownerText.sprite = Belretec.Common.OneSceneSingletonMonoBehaviour<Factories>.Instance.colors.orderingTextures.selfText;
            }
            else {
                this.ownerText.sprite = Belretec.Common.OneSceneSingletonMonoBehaviour<Factories>.Instance.colors.orderingTextures.opponentText;
            }
        }

        public void SetCaptain(Captain captain) {
            this.iconFace.sprite = captain.ThumbnailSprite;
            this.iconFrame.sprite = Belretec.Common.OneSceneSingletonMonoBehaviour<Factories>.Instance.colors.orderingTextures.covers.Get(captain.Color);
            this.iconWeapon.sprite = captain.WeaponSprite;
            this.nameText.text = captain.CardData.HeroData.Value.mainName;
            this.nameBackground.sprite = Belretec.Common.OneSceneSingletonMonoBehaviour<Factories>.Instance.colors.orderingTextures.nameBackgrounds.Get(captain.Color);
        }

        public void SetExplanation(int numberLeft) {
            // Always formats from the template stored in Init, never from the text currently
            // shown, so repeated calls don't stack.
            this.explanationText.text = this.startingExplanation.Fmt(numberLeft);
        }
    }
}
