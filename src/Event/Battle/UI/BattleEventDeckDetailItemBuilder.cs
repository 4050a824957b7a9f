/*
 * Renders one card slot of a ranked deck from a battle history card entry. The first successful
 * Build looks up the card's color data, loads the frame and no-browse sprites, and instantiates a
 * thumbnail under the card parent. Later calls reuse that thumbnail. Every Build turns the entry
 * into an owned-card model, fills the thumbnail, level and hero name, and rebinds the long-press
 * preview to the latest card.
 */
using Belretec.Card.UI.CardDetail;
using Belretec.Common.Sounds.CriWare;
using Belretec.Common.Storage;
using Belretec.Common.UI.Input.Single;
using Belretec.Common.UI.PartsBuilder;
using Belretec.Constants;
using Belretec.Network.API.Models;
using UnityEngine;
using UnityEngine.UI;

namespace Belretec.Event.Battle.UI
{
    public class BattleEventDeckDetailItemBuilder : MonoBehaviour
    {
        [SerializeField]
        private Image noBrowseableImage;

        [SerializeField]
        private Image frameImage = null;

        [SerializeField]
        private RectTransform cardParentTransform = null;

        [SerializeField]
        private Text levelValueText = null;

        [SerializeField]
        private Text nameText = null;

        [SerializeField]
        private SingleTouchEventTrigger singleTouchEventTrigger = null;

        /// <summary>
        /// Stays null until a Build gets past the color lookup, so it also marks the slot as set
        /// up, and the color sprites and thumbnail are created only once.
        /// </summary>
        private ThumbnailCardBuilder thumbnailCardBuilder;

        public void Build(BattleHistoryCardInfo cardInfo)
        {
            if (thumbnailCardBuilder == null)
            {
                var optionColorData = BaseStorage<ColorStorage, ColorData>.Instance.GetColorData(cardInfo.color);
                // An unknown color returns before anything is created, which leaves the slot
                // blank; the next Build repeats the lookup.
                if (optionColorData.IsEmpty)
                {
                    Debug.Log("not found color " + cardInfo.color);
                    return;
                }
                var colorData = optionColorData.Get();
                frameImage.sprite = Resources.Load<Sprite>(colorData.DeckSelectRibbonFrameImagePath);
                noBrowseableImage.sprite = Resources.Load<Sprite>(colorData.DeckSelectNoBrowseableImagePath);

                thumbnailCardBuilder = ThumbnailCardAssets.Instance.InstantiateThumbnailCard(cardParentTransform);
                thumbnailCardBuilder.SetBottomBandEnabled(true);
                thumbnailCardBuilder.HeadText.text = "Lv";
            }
            var ownedCardInfo = new Network.API.Models.OwnedCardInfo(OwnedCardInfo.UndefinedId, cardInfo.cardId, cardInfo.exp, cardInfo.rarityPoint, false, cardInfo.limitLevelRarityId);
            thumbnailCardBuilder.SetThumbnailByOwnedCardInfo(ownedCardInfo);
            // The head text was set to "Lv" at creation, so the bottom band reads as the level
            // derived by the owned-card model.
            thumbnailCardBuilder.BottomText.text = ownedCardInfo.Level.ToString();
            thumbnailCardBuilder.Build();
            // カードプレビュー用
            singleTouchEventTrigger.onLongPress.RemoveAllListeners();
            // Because listeners are cleared first, rebuilding the slot leaves a single long-press
            // handler, and that handler opens the detail of the card from the most recent Build.
            singleTouchEventTrigger.onLongPress.AddListener(() =>
            {
                CardDetailUI.OpenByOwnedCardInfo(
                    ownedCardInfo, gameObject.scene, false);
                SoundConst.OKSEPath.Play();
            });
            // Falls back to an empty name when either the card data or its hero data is absent.
            nameText.text = ownedCardInfo.CardData.FlatMap(x => x.HeroData).Map(x => x.mainName).GetOrElse(string.Empty);
        }
    }
}
