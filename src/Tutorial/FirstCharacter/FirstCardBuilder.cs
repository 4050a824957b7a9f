/*
 * Fills one tutorial card view. It resolves a tutorial first-card id to its card record, starts an
 * async load of the card's detail image, and sets the hero's main name right away. IsPrepared lets
 * callers wait until the image has loaded.
 */
using Belretec.Common.Storage;
using Belretec.Common.UI;
using Belretec.Common.UI.PartsBuilder;
using Elrezo;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;

namespace Belretec.Tutorial.FirstCharacter
{
    public class FirstCardBuilder : BuilderBase
    {
        [SerializeField] private Image cardImage;
        [SerializeField] private Text nameText;

        public bool IsPrepared { get { return this.isPrepared; } }
        private bool isPrepared = false;
        
        public override void Build(long tutorialFirstCardId)
        {
            var cardDataOption =
                TutorialFirstCardStorage.Instance.GetDataById(tutorialFirstCardId)
                    .FlatMap(tutorialFirstCard => CardStorage.Instance.GetDataById(tutorialFirstCard.cardId));
            // If either lookup fails, the card counts as prepared so callers waiting on it are not
            // blocked; the image and name keep their previous contents.
            if (cardDataOption.IsEmpty)
            {
                Debug.LogError("cannot find card data: tutorial first card id = " + tutorialFirstCardId);
                this.isPrepared = true;
                return;
            }
            var cardData = cardDataOption.Get();

            // Reset before the coroutine starts, so a rebuild reads as not ready until the
            // image-load callback runs.
            this.isPrepared = false;
            this.StartCoroutine(
                LoadImageAsync(this.cardImage, cardData.CardDetailImagePath, true, () => this.isPrepared = true)
            );

            // A card with no hero data gets an empty name.
            this.nameText.text = cardData.HeroData.Map(hero => hero.mainName).GetOrElse(string.Empty);
        }
    }
}
