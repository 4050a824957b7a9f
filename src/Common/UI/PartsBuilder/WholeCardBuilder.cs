/*
 * Card image builder for the full card view. It supplies the detail-size card image, frame and
 * fallback paths. After the card image loads, it loads the frame prefab and adds rarity stars and
 * a limit-break mark under framePosition. The stars and the mark are instantiated once from
 * prefabs, then rebuilt and toggled on each load. The two show flags change the instances that
 * already exist right away, and also govern what later loads create.
 */
using UnityEngine;
using UnityEngine.UI;
using Belretec.Common.Storage;

namespace Belretec.Common.UI.PartsBuilder
{
    public class WholeCardBuilder: CardImageBuilder
    {
        [SerializeField]
        private RarityStarsOnWholeFrame rarityStarsPrefab;
        [SerializeField]
        private LimitBreakMarkOnWholeFrame limitBreakMarkPrefab;

        private RarityStarsOnWholeFrame rarityStars;
        private LimitBreakMarkOnWholeFrame limitBreakMark;

        private bool showRarityStars = true;
        private bool showLimitBreakMark = true;

        protected override string NoBrowsableCardPath
        {
            get { return CardData.noBrowsableCardDetailPath; }
        }

        protected override string GetCardImagePath(CardData cardData)
        {
            return cardData.CardDetailImagePath;
        }

        protected override string GetFrameImagePath(RarityData rarityData)
        {
            return rarityData.CardFrameDetailPrefabPath;
        }

        /// <summary>
        /// The rarity stars and limit-break mark are updated only if the frame loaded. onLoaded is
        /// passed the result either way.
        /// </summary>
        protected override void PostLoadCardImage(CardData cardData, System.Action<bool> onLoaded ,long? limitBreak = null)
        {
            LoadFramePrefab(cardData, success =>
            {
                if (success)
                {
                    if ( this.showRarityStars )
                    {
                        if ( this.rarityStars == null )
                        {
                            this.rarityStars = GameObject.Instantiate(this.rarityStarsPrefab);
                            this.rarityStars.transform.SetParent(this.framePosition, false);
                        }
                        this.rarityStars.Build(cardData.id);
                    }
                    // Runs even when the stars are turned off, so an existing instance is hidden.
                    if ( this.rarityStars != null )
                    {
                        this.rarityStars.gameObject.SetActive(this.showRarityStars);
                    }
                    // The mark needs a positive limitBreak. A null or 0 value neither creates the
                    // mark nor leaves an existing one visible.
                    if ( this.showLimitBreakMark && limitBreak != null && (long)limitBreak > 0 )
                    {
                        if ( this.limitBreakMark == null )
                        {
                            this.limitBreakMark = GameObject.Instantiate(this.limitBreakMarkPrefab);
                            this.limitBreakMark.transform.SetParent(this.framePosition, false);
                        }
                        this.limitBreakMark.Build(cardData.id, (long)limitBreak);
                    }
                    if ( this.limitBreakMark != null )
                    {
                        this.limitBreakMark.gameObject.SetActive(this.showLimitBreakMark && limitBreak != null && (long)limitBreak > 0);
                    }
                }
                onLoaded.SafeCall(success);
            });
        }

        /// <summary>
        /// If the stars have not been created yet, setting this to true shows them only after the
        /// next load.
        /// </summary>
        public void SetActiveRarityStarts(bool value)
        {
            showRarityStars = value;
            if ( this.rarityStars != null )
            {
                this.rarityStars.gameObject.SetActive(value);
            }
        }
        /// <summary>
        /// Same pattern as the stars: an existing mark toggles at once, and the flag also gates the
        /// mark on later loads.
        /// </summary>
        public void SetActiveLimitBreakMark(bool value)
        {
            showLimitBreakMark = value;
            if ( this.limitBreakMark != null )
            {
                this.limitBreakMark.gameObject.SetActive(value);
            }
        }

        /// <summary>
        /// Hides or shows the whole frame, including the stars and mark placed under framePosition.
        /// </summary>
        public void SetActiveFrame(bool value)
        {
            this.framePosition.gameObject.SetActive(value);
        }
    }
}
