/*
 * Builds and drives a horizontal, wrap-around carousel of first-companion cards. Build creates a
 * fixed pool of card objects centred on the middle card ID, lays them out one CardInterval apart,
 * and records world-space fade bounds from the cards two and three slots from the centre. Card
 * indices are logical and unbounded, and FixedIndex wraps them onto firstCardIds. When the root's
 * SelectingIndex changes, the matching pooled card becomes CurrentCenterCard. Each frame, Update
 * then eases cardAreaParent so that card reaches the origin, recycles cards between the two ends
 * to keep the band filled, and recomputes each card's alpha.
 */
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using UnityEngine.UI;

using Elrezo;

using Belretec.Common;
using Belretec.Common.Storage;
using Belretec.Common.UI;

namespace Belretec.Tutorial.FirstCharacter
{
    /// <summary>
    /// 最初の仲間選択UIの選択画面構築クラス
    /// </summary>
    public class FirstCharacterUIBuilderSelecting : MonoBehaviour
    {
        /// <summary>
        /// Horizontal spacing between neighbouring cards, in anchored units. It is used both for
        /// the initial layout and when a recycled card is placed next to the current end card.
        /// </summary>
        private const float CardInterval = 270f;
        private const string TopTextMessage = "最初の仲間を選択してください";

        [SerializeField] private Text topText = null;

        [SerializeField] private RectTransform backgroundParent = null;

        [SerializeField] private RectTransform cardAreaParent    = null;
        [SerializeField] private RectTransform cardVisibleArea   = null;
        [SerializeField] private FirstCardRoot firstCardPrefab   = null;
        [SerializeField] private Text          explanationText   = null;
        [SerializeField] private TilePatternBackground tilePatternBackgroundPrefab = null;

        /// <summary>
        /// Replaced in Build by the list passed in. FixedIndex and CardIdOfIndex wrap logical
        /// indices into this list.
        /// </summary>
        private List<long> firstCardIds = new List<long>();
        /// <summary>
        /// The pool, kept in left-to-right order. UpdateCardEnds relies on First() and Last() being
        /// the outermost cards, so recycled cards are appended or inserted at the matching end.
        /// </summary>
        private List<FirstCardRoot> firstCards = new List<FirstCardRoot>();

        public int Count => firstCardIds.Count;
        public FirstCardRoot CurrentCenterCard { get; private set; } = null;

        /// <summary>
        /// Linear search by logical Index. It returns null when no pooled card currently carries
        /// that index, for example before Build runs or when the index has scrolled out of the
        /// pool.
        /// </summary>
        public FirstCardRoot FirstCard(int index) => firstCards.Where(card => card.Index == index).FirstOrDefault();

        private struct FadePosition
        {
            public float begin;
            public float end;

            /// <summary>
            /// Maps world x to an opacity: clamped InverseLerp from begin to end, complemented,
            /// then squared. Example: begin 100, end 200, x 150 gives t = 0.5, then 0.5, then 0.25.
            /// Cards before begin get 1, cards past end get 0. A reversed range such as the left
            /// fade works the same way.
            /// </summary>
            public float Alpha(FirstCardRoot card)
            {
                float x = card.transform.position.x;

                float inverseLerp = Mathf.Clamp01(Mathf.InverseLerp(begin, end, x));
                float alpha = 1f - inverseLerp;

                float power = alpha * alpha;
                return power;
            }
        }

        /// <summary>
        /// Per-second easing factor. dr = min(10 × deltaTime, 1), so at 60 fps each frame closes
        /// about one sixth of the remaining gap.
        /// </summary>
        private const float decelerationRate = 10f;

        private FadePosition leftFade;
        private FadePosition rightFade;
        private const int visibleCount = 5;

        /// <summary>
        /// Makes Build run only once and keeps Update idle until it has run.
        /// </summary>
        private bool isBuilt = false;

        /// <summary>
        /// Stays false until Build has filled the pool, then requires every card to report ready.
        /// </summary>
        public bool IsPrepared => firstCards.Count > 0 && firstCards.All(c => c.IsPrepared);

        public void Build(List<long> tutorialFirstCardIds)
        {
            if (isBuilt)
            {
                return;
            }
            isBuilt = true;

            var background = CommonUIInstantiater.UIBackgroundUsingPrefab(tilePatternBackgroundPrefab, backgroundParent);
            background.SetEffectType(BackgroundEffectType.Gradation);
            var p = new Belretec.Home.UI.HomeEntrance.HomeEntranceUIParameter();
            background.SetColor(p.BrightBackgroundColor, p.DarkBackgroundColor);

            // Middle position of the ID list: 5 IDs give 2, 4 IDs give 1 (the lower middle).
            int CARD_COUNT      = tutorialFirstCardIds.Count;
            int CENTER_IN_COUNT = (CARD_COUNT - 1) / 2;
            firstCardIds        = tutorialFirstCardIds;

            // The pool holds at least visibleCount cards plus the two fade slots and one spare per
            // side, so a card can be recycled off one end before a gap shows on the other.
            int FILL_CARD_COUNT = FillCardCount();
            // Pool size example: FillCardCount 3 gives max(5, 3) + 4 = 9 cards.
            for (int i = 0; i < Mathf.Max(visibleCount, FILL_CARD_COUNT) + 4; i++)
            {
                FirstCardRoot card = Instantiate(firstCardPrefab);

                // Logical index spread so the pool is centred on the middle card; with 9 pool
                // cards and centre 2, j runs from -2 to 6.
                int j = CENTER_IN_COUNT - (Mathf.Max(visibleCount, FILL_CARD_COUNT) + 4) / 2 + i;

                firstCards.Add(card);
                // Passing false keeps the later anchoredPosition relative to cardAreaParent
                // instead of preserving world position.
                card.transform.SetParent(cardAreaParent, false);
                float all_width = CardInterval;

                // Offset from the centre card. With centre 2, j = 4 gives x = 540 and j = -1 gives
                // x = -810.
                float j_to_X = ((float)j - CENTER_IN_COUNT) * all_width;
                    (card.transform as RectTransform).anchoredPosition = new Vector2(j_to_X, 0);

                // Fade bounds are taken in world space at build time. Cards start fading two slots
                // from the centre and are fully transparent three slots out. This needs the pool
                // to reach at least three slots each side.
                if (j - CENTER_IN_COUNT ==  2) rightFade.begin = card.transform.position.x;
                if (j - CENTER_IN_COUNT ==  3) rightFade.end   = card.transform.position.x;
                if (j - CENTER_IN_COUNT == -2) leftFade.begin  = card.transform.position.x;
                if (j - CENTER_IN_COUNT == -3) leftFade.end    = card.transform.position.x;

                // A negative j still gets a card ID through FixedIndex. For example, j = -1 with 5
                // IDs uses the ID at position 4.
                card.Init(j, CardIdOfIndex(j));
            }

            UpdateCardAlpha();
            topText.text = TopTextMessage;
        }

        /// <summary>
        /// Does nothing until a centre card has been chosen, which happens only through
        /// OnSelectingCardIdChanging.
        /// </summary>
        private void Update()
        {
            if (!isBuilt || CurrentCenterCard == null)
            {
                return;
            }
            UpdateCards();
        }

        private void UpdateCards()
        {
            float dr = Mathf.Min(decelerationRate * Time.deltaTime, 1.0f);

            // Target for the parent: the negative of the centre card's local position, so that
            // card ends up at the parent's origin.
            Vector2 selectCardPos = -CurrentCenterCard.GetComponent<RectTransform>().anchoredPosition;

            // Within 0.5 units (squared distance 0.25) the carousel is treated as settled, and no
            // recycling or alpha work runs.
            if (Vector2.SqrMagnitude(cardAreaParent.anchoredPosition - selectCardPos) < 0.25f) return;

            cardAreaParent.anchoredPosition = Vector2.Lerp(cardAreaParent.anchoredPosition, selectCardPos, dr);

            // On arrival the parent is snapped to the target, then FixPositions moves that offset
            // into the cards. The centre card's local x then becomes 0, so the next frame's target
            // is 0 and the early return applies.
            if (Vector2.SqrMagnitude(cardAreaParent.anchoredPosition - selectCardPos) < 0.25f)
            {
                cardAreaParent.anchoredPosition = selectCardPos;
                FixPositions();
            }

            UpdateCardEnds();
            UpdateCardAlpha();
        }

        /// <summary>
        /// Zeroes the parent and shifts every card by the same amount, so world positions (and thus
        /// the fade bounds) are unchanged while local coordinates stop drifting.
        /// </summary>
        private void FixPositions()
        {
            float adjustX = cardAreaParent.anchoredPosition.x;
            cardAreaParent.anchoredPosition = Vector2.zero;

            foreach (FirstCardRoot card in firstCards)
            {
                RectTransform rectTransform = card.transform as RectTransform;
                Vector2 newPos = rectTransform.anchoredPosition;
                rectTransform.anchoredPosition = new Vector2(newPos.x + adjustX, newPos.y);
            }
        }

        /// <summary>
        /// While the rightmost card lies inside the band from leftFade.end to rightFade.end, the
        /// leftmost card is moved one interval to its right with Index + 1. The second loop does
        /// the mirror image for the left end. Indices keep growing or shrinking, and card IDs wrap
        /// through CardIdOfIndex.
        /// </summary>
        private void UpdateCardEnds()
        {
            while (IsVisible(firstCards.Last()))
            {
                FirstCardRoot left = firstCards.First();
                FirstCardRoot right = firstCards.Last();
                firstCards.Remove(left); 

                int firstCardRootFirstCardId = right.Index+ 1;
                float x = (right.transform as RectTransform).anchoredPosition.x + CardInterval;

                left.Init(firstCardRootFirstCardId, CardIdOfIndex(firstCardRootFirstCardId));
                (left.transform as RectTransform).anchoredPosition = new Vector2(x, 0);

                firstCards.Add(left);

                // Each recycled card is told the current centre index after its re-Init.
                left.OnSelectingCardIdChanging(CurrentCenterCard.Index);

            }

            while (IsVisible(firstCards.First()))
            {
                FirstCardRoot left = firstCards.First();
                FirstCardRoot right = firstCards.Last();
                firstCards.Remove(right); 

                int firstCardRootFirstCardId = left.Index - 1;
                float x = (left.transform as RectTransform).anchoredPosition.x - CardInterval;

                right.Init(firstCardRootFirstCardId, CardIdOfIndex(firstCardRootFirstCardId));
                (right.transform as RectTransform).anchoredPosition = new Vector2(x, 0);

                firstCards.Insert(0, right);

                right.OnSelectingCardIdChanging(CurrentCenterCard.Index);

            }
        }

        /// <summary>
        /// Taking the minimum of both fades means a card is dimmed by whichever side it is nearer;
        /// cards between the two begin points stay at 1.
        /// </summary>
        private void UpdateCardAlpha()
        {
            foreach (FirstCardRoot card in firstCards)
                card.GetComponent<CanvasGroup>().alpha = Mathf.Min(leftFade.Alpha(card), rightFade.Alpha(card));
        }

        /// <summary>
        /// Inclusive band in world x, from the far end of the left fade to the far end of the right
        /// fade.
        /// </summary>
        private bool IsVisible(FirstCardRoot card)
        {
            float cardX = card.transform.position.x;
            return leftFade.end <= cardX && cardX <= rightFade.end;
        }

        /// <summary>
        /// Wraps any int into 0..count-1 and requires a non-empty list. A negative index is first
        /// raised by enough multiples of count. Example, count 4: -5 gives (5 + 3) / 4 = 2, so -5 +
        /// 8 = 3, and 3 % 4 = 3. Index 6 gives 2.
        /// </summary>
        public int FixedIndex(int index)
        {
            int firstCardIdCount = firstCardIds.Count;
            Debug.Assert(firstCardIdCount > 0, "firstCardIds must not be empty");

            if (index < 0) index += (firstCardIdCount * ((Mathf.Abs(index) + firstCardIdCount - 1) / firstCardIdCount));
            return (index % firstCardIdCount);
        }

        private long CardIdOfIndex(int index) => firstCardIds[FixedIndex(index)];

        /// <summary>
        /// Odd card count needed to cover the visible area's width. Example: a 1200-wide area and a
        /// 200-wide card give ceil(1000 / 540) = 2, which returns 5.
        /// </summary>
        private int FillCardCount()
        {
            Rect rect = cardVisibleArea.rect;
            float all = rect.xMax - cardVisibleArea.rect.xMin;
            float card = firstCardPrefab.GetComponent<RectTransform>().sizeDelta.x;

            int fillCount = Mathf.CeilToInt((all - card) / (CardInterval * 2));

            return 1 + 2 * fillCount;
        }

        /// <summary>
        /// Subscription to the root's SelectingIndex is paired with removal in OnDestroy. Both are
        /// skipped when no root instance exists.
        /// </summary>
        private void Start()
        {
            if (OneSceneSingletonMonoBehaviour<FirstCharacterUIRoot>.Instance != null)
            {
                OneSceneSingletonMonoBehaviour<FirstCharacterUIRoot>.Instance.SelectingIndex.Changing += OnSelectingCardIdChanging;
            }
        }

        private void OnDestroy()
        {
            if (OneSceneSingletonMonoBehaviour<FirstCharacterUIRoot>.Instance != null)
            {
                OneSceneSingletonMonoBehaviour<FirstCharacterUIRoot>.Instance.SelectingIndex.Changing -= OnSelectingCardIdChanging;
            }
        }

        /// <summary>
        /// Ignores indices that no pooled card carries, leaving the centre unchanged. Otherwise it
        /// sets the centre, which starts the easing in Update. It updates the explanation text only
        /// when storage has data for the card.
        /// </summary>
        private void OnSelectingCardIdChanging(int index)
        {
            FirstCardRoot card = FirstCard(index);
            if (card == null)
            {
                return;
            }
            CurrentCenterCard = card;

            Option<TutorialFirstCardData> option = TutorialFirstCardStorage.Instance.GetDataById(card.TutorialFirstCardId);
            if (option.IsEmpty)
            {
                return;
            }
            explanationText.text = option.Get().explanation;
        }
    }
}
