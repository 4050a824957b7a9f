using System;
using AssetFileLoaders;
using Belretec.Common.Storage;
using Belretec.Network.API.Models;
using UnityEngine;
using UnityEngine.UI;

namespace Belretec.Common.UI.PartsBuilder
{
    /// <summary>
    /// Builds a card picture: the card art, then the frame prefab of its rarity under
    /// framePosition. A card that is missing or not yet enabled shows the no-browsable picture.
    /// </summary>
    public abstract class CardImageBuilder : BuilderBase<long>
    {
        [SerializeField]
        protected Image cardImage;

        [SerializeField]
        protected Transform framePosition;

        private GameObject frame;

        public bool IsLoading { get; private set; }

        /// <summary>
        /// False shows a card that is not enabled yet with its own picture, not the no-browsable one.
        /// </summary>
        public bool ShowNoBrowsable { get; set; } = true;

        protected abstract string NoBrowsableCardPath { get; }

        protected abstract string GetCardImagePath(CardData cardData);

        protected abstract string GetFrameImagePath(RarityData rarityData);

        public override void Build(long cardId)
        {
            Build(cardId, null);
        }

        public void Build(OwnedCardInfo ownedCardInfo)
        {
            Build(ownedCardInfo.cardId, ownedCardInfo.LimitBreak);
        }

        public void Build(long cardId, long? limitBreak)
        {
            IsLoading = true;
            var cardOpt = CardStorage.Instance.GetDataById(cardId);
            var browsable = cardOpt.IsDefined && (cardOpt.Get().Enabled || !ShowNoBrowsable);
            var path = browsable ? GetCardImagePath(cardOpt.Get()) : NoBrowsableCardPath;
            StartCoroutine(LoadImageAsync(cardImage, path, true, () =>
            {
                if (!browsable)
                {
                    IsLoading = false;
                    return;
                }
                PostLoadCardImage(cardOpt.Get(), success => IsLoading = false, limitBreak);
            }));
        }

        /// <summary>
        /// Shows a picture the caller has already loaded: the given card art, and a copy of the
        /// given frame prefab under framePosition in place of an earlier frame.
        /// </summary>
        public void Build(long cardId, Sprite cardSprite, GameObject cardFrame)
        {
            cardImage.sprite = cardSprite;
            DestroyFrame();
            if (cardFrame != null)
            {
                frame = Instantiate(cardFrame);
                frame.transform.SetParent(framePosition, false);
            }
        }

        /// <summary>
        /// Shows the no-browsable picture, for a card that is not known.
        /// </summary>
        public void LoadNoBrowsableCard()
        {
            IsLoading = true;
            StartCoroutine(LoadImageAsync(cardImage, NoBrowsableCardPath, true, () => IsLoading = false));
        }

        protected virtual void PostLoadCardImage(CardData cardData, Action<bool> onLoaded, long? limitBreak = null)
        {
            LoadFramePrefab(cardData, onLoaded);
        }

        /// <summary>
        /// Replaces the frame of an earlier build; onLoaded gets whether the frame was loaded.
        /// </summary>
        protected void LoadFramePrefab(CardData cardData, Action<bool> onLoaded)
        {
            var rarityOpt = cardData.RarityData;
            if (rarityOpt.IsEmpty || framePosition == null)
            {
                onLoaded.SafeCall(false);
                return;
            }
            StartCoroutine(AssetDownloadManager.Instance.LoadAsync<GameObject>(GetFrameImagePath(rarityOpt.Get()), prefabOpt =>
            {
                if (prefabOpt.IsEmpty)
                {
                    onLoaded.SafeCall(false);
                    return;
                }
                DestroyFrame();
                frame = Instantiate(prefabOpt.Get());
                frame.transform.SetParent(framePosition, false);
                onLoaded.SafeCall(true);
            }));
        }

        private void DestroyFrame()
        {
            if (frame != null)
            {
                Destroy(frame);
                frame = null;
            }
        }

        public override void ReleaseResources()
        {
            if (cardImage != null)
            {
                cardImage.sprite = null;
            }
            DestroyFrame();
        }
    }
}
