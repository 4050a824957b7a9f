/*
 * Shows a card as a special battle reward. Init draws the paper window behind the content, builds
 * a thumbnail for the card id set in the inspector, and sets the thumbnail click to open card
 * details. The details use an OwnedCardInfo built from that card id, exp and rarity point, with an
 * undefined owned id. Init must run before any click, because OnClick reads ownedCardInfo.
 */
using Belretec.Card.UI.CardDetail;
using Belretec.Common.UI;
using Belretec.Common.UI.Input;
using Belretec.Common.UI.PartsBuilder;
using Belretec.Network.API.Models;
using JetBrains.Annotations;
using UnityEngine;

namespace Belretec.BattleEntrance
{
    [UsedImplicitly]
    public class BattleSpecialRewardCardSummary : BattleSpecialRewardSummary
    {
        [SerializeField] private long targetCardId = 0;
        [SerializeField] private long exp = 0;
        [SerializeField] private int rarityPoint = 0;
        [SerializeField] private RectTransform windowTransform = null;
        [SerializeField] private RectTransform thumbnailTransform = null;
        [SerializeField] private ButtonEventTrigger thumbnailClickTrigger = null;
        private OwnedCardInfo ownedCardInfo;

        public override void Init()
        {
            var parent = PaperWindowInstantiater.CreateWindow(windowTransform);
            parent.SetAsFirstSibling();

            ownedCardInfo = new OwnedCardInfo(
                OwnedCardInfo.UndefinedId,
                targetCardId,
                exp,
                rarityPoint,
                false,
                0L);

            // Listeners are cleared before adding, so calling Init more than once still leaves a
            // single handler.
            thumbnailClickTrigger.onClick.RemoveAllListeners();
            thumbnailClickTrigger.onClick.AddListener(OnClick);

            InitCardImage(thumbnailTransform, targetCardId);
        }

        private void InitCardImage(Transform cardParent, long cardId)
        {
            var builder = ThumbnailCardAssets.Instance.InstantiateThumbnailCard(cardParent);
            builder.SetThumbnailByCardId(cardId);
            builder.SetStar(false);
            builder.Build();
        }

        private void OnClick()
        {
            CardDetailUI.OpenByOwnedCardInfo(ownedCardInfo, gameObject.scene, false);
        }
    }
}
