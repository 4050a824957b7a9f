/*
 * Fills a confirmation screen for the card handed out at the end of the tutorial. Build looks up
 * the tutorial card record by id and derives the captain and owned-card info from it. From those
 * it takes the hero, school, weapon and main-skill data, each held as an Option, and hands each to
 * a setter. A missing piece leaves that part blank or its image disabled rather than failing.
 * IsPrepared turns true only once the card image callback and the main-skill setup have both set
 * their flags, so callers call Build first and then poll IsPrepared.
 */
using Belretec.Common;
using Belretec.Common.Enum;
using Belretec.Common.Storage;
using Belretec.Common.UI;
using Belretec.Common.UI.PartsBuilder;
using Belretec.Network.API.Models;
using System;
using Elrezo;
using UnityEngine;
using UnityEngine.UI;

namespace Belretec.Tutorial.FirstCharacter
{
    /// <summary>チュートリアル用UIのビルダー（確認画面用）</summary>
    public class FirstCharacterUIBuilderConfirmation : BuilderBase
    {
        /// <summary>TOPテキストのメッセージフォーマット</summary>
        private const string TopTextMessageFormat = "<color=#fe8f00>{0}</color>でよろしいでしょうか？";

        /// <summary>エラー時のレベル表示</summary>
        private const long LevelWhenError = 1;

        /// <summary>TOPテキスト</summary>
        [SerializeField] private Text topText = null;

        /// <summary>カード画像</summary>
        [SerializeField] private Image cardImage = null;

        /// <summary>武将の名前のテキスト</summary>
        [SerializeField] private Text mainNameText = null;

        /// <summary>役職名のテキスト</summary>
        [SerializeField] private Text subNameText = null;

        /// <summary>所属バッジ画像</summary>
        [SerializeField] private Image schoolBadgeImage = null;

        /// <summary>武器画像</summary>
        [SerializeField] private Image weaponImage = null;

        /// <summary>説明テキスト</summary>
        [SerializeField] private Text explanationText = null;

        /// <summary>HPテキスト</summary>
        [SerializeField] private Text hpText = null;

        /// <summary>攻撃テキスト</summary>
        [SerializeField] private Text attackText = null;

        /// <summary>スピードテキスト</summary>
        [SerializeField] private Text speedText = null;

        /// <summary>主命スキルの名前のテキスト</summary>
        [SerializeField] private Text mainSkillNameText = null;

        /// <summary>主命スキルの説明テキスト</summary>
        [SerializeField] private Text mainSkillExplanationText = null;

        /// <summary>主命スキルのコスト値テキスト</summary>
        [SerializeField] private Text mainSkillCostText = null;

        /// <summary>主命スキルのエリア画像</summary>
        [SerializeField] private Image mainSkillAreaImage = null;

        /// <summary>主命スキルの初期チャージ値テキスト</summary>
        [SerializeField] private Text mainSkillInitChargeText = null;

        /// <summary>武将のCVテキスト</summary>
        [SerializeField] private Text characterVoiceText = null;

        /// <summary>カードの画像の準備ができたかのフラグ</summary>
        private bool isCardPrepared = false;

        /// <summary>主命スキルの準備ができたかのフラグ</summary>
        private bool isMainSkillPrepared = false;

        /// <summary>チュートリアル完了後に渡すカードのID</summary>
        private long? tutorialFirstCardId = null;

        // ***** プロパティここから *****

        /// <summary>すべての画像の準備ができたかのフラグ</summary>
        public bool IsPrepared { get { return this.isCardPrepared && this.isMainSkillPrepared; } }

        /// <summary>チュートリアル完了後に渡すカードのID</summary>
        public long? TutorialFirstCardId { get { return this.tutorialFirstCardId; } }

        /// <summary>
        /// ビルドする
        /// </summary>
        /// <param name="tutorialFirstCardId">チュートリアルで最初にもらうカードの専用ID</param>
        public override void Build(long tutorialFirstCardId)
        {
            // Stored before any lookup, so TutorialFirstCardId reports the requested id even when
            // the record is missing and every field below falls back.
            this.tutorialFirstCardId = tutorialFirstCardId;

            // Both flags are reset so a second Build reads as not prepared until its own image
            // load and skill setup finish; otherwise IsPrepared would stay true from the earlier
            // call.
            this.isCardPrepared = false;
            this.isMainSkillPrepared = false;

            var tutorialFirstCardOption = TutorialFirstCardStorage.Instance.GetDataById(tutorialFirstCardId);
            // The stored captain number is checked with Enum.IsDefined before the cast; an
            // undefined number gives None, and the owned card, level, hero, school, weapon and
            // skill options all become None with it.
            var firstCaptainOption = tutorialFirstCardOption
                .FlatMap(tutorialFirstCard =>
                         !Enum.IsDefined(typeof(FirstCaptain), tutorialFirstCard.firstCaptain) ?
                         Option<FirstCaptain>.None() :
                         Option<FirstCaptain>.Some((FirstCaptain)tutorialFirstCard.firstCaptain));
            var ownedCardOption = firstCaptainOption
                .Map(firstCaptain =>
                     TutorialDeckCardStorage.Instance.GetCaptainOwnedCardInfoBeforeBattle(firstCaptain));
            // Level is used only for the skill explanation; when it is None,
            // SetMainSkillFromHandler falls back to LevelWhenError.
            var levelOption = ownedCardOption.Map(ownedCard => ownedCard.Level);

            // The card image comes from the tutorial record's cardId, while name, badge, weapon
            // and skill come from the owned card's CardData, a separate lookup chain.
            var cardOption = tutorialFirstCardOption.FlatMap(tutorialFirstCard => CardStorage.Instance.GetDataById(tutorialFirstCard.cardId));
            var ownedCardCardOption = ownedCardOption.FlatMap(ownedCard => ownedCard.CardData);
            var heroOption = ownedCardCardOption.FlatMap(card => card.HeroData);
            var schoolOption = ownedCardCardOption.FlatMap(card => card.SchoolData);
            var weaponOption = ownedCardCardOption.FlatMap(card => card.WeaponData);
            var mainSkillOption = ownedCardCardOption.FlatMap(card => card.MainSkillData);

            // Setterで失敗したら個別に設定
            SetCardImage(cardOption);
            // Only SetCardImage and SetMainSkill touch the preparation flags; the other setters
            // write their fields directly.
            SetTopText(heroOption);
            SetName(heroOption);
            SetSchoolBadge(schoolOption);
            SetWeapon(weaponOption);
            SetExplanation(tutorialFirstCardOption);
            SetParameter(ownedCardOption);
            SetMainSkill(mainSkillOption, levelOption);
            SetCharacterVoice(heroOption);
        }

        /// <summary>カード画像設定</summary>
        private void SetCardImage(Option<CardData> option)
        {
            // When the card data exists, the flag is set only in the callback that the
            // image-loading coroutine receives. When it is missing, the image is hidden and the
            // flag is set at once, so IsPrepared cannot stay false.
            if(option.IsDefined)
            {
                var callback = new Action(() =>
                {
                    this.isCardPrepared = true;
                });

                StartCoroutine(LoadImageAsync(this.cardImage, option.Get().CardDetailImagePath, true, callback));
            }
            else
            {
                this.cardImage.enabled = false;
                this.isCardPrepared = true;
            }
        }

        /// <summary>TOPテキスト設定</summary>
        private void SetTopText(Option<HeroData> option)
        {
            // The fallback name is also wrapped in the color tag, so a missing hero still shows a
            // full question.
            this.topText.text = string.Format(TopTextMessageFormat, option.Map(hero => hero.mainName).GetOrElse("この武将"));
        }

        /// <summary>名前設定</summary>
        private void SetName(Option<HeroData> option)
        {
            this.mainNameText.text = option.Map(hero => hero.mainName).GetOrElse(string.Empty);
            this.subNameText.text = option.Map(hero => hero.subName).GetOrElse(string.Empty);
        }

        /// <summary>所属バッジ設定</summary>
        private void SetSchoolBadge(Option<SchoolData> option)
        {
            // A missing school or weapon only disables the image; neither feeds IsPrepared.
            if(option.IsDefined)
            {
                LoadImage(this.schoolBadgeImage, option.Get().ImagePath, true);
            }
            else
            {
                this.schoolBadgeImage.enabled = false;
            }
        }

        /// <summary>武器設定</summary>
        private void SetWeapon(Option<WeaponData> option)
        {
            if(option.IsDefined)
            {
                LoadImage(this.weaponImage, option.Get().WeaponDetailImagePath, true);
            }
            else
            {
                this.weaponImage.enabled = false;
            }
        }

        /// <summary>説明設定</summary>
        private void SetExplanation(Option<TutorialFirstCardData> option)
        {
            string str = option.Map(data => data.explanation).GetOrElse(string.Empty);
            // The explanation goes through the Japanese hyphenation helper instead of a plain text
            // assignment; missing data yields an empty string.
            UIUtility.SetTextWithHyphenationJpn(this.explanationText, str);
        }

        /// <summary>パラメータ設定</summary>
        private void SetParameter(Option<OwnedCardInfo> option)
        {
            // The custom format "#,0" inserts group separators, so an HP of 12345 renders as
            // "12,345" under a culture that uses commas. Missing owned-card info renders "0".
            this.hpText.text = "{0:#,0}".Fmt(option.Map(ownedCard => ownedCard.HP).GetOrElse(0));
            this.attackText.text = "{0:#,0}".Fmt(option.Map(ownedCard => ownedCard.Attack).GetOrElse(0));
            this.speedText.text = "{0:#,0}".Fmt(option.Map(ownedCard => ownedCard.Speed).GetOrElse(0));
        }

        /// <summary>主命スキル設定</summary>
        private void SetMainSkill(Option<MainSkillData> mainSkillOption, Option<long> levelOption)
        {
            // Both branches end in SetMainSkillFromHandler, which sets isMainSkillPrepared; the
            // None branch makes sure the flag is set even without skill data.
            if(mainSkillOption.IsDefined)
            {
                SkillHandler.Load(this, mainSkillOption.Get(), skillHandler =>
                    SetMainSkillFromHandler(Option<SkillHandler>.Some(skillHandler), levelOption));
            }
            else
            {
                SetMainSkillFromHandler(Option<SkillHandler>.None(), levelOption);
            }
        }

        /// <summary>主命スキルをスキルハンドラーから設定する</summary>
        private void SetMainSkillFromHandler(Option<Common.SkillHandler> skillHandlerOption, Option<long> levelOption)
        {
            this.mainSkillNameText.text = skillHandlerOption.Map(sh => sh.Data.name).GetOrElse(string.Empty);
            // The explanation uses the owned card's level, or 1 when it is unknown. Literal
            // backslash-n sequences in the text are turned into real line breaks.
            this.mainSkillExplanationText.text = skillHandlerOption
                .Map(sh => sh.GetExplanation(levelOption.GetOrElse(LevelWhenError)).Replace("\\n", "\n"))
                .GetOrElse(string.Empty);
            this.mainSkillCostText.text = skillHandlerOption.Map(sh => sh.Cost.ToString()).GetOrElse(string.Empty);
            this.mainSkillInitChargeText.text = skillHandlerOption.Map(sh => sh.Data.initCharge.ToString()).GetOrElse(string.Empty);

            // A handler without area data still loads an image, the undefined-area path, via
            // SetMainSkillArea.
            SetMainSkillArea(skillHandlerOption.FlatMap(sh => sh.Data.SkillAreaData));

            // The flag is set last, after every skill field has been written, so IsPrepared never
            // reports ready while these texts are still stale.
            this.isMainSkillPrepared = true;
        }

        /// <summary>主命スキルのエリア設定</summary>
        private void SetMainSkillArea(Option<SkillAreaData> option)
        {
            // The fallback path keeps the area image filled in instead of disabling it, unlike the
            // badge and weapon images.
            LoadImage(this.mainSkillAreaImage, option.Map(data => data.AreaImagePath).GetOrElse(SkillAreaData.undefinedAreaImageFullPath), true);
        }

        /// <summary>キャラクターのCV設定</summary>
        private void SetCharacterVoice(Option<HeroData> option)
        {
            // The "CV." prefix is added only when a hero exists; otherwise the label is left
            // empty.
            this.characterVoiceText.text = option
                .Map(hero => "CV." + hero.characterVoice)
                .GetOrElse(string.Empty);
        }
    }
}
