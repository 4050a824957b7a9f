/*
 * Builds one encyclopedia scroll cell per card id. Cards absent from EncyclopediaCache get the
 * noBrowsableCard image and no thumbnail build. Other cards hide that image and get a thumbnail
 * built from the card id.
 */
using Belretec.Common;
using Belretec.Common.Cache;
using Belretec.Common.UI.SavingScroll;
using UnityEngine;
using UnityEngine.UI;

namespace Belretec.Card.UI.Encyclopedia
{
    public class EncyclopediaScrollItemBuilder : CardScrollItemBuilder<EncyclopediaScrollItem>
    {
        /// <summary>
        /// カードサムネイルの動的初期化が成功しているかどうか
        /// </summary>
        private bool isThumbnailCardInited;

        [SerializeField]
        private Image noBrowsableCard;

        protected override void Init(long cardId)
        {
            // 図鑑で閲覧できないか
            if (!EncyclopediaCache.Instance.Exists(cardId))
            {
                noBrowsableCard.enabled = true;
                return;
            }
            noBrowsableCard.enabled = false;

            // 初期化
            if (!isThumbnailCardInited)
            {
                isThumbnailCardInited = true;

                ThumbnailCardBuilder.transform.SetAsFirstSibling(); // 一番後ろにする

                ThumbnailCardBuilder.SetTopBandEnabled(false);
                ThumbnailCardBuilder.SetBottomBandEnabled(false);
            }
            BuildCardThumbnailByCardId(cardId);
        }
    }
}
