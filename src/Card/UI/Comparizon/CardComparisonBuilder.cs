/*
 * Fills one side of a card comparison panel. Awake copies the inspector-assigned skill widgets
 * into the part holders that SetSkill fills, so it must run before Build. Build feeds both targets
 * to the parameter view and takes card data and experience from the new target when it exists,
 * else from the old one. It then shows the hero name, rebuilds the thumbnail, fills the skills and
 * rewires the long press that opens card details.
 */
using Belretec.Card.UI.CardDetail;
using Belretec.Card.UI.Parts.Parameter;
using Belretec.Common.Sounds.CriWare;
using Belretec.Common.Storage;
using Belretec.Common.UI.Input.Single;
using Belretec.Common.UI.PartsBuilder;
using Belretec.Constants;
using Belretec.Network.API.Models;
using Elrezo;
using UnityEngine;
using UnityEngine.UI;

namespace Belretec.Card.UI.Comparizon
{
    public class CardComparisonBuilder : CardDetailUIBehaviour
    {
        /// <summary>
        /// カードネーム
        /// </summary>
        [SerializeField] private Text nameText = null;

        /// <summary>
        /// カード画像
        /// </summary>
        [SerializeField] private Image cardImage = null;

        /// <summary>
        /// タップ操作系
        /// </summary>
        [SerializeField] private SingleTouchEventTrigger singleTouchEventTrigger = null;

        /// <summary>
        /// スキル
        /// </summary>
        public Text mainSkillNameText;
        public Text mainSkillExplanationText;
        public Image mainSkillAreaImage;
        public Text mainSkillCostText;
        public Image mainSkillInitChargeLabelImage;
        public Text mainSkillInitChargeText;

        public Text passiveSkillNameText;
        public Text passiveSkillExplanationText;
        public Image passiveSkillIcon;
        public Image passiveSkillShadow;
        public Text passiveSkillNotice;

        /// <summary>
        /// パラメーター
        /// </summary>
        [SerializeField] private CardParameterUI parameterUI = null;

        /// <summary>
        /// カードビルダー
        /// </summary>
        private ThumbnailCardBuilder thumbnailCardBuilder = null;

        private CardDetailParameterParts parameterParts;
        private CardDetailMainSkillParts mainSkillParts;
        private CardDetailPassiveSkillParts passiveSkillParts;

        private void Awake()
        {
            mainSkillParts.mainSkillNameText = mainSkillNameText;
            mainSkillParts.mainSkillExplanationText = mainSkillExplanationText;
            mainSkillParts.mainSkillAreaImage = mainSkillAreaImage;
            mainSkillParts.mainSkillCostText = mainSkillCostText;
            mainSkillParts.mainSkillInitChargeLabelImage = mainSkillInitChargeLabelImage;
            mainSkillParts.mainSkillInitChargeText = mainSkillInitChargeText;

            passiveSkillParts.passiveSkillNameText = passiveSkillNameText;
            passiveSkillParts.passiveSkillExplanationText = passiveSkillExplanationText;
            passiveSkillParts.passiveSkillIcon = passiveSkillIcon;
            passiveSkillParts.passiveSkillShadow = passiveSkillShadow;
            passiveSkillParts.passiveSkillNotice = passiveSkillNotice;
        }


        /// <summary>
        ///　ビルドメソッド
        /// </summary>
        public void Build(OwnedCardInfo oldTarget, OwnedCardInfo newTarget, bool showCardDetail, bool showCardStar)
        {
            parameterUI.Set(oldTarget, newTarget);

            // When both targets are given, newTarget wins; when neither is, the option stays None.
            Option<CardData> cardOption = Option<CardData>.None();
            if (oldTarget != null)
            {
                cardOption = oldTarget.CardData;
            }
            if (newTarget != null)
            {
                cardOption = newTarget.CardData;
            }

            // Same precedence as the card data: newTarget's exp, else oldTarget's, else null.
            long? experience = null;
            if (oldTarget != null)
            {
                experience = oldTarget.exp;
            }
            if (newTarget != null)
            {
                experience = newTarget.exp;
            }

            // Shows "？？？" when there is no card data or the card has no hero.
            string heroName = cardOption
                .FlatMap(card => card.HeroData)
                .Map(hero => hero.mainName)
                .GetOrElse("？？？");

            nameText.text = heroName;
            
            // Each Build instantiates a new thumbnail under cardImage, replacing the previous one.
            SetCardImage(newTarget ?? oldTarget, showCardStar);

            this.SetSkill(cardOption, experience, mainSkillParts, passiveSkillParts);

            // Listeners are cleared first so repeated Build calls on this builder do not stack
            // handlers; with showCardDetail false, no handler from this builder stays on the long
            // press.
            singleTouchEventTrigger.onLongPress.RemoveAllListeners();
            if (showCardDetail)
            {
                // The id is captured now, preferring newTarget like the card data above, so the
                // handler opens the card that was shown at build time.
                long ownedCardId = newTarget == null ? oldTarget.id : newTarget.id;
                singleTouchEventTrigger.onLongPress.AddListener(() =>
                {
                    // Opens the detail view in this object's scene, then plays the OK sound.
                    CardDetailUI.OpenByOwnedCardId(ownedCardId, gameObject.scene, true);
                    SoundConst.OKSEPath.Play();
                });
            }
        }

        /// <summary>
        /// カードのビルド（画像系含む）
        /// </summary>
        /// <param name="ownedCardInfo">ビルド指定にするカードデータ</param>
        /// <param name="showStar">★を表示するかどうか</param>
        private void SetCardImage(OwnedCardInfo ownedCardInfo, bool showStar)
        {
            // A null target returns before the old thumbnail is destroyed, so the previous card
            // image stays.
            if (ownedCardInfo == null) { return; }
            // Unity defers Destroy to the end of the frame, so the old thumbnail can still exist
            // beside the new one until then.
            if (thumbnailCardBuilder != null)
            {
                Destroy(thumbnailCardBuilder.gameObject);
            }
            thumbnailCardBuilder = ThumbnailCardAssets.Instance.InstantiateThumbnailCard(cardImage.transform);
            // Star visibility and thumbnail data are set before Build, which renders with them.
            thumbnailCardBuilder.SetStar(showStar);
            thumbnailCardBuilder.SetThumbnailByOwnedCardInfo(ownedCardInfo);
            thumbnailCardBuilder.Build();
        }
    }
}
