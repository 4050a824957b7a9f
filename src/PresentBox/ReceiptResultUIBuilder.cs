/*
 * Builds the reward result window. It creates the titled window and a paper backdrop, turns
 * per-type counts into Receipt entries with an icon and heading, passes them to ReceiptResultAll
 * and sets the bottom message. Awake must run before Build, because the two lookup tables are
 * filled there.
 */
using Belretec.Common;
using Belretec.Common.UI;
using System.Collections.Generic;
using System.Linq;
using Elrezo;
using UnityEngine;
using UnityEngine.UI;

namespace Belretec.PresentBox
{
    public class ReceiptResultUIBuilder : MonoBehaviour
    {
        [SerializeField] private RectTransform windowParent;

        [SerializeField] private RectTransform paperParent;

        [SerializeField] private ReceiptResultAll receiptResultAll;

        [SerializeField] private Text messageText;

        [SerializeField] private Sprite rationSprite;

        [SerializeField] private Sprite goldSprite;

        [SerializeField] private Sprite gemSprite;

        /// <summary>
        /// Only Ration, Gold and Gem have icons; every other type gets a null sprite.
        /// </summary>
        private Dictionary<PresentType, Sprite> iconSprites;

        private Dictionary<PresentType, string> headStrings;

        private void Awake()
        {
            iconSprites = new Dictionary<PresentType, Sprite>()
            {
                { PresentType.Ration, rationSprite },
                { PresentType.Gold, goldSprite },
                { PresentType.Gem, gemSprite },
            };

            headStrings = new Dictionary<PresentType, string>()
            {
                { PresentType.Ration, "食料" },
                { PresentType.Gold, "ゴールド" },
                { PresentType.Gem, "ジェム" },
                { PresentType.Item, "アイテム" },
                { PresentType.CardRank1, "N武将" },
                { PresentType.CardRank2, "R武将" },
                { PresentType.CardRank3, "SR武将" },
                { PresentType.CardRank4, "UR武将" },
                { PresentType.CardRank5, "L武将" },
                { PresentType.Tile, "島" },
            };
        }

        public void Build(Dictionary<PresentType, int> counts, string title, string bottomMessage, System.Action onClose)
        {
            var window = WindowInstantiater.CreateWindow(windowParent, onClose, title);
            window.ShowBottomBar(true);

            PaperWindowInstantiater.CreateWindow(paperParent);

            // Types with a count of zero or less are left out, so a full per-type table shrinks to
            // the rewards actually present.
            var receipts = counts
                .Where(pair => pair.Value > 0)
                .Select(pair =>
                {
                    var type = pair.Key;
                    Sprite sprite = null;
                    iconSprites.TryGetValue(type, out sprite);
                    var head = string.Empty;
                    // TryGetValue writes null into head when the type has no entry, replacing the
                    // string.Empty it started with.
                    headStrings.TryGetValue(type, out head);
                    var content = pair.Value;

                    return new Receipt(sprite, head, content);
                })
                .ToList();

            receiptResultAll.Init(receipts);
            messageText.text = bottomMessage;
        }
    }
}
