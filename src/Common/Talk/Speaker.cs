/*
 * Holds a card's identity and loads its hero and student thumbnail sprites for the talk portraits.
 * The constructor reads isCaptain from card data. Load then starts one or two sprite downloads on
 * the given MonoBehaviour, and IsLoading stays true until every started download has called back.
 */
using Belretec;
using UnityEngine;
using UnityEngine.UI;
using Belretec.Common.Storage;
using Belretec.Common.Enum;
using AssetFileLoaders;

namespace Belretec.Common.Talk
{
    public class Speaker
    {
        public long cardId;
        /// <summary>
        /// Stays false when the card id has no CardStorage entry.
        /// </summary>
        public bool isCaptain;
        int loadingCount = 0;

        public Speaker(long cardId)
        {
            this.cardId = cardId;

            BaseStorage<CardStorage, CardData>.Instance.GetDataById(cardId)
            .Foreach(cardData => isCaptain = cardData.isCaptain);
        }

        public Sprite HeroThumbnail { get; protected set; }

        public Sprite StudentThumbnail { get; protected set; }


        public bool IsSame(long cardId)
        {
            return (this.cardId == cardId);
        }

        public void Load(MonoBehaviour coroutineRunner)
        {
            Elrezo.Option<CardData> cardDataOpt = BaseStorage<CardStorage, CardData>.Instance.GetDataById(cardId);
            // Unknown card: both thumbnails are cleared and no load starts.
            if (cardDataOpt.IsEmpty) {
                HeroThumbnail = null;
                StudentThumbnail = null;
                return;
            }

            {
                // An extra count is held for the whole method and released at its end. This keeps
                // IsLoading from reaching zero while loads are still being started, even if a load
                // callback runs inside StartCoroutine.
                loadingCount += 1;

                var heroAssetPath = cardDataOpt.Get().CardHeroThumbnailImagePath;
                loadingCount += 1;
                coroutineRunner.StartCoroutine(AssetDownloadManager.Instance.LoadAsync<Sprite>(heroAssetPath, spriteOpt =>
                {
                    loadingCount -= 1;
                    HeroThumbnail = spriteOpt.GetOrElse(null);
                    // Non-captain cards reuse the hero sprite as the student thumbnail.
                    if (!isCaptain)
                    {
                        StudentThumbnail = HeroThumbnail;
                    }
                }));
            }

            if (isCaptain)
            {
                var studentAssetPath = cardDataOpt.Get().CardStudentThumbnailImagePath;
                loadingCount += 1;
                coroutineRunner.StartCoroutine(AssetDownloadManager.Instance.LoadAsync<Sprite>(studentAssetPath, spriteOpt =>
                {
                    loadingCount -= 1;
                    StudentThumbnail = spriteOpt.GetOrElse(null);
                }));
            }
            else
            {
                // Copied while the hero load may still be pending; the hero callback copies it
                // again once HeroThumbnail arrives.
                StudentThumbnail = HeroThumbnail;
            }

            loadingCount -= 1;
        }

        public bool IsLoading
        {
            get { return (loadingCount > 0); }
        }

    }
}
