/*
 * Fills one evolution scroll item for a given owned card id. Init makes the item visible and sets
 * its selected flag from the screen's shared selection. It then draws the card parameters, the
 * rarity-point and experience gauges, the evolve icons, the star row, the hero name and the
 * thumbnail, using the owned card cache and the card data. Builders are reused for different ids,
 * so the shown id is stored, and a one-time subscription to selected-card changes keeps the flag
 * in sync. Hide only drops the canvas alpha to zero.
 */
using System.Collections.Generic;
using Belretec.Card.UI.Parts.Parameter;
using Belretec.Common;
using Belretec.Common.Cache;
using Belretec.Common.Storage;
using Belretec.Common.UI;
using Belretec.Common.UI.PartsBuilder;
using Belretec.Common.UI.SavingScroll;
using Belretec.Network.API.Models;
using Belretec.Network.API.Models.Responses;
using UnityEngine;
using UnityEngine.UI;
using OwnedCardsCache = Belretec.Common.Cache.BaseCache<Belretec.Common.Cache.OwnedCardsCache, Belretec.Network.API.Models.Responses.OwnedCardsResponseInfo>;

namespace Belretec.Card.UI.Evolution
{
    public class EvolutionScrollItemBuilder : AutoMoveScrollItemBuilder<EvolutionScrollItem>
    {
        /// <summary>
        /// UI全体の表示/非表示を制御するコンポーネント。
        /// </summary>
        [SerializeField] private CanvasGroup canvasGroup;
        [SerializeField] private Text heroName;

        // 進化/突破可能アイコン
        [SerializeField] private Image canEvolveImage;

        // 進化/突破上限アイコン
        [SerializeField] private Image evolveLimitImage;

        [SerializeField] private CardParameterUI cardParameter;


        // 突破ゲージ ＆ テキスト
        [SerializeField] private Gauge rarityPointGaugeForMax;

        // 経験値ゲージ ＆ テキスト
        [SerializeField] private Gauge experienceGaugeForMax;

        // 星用UIの画像リスト
        [SerializeField] private List<Image> stars;

        // 星（オン）
        [SerializeField] private Sprite starOnSprite;

        // 星（オフ）
        [SerializeField] private Sprite starOffSprite;

        //誰のスクロールアイテムか？
        private long displayedOwnedCardId = -1;

        // サムネカード
        [SerializeField] private RectTransform thumbnailTransform;

        /// <summary>
        /// サムネビルダー
        /// </summary>
        private ThumbnailCardBuilder thumbnailCardBuilder;

        /// <summary>
        /// Guards InitNotify so the subscription and thumbnail creation happen once per builder,
        /// even though Init runs on every reuse.
        /// </summary>
        private bool init;
        
        private void InitNotify()
        {
            if (!init)
            {
                EvolutionUIRoot.Instance.Variables.SelectedOwnedCard.Changing += OnSelectionNotified;
                InitComponents();
            }

            init = true;
        }

        /// <summary>
        /// 初期化を行います。
        /// </summary>
        protected void InitComponents()
        {
            // サムネ画像を表示する
            thumbnailCardBuilder = ThumbnailCardAssets.Instance.InstantiateThumbnailCard(transform);
            // Passing false keeps the thumbnail's local layout when it is moved under
            // thumbnailTransform.
            thumbnailCardBuilder.transform.SetParent(thumbnailTransform, false);
        }

        protected override void Init(long ownedCardId)
        {
            // 有効化する。
            canvasGroup.alpha = 1.0f;

            // A null selection or a different id leaves the item unselected.
            var selectedOwnedId = EvolutionUIRoot.Instance.Variables.SelectedOwnedCardId.Value;
            scrollItem.IsSelected = selectedOwnedId.HasValue && selectedOwnedId.Value == ownedCardId;
            // Stored before InitNotify so that later selection changes are compared with the newly
            // shown card.
            displayedOwnedCardId = ownedCardId;

            // The first call subscribes and creates the thumbnail builder, which the thumbnail
            // lines below need.
            InitNotify();

            // セット
            InitEvolutionStatus(ownedCardId);

            // サムネセット
            thumbnailCardBuilder.SetThumbnailByOwnedCardId(ownedCardId);
            thumbnailCardBuilder.Build();
        }

        /// <summary>
        /// If the owned card is missing from the cache, only the parameters are set and an error is
        /// logged. The gauges, icons, stars and name then keep what the previous card drew.
        /// </summary>
        private void InitEvolutionStatus(long ownedCardId)
        {
            // カードパラメータを表示する
            cardParameter.Set(ownedCardId);

            // 進化/突破可能アイコン
            // 進化/突破上位アイコン
            OwnedCardsCache.Instance.SafeGetById(ownedCardId).Match(ownedCard => { InitOwnedCardEvolutionStatus(ownedCard); }, () => { Debug.LogError("cannot load owned card info: " + ownedCardId); });
        }

        private void InitOwnedCardEvolutionStatus(OwnedCardInfo ownedCard)
        {
            // 品質ポイント
            var rarityPointNecessaryForEvolutionOrLimitBreak = ownedCard.RarityPointNecessaryForEvolutionOrLimitBreak;
            // Example: rarityPoint 30 with 50 needed fills the gauge to 30 of 50. When no
            // requirement is defined, the gauge is shown full as 1 of 1.
            if (rarityPointNecessaryForEvolutionOrLimitBreak.IsDefined)
            {
                var rarityPointMax = rarityPointNecessaryForEvolutionOrLimitBreak.Get();
                rarityPointGaugeForMax.SetCurrent(ownedCard.rarityPoint, rarityPointMax);
            }
            else
            {
                rarityPointGaugeForMax.SetCurrent(1, 1); // 一個も突破不可能なレアリティは存在しない。
            }

            // 経験値
            var expNecessaryForEvolutionOrLimitBreak = ownedCard.ExpNecessaryForEvolutionOrLimitBreak;
            // Same rule for experience: an undefined requirement shows a full 1 of 1 gauge.
            if (expNecessaryForEvolutionOrLimitBreak.IsDefined)
            {
                var expMax = expNecessaryForEvolutionOrLimitBreak.Get();
                experienceGaugeForMax.SetCurrent(ownedCard.exp, expMax);
            }
            else
            {
                experienceGaugeForMax.SetCurrent(1, 1); // 一個も突破不可能なレアリティは存在しない。
            }

            // 星UI
            ownedCard.CardData.Match(cardData => { BuildByCardData(cardData); }, () => { Debug.LogError("cannot load card data: " + ownedCard.cardId); });

            canEvolveImage.gameObject.SetActive(ownedCard.CanEvolveOrDoLimitBreak);
            // The limit icon appears only when neither an evolved state nor a limit-break state
            // exists for the card.
            evolveLimitImage.gameObject.SetActive(!ownedCard.EvolvedStateOrDoneLimitBreakStateExists);
        }

        protected void BuildByCardData(CardData cardData)
        {
            // 星マーク
            for (var i = 0; i < stars.Count; i++)
            {
                // Example with MaxRarityId 5, rarityId 3 and six images: stars 0–2 show on, stars
                // 3–4 show off, and star 5 is hidden.
                if (i >= cardData.MaxRarityId)
                {
                    stars[i].enabled = false;
                }
                else
                {
                    stars[i].enabled = true;

                    if (i >= cardData.rarityId)
                    {
                        stars[i].sprite = starOffSprite;
                    }
                    else
                    {
                        stars[i].sprite = starOnSprite;
                    }
                }
            }

            // 属して居るヒーロー名
            cardData.HeroData.Match(heroData => { BuildByHeroData(heroData); }, () => { Debug.LogError("cannot load hero data: " + cardData.heroId); });
        }

        protected void BuildByHeroData(HeroData heroData)
        {
            heroName.text = heroData.mainName;
        }

        /// <summary>
        /// 選択しているカードが変更したときに呼ばれる。
        /// </summary>
        /// <param name="selectedOwnedCard">選択しているカードデータ。</param>
        private void OnSelectionNotified(OwnedCardInfo selectedOwnedCard)
        {
            // Runs on every change of the shared selection, including a null selection, which
            // clears the flag on every subscribed item.
            scrollItem.IsSelected = selectedOwnedCard != null && selectedOwnedCard.id == displayedOwnedCardId;
        }

        /// <summary>
        /// Only transparency changes; the item stays active and keeps its last drawn content until
        /// the next Init.
        /// </summary>
        protected override void Hide()
        {
            // 無効化する。
            canvasGroup.alpha = 0f;
        }
    }
}
