/*
 * One bench slot in the deck select list. Start loads the ribbon frame and the no-browse sprites
 * from color data keyed by benchIndex. Build looks an owned card id up in OwnedCardsCache. A found
 * card shows its thumbnail, level and hero name, and a long press opens its detail; any other id
 * hides the slot. The thumbnail builder is created on the first show and reused afterwards.
 */
using Belretec.Card.UI.Selection;
using Belretec.Card.UI.CardDetail;
using Belretec.Common;
using Belretec.Common.Cache;
using Belretec.Common.Sounds.CriWare;
using Belretec.Common.UI;
using Belretec.Common.UI.Input;
using Belretec.Common.UI.Input.Single;
using Belretec.Common.UI.PartsBuilder;
using Belretec.Common.UI.SavingScroll;
using Belretec.Common.Storage;
using Belretec.Constants;
using Belretec.Network.API.Models.Responses;
using Elrezo;
using Belretec.Network;
using Belretec.Network.API.Models;
using Belretec.Home;
using Belretec.User;
using Belretec.Battle.Formation;
using Belretec.Card.UI.FormationDetail;
using UnityEngine;
using UnityEngine.UI;

namespace Belretec.Card.UI.DeckSelect
{
    public class DeckSelectListBenchItemBuilder : BuilderBase<long>
    {
        /// <summary>
        /// Serves both as this slot's position and as the key into ColorStorage in Start.
        /// </summary>
        [SerializeField] private long benchIndex;
        [SerializeField] private Transform cardParent;
        [SerializeField] private Image noBrowseableImage;
        [SerializeField] private Image frameImage;
        [SerializeField] private Text nameText;
        [SerializeField] private SingleTouchEventTrigger singleTouchEventTrigger;

        private ThumbnailCardBuilder cardBuilder;

        public void Start()
        {
            var colorOpt = ColorStorage.Instance.GetColorData(benchIndex);
            // With no color data the slot logs and keeps the sprites already set on its images.
            if (colorOpt.IsEmpty)
            {
                Debug.Log("not found color " + benchIndex);
                return;
            }

            var colorData = colorOpt.Get();
            frameImage.sprite           = Resources.Load<Sprite>(colorData.DeckSelectRibbonFrameImagePath);
            noBrowseableImage.sprite     = Resources.Load<Sprite>(colorData.DeckSelectNoBrowseableImagePath);
        }


        /// <summary>
        /// 所持カードの id でビルドを行う
        /// </summary>
        public override void Build(long id)
        {
            var ownedCardInfoOpt = OwnedCardsCache.Instance.SafeGetById(id);
            // Any id the cache does not hold hides the slot rather than failing.
            if (ownedCardInfoOpt.IsEmpty)
            {
                HideCard();
                return;
            }

            ShowCard(ownedCardInfoOpt.Get());
        }

        /// <summary>
        /// サムネイル表示を行うビルダーをインスタンス化して返す
        /// </summary>
        /// <param name="parent">親 Transform</param>
        /// <returns>サムネイル表示を行うビルダークラス</returns>
        protected ThumbnailCardBuilder GetBuilder(Transform parent)
        {
            var builder = ThumbnailCardAssets.Instance.InstantiateThumbnailCard(parent);
            // The bottom band pairs the "Lv" heading set here with the level that ShowCard writes
            // into BottomText.
            builder.SetBottomBandEnabled(true);
            builder.HeadText.text = "Lv";
            return builder;
        }

        /// <summary>
        /// 所持カードを表示する
        /// </summary>
        protected void ShowCard(OwnedCardInfo info)
        {
            // Created once per slot and reused, so repeated builds do not add more thumbnails
            // under cardParent.
            if (cardBuilder == null)
            {
                cardBuilder = this.GetBuilder(cardParent);
            }
            // Reactivated because HideCard may have deactivated it on an earlier build.
            cardBuilder.gameObject.SetActive(true);
            cardBuilder.SetThumbnailByOwnedCardId(info.id);
            cardBuilder.BottomText.text = info.Level.ToString();
            cardBuilder.Build();
            // The name is written only when both the card data and its hero data exist; otherwise
            // nameText keeps its previous text.
            info.CardData
                .FlatMap(cardData => cardData.HeroData)
                .Foreach(heroData =>
            {
                if (nameText != null)
                {
                    nameText.text = heroData.mainName;
                }
            });

            // Replacing the listener keeps one long-press action, which opens detail for the card
            // of the latest build.
            singleTouchEventTrigger.onLongPress.RemoveAllListeners();
            singleTouchEventTrigger.onLongPress.AddListener(() => {
                CardDetailUI.OpenByOwnedCardInfo(info, gameObject.scene,true);
            });
        }

        /// <summary>
        /// 所持カードを非表示にする
        /// </summary>
        protected void HideCard()
        {
            if (cardBuilder != null)
            {
                cardBuilder.gameObject.SetActive(false);
            }
            // Clears the name and the long press so a hidden slot shows no name and opens no
            // detail.
            this.nameText.text = string.Empty;
            singleTouchEventTrigger.onLongPress.RemoveAllListeners();
        }
    }
}
