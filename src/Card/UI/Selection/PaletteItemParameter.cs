/*
 * Each PaletteItemParameter subclass describes one visual state of a palette thumbnail together
 * with its PaletteItemState. SelectManager.GetPaletteItemParameter chooses one per owned card. The
 * palette builder first calls InitThumbnailCard to clear the cover, gray cover, ribbon and center
 * text, then calls SetThumbnailCard to apply the chosen subclass's changes. Several subclasses
 * derive their look from the card's bench slot index.
 */
using Belretec.Common.UI.PartsBuilder;
using Belretec.Common.Enum;

namespace Belretec.Card.UI.Selection
{
    public abstract class PaletteItemParameter
    {
        public abstract PaletteItemState State { get; }
        public abstract void SetThumbnailCard(ThumbnailCardBuilder thumbnailCard);

        /// <summary>
        /// Resets the thumbnail to the blank look that every subclass builds on; it is called
        /// before SetThumbnailCard so that states do not leak between redraws.
        /// </summary>
        public static void InitThumbnailCard(ThumbnailCardBuilder thumbnailCard)
        {
            thumbnailCard
                .SetCoverState(CoverState.None)
                .SetGrayCover(false)
                .HideDeckRibbon();
            thumbnailCard.CenterText.text = string.Empty;
        }
    }

    public class PaletteItemParameterBench : PaletteItemParameter
    {
        private string centerText;

        public PaletteItemParameterBench(SelectManager selectionManager, long ownedCardId)
        {
            // Shows the one-based slot number: slot index 0 gives "1" and index 2 gives "3". A
            // card not on the bench gets -1 from GetBenchIndex and so shows "0". The text is fixed
            // at construction, so a new instance is needed after the bench changes.
            this.centerText = (selectionManager.GetBenchIndex(ownedCardId) + 1) + "";
        }

        public override PaletteItemState State
        {
            get { return PaletteItemState.Bench; }
        }

        public override void SetThumbnailCard(ThumbnailCardBuilder thumbnailCard)
        {
            thumbnailCard.SetGrayCover(true)
                .SetCoverState(CoverState.SelectingWithCircle);
            thumbnailCard.CenterText.text = centerText;
        }
    }

    public class PaletteItemParameterDeck : PaletteItemParameter
    {
        private bool grayCover;
        private PaletteItemState state;

        public PaletteItemParameterDeck(PaletteItemState state, bool grayCover = true)
        {
            this.state = state;
            this.grayCover = grayCover;
        }

        public override PaletteItemState State
        {
            get { return state; }
        }

        public override void SetThumbnailCard(ThumbnailCardBuilder thumbnailCard)
        {
            // The ribbon is always Red here, whatever state was passed in; grayCover defaults to
            // true.
            thumbnailCard.SetGrayCover(grayCover)
                .SetDeckRibbon(UnitColor.Red);
        }
    }

    public class PaletteItemParameterDeckRibbon : PaletteItemParameter
    {
        UnitColor unitColor;
        private bool grayCover;

        public PaletteItemParameterDeckRibbon(SelectManager selectionManager, long ownedCardId, bool grayCover = true)
        {
            // The bench slot index is cast straight to UnitColor, so slot 0 gives the colour whose
            // value is 0 and slot 1 the colour valued 1; a card not on the bench gives -1.
            this.unitColor = (UnitColor)selectionManager.GetBenchIndex(ownedCardId);
            this.grayCover = grayCover;
        }

        public override PaletteItemState State
        {
            get { return PaletteItemState.Deck; }
        }

        public override void SetThumbnailCard(ThumbnailCardBuilder thumbnailCard)
        {
            thumbnailCard.SetGrayCover(grayCover)
                .SetDeckRibbon(unitColor);
        }
    }

    public class PaletteItemParameterGrayCover : PaletteItemParameter
    {
        private PaletteItemState state;

        public PaletteItemParameterGrayCover(PaletteItemState state)
        {
            this.state = state;
        }

        public override PaletteItemState State
        {
            get { return state; }
        }

        public override void SetThumbnailCard(ThumbnailCardBuilder thumbnailCard)
        {
            // Adds only the gray cover; everything else stays as InitThumbnailCard left it.
            thumbnailCard.SetGrayCover(true);
        }
    }

    public class PaletteItemParameterNoSet : PaletteItemParameter
    {
        private PaletteItemState state;

        public PaletteItemParameterNoSet(PaletteItemState state)
        {
            this.state = state;
        }

        public override PaletteItemState State
        {
            get { return state; }
        }

        /// <summary>
        /// Applies nothing and leaves the blank look from InitThumbnailCard; SelectManager's
        /// default GetPaletteItemParameter returns this class with PaletteItemState.None.
        /// </summary>
        public override void SetThumbnailCard(ThumbnailCardBuilder thumbnailCard)
        {
        }
    }

    public class PaletteItemParameterSelecting : PaletteItemParameter
    {
        public override PaletteItemState State
        {
            get { return PaletteItemState.Selecting; }
        }

        public override void SetThumbnailCard(ThumbnailCardBuilder thumbnailCard)
        {
            thumbnailCard.SetCoverState(CoverState.Selecting);
        }
    }

    public class PaletteItemParameterSelectingDeckRibbon : PaletteItemParameter
    {
        UnitColor unitColor;

        public PaletteItemParameterSelectingDeckRibbon(SelectManager selectionManager, long ownedCardId)
        {
            // Uses the same slot-index-to-colour cast as PaletteItemParameterDeckRibbon, computed
            // once when the parameter is built.
            this.unitColor = (UnitColor)selectionManager.GetBenchIndex(ownedCardId);
        }

        public override PaletteItemState State
        {
            get { return PaletteItemState.Selecting; }
        }

        public override void SetThumbnailCard(ThumbnailCardBuilder thumbnailCard)
        {
            thumbnailCard
                .SetCoverState(CoverState.Selecting)
                .SetGrayCover(true)
                .SetDeckRibbon(unitColor);
        }
    }

    public class PaletteItemParameterSolvent : PaletteItemParameter
    {
        private bool isInDeck;

        public PaletteItemParameterSolvent(bool isInDeck)
        {
            this.isInDeck = isInDeck;
        }

        public override PaletteItemState State
        {
            get { return PaletteItemState.Solvent; }
        }

        public override void SetThumbnailCard(ThumbnailCardBuilder thumbnailCard)
        {
            thumbnailCard.SetGrayCover(true);
            // isInDeck only chooses between the Red ribbon and no ribbon; the gray cover and the
            // fixed center label are applied either way.
            if (isInDeck)
            {
                thumbnailCard.SetDeckRibbon(UnitColor.Red);
            }
            else
            {
                thumbnailCard.HideDeckRibbon();
            }

            thumbnailCard.CenterText.text = "選択中";
        }
    }
}
