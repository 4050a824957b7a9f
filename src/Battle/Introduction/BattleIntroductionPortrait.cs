/*
 * Shows one captain card in the introduction. Init records the card id and returns a sequence that
 * first writes the hero's main name and then builds the thumbnail card under cardParent.
 * FlashAnimation plays the portrait's flash trigger.
 */
using AnimationBlockLibrary;
using Belretec.Common.Storage;
using Belretec.Common.UI.PartsBuilder;
using UnityEngine;
using UnityEngine.UI;



namespace Belretec.Battle.Introduction
{
    public class BattleIntroductionPortrait : MonoBehaviour
    {
        [SerializeField]
        RectTransform cardParent;
        [SerializeField]
        Text nameText;

        [SerializeField]
        Belretec.Common.AnimatorHelper animator;
        long cardId;

        static readonly string FlashAnimationName = "Flash";

        public AnimationBlock Init(long cardId)
        {
            this.cardId = cardId;
            var anim = new SequentialAnimationCollection();
            anim.Add(new SingleAnimation(() =>
                    {
                        // Falls back to "???" when the storage has no card for the id or the card
                        // has no hero data.
                        nameText.text = CardStorage.Instance.GetDataById(cardId).FlatMap(c => c.HeroData).Map(h => h.mainName).GetOrElse("???");
                    }));
            // LoadAssets reads the cardId field, so it must run after Init has stored the id.
            anim.Add(LoadAssets());

            return anim;
        }

        public AnimationBlock LoadAssets()
        {
            var anim = new ParallelAnimationCollection();
            anim.Add(new SingleAnimation(
                        (callback) =>
                        {
                            var builder = ThumbnailCardAssets.Instance.InstantiateThumbnailCard(cardParent);
                            builder.SetThumbnailByCardId(cardId);
                            builder.Build();
                            // The callback follows Build directly, so this step completes within
                            // the same call.
                            callback();
                        }));
            return anim;
        }

        public AnimationBlock FlashAnimation()
        {
            return animator.PlayAnimationWithTrigger(FlashAnimationName);
        }
    }
}
