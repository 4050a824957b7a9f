/*
 * Builds and tracks the card visuals for the composition effect. Init creates one thick whole-card
 * view for the target and one thick thumbnail per consumed card, each under a serialized parent.
 * Every started load adds one to loadingCount and each finished load takes one away, so IsLoading
 * stays true until the target and all thumbnails are built. PlayVoice plays a captain voice and
 * fires the VoiceFinished animator trigger when it ends.
 */
using System.Collections;
using System.Collections.Generic;
using Belretec.Card.UI;
using Belretec.Common;
using Belretec.Common.Effect;
using Belretec.Common.Enum;
using Belretec.Common.Storage;
using Belretec.Common.UI.PartsBuilder;
using Belretec.Network.API.Models;
using UnityEngine;
using Belretec.Common.UI;

namespace Belretec.Card.Effect.Composition
{
    public class CardCompositionAnimatorController : AnimatorController
    {
        /// <summary>
        /// Holds the animator trigger name that PlayVoice sets once the voice has finished.
        /// </summary>
        private class CardCompositionAnimatorParameters : Parameters
        {
            public const string VoiceFinished = "VoiceFinished";
        }


        [SerializeField]
        private Transform targetParent;
        [SerializeField]
        private List<Transform> consumeParents;

        private ThickWholeCardBuilder targetBuilder;
        private List<ThickThumbnailBuilder> consumeBuilders;
        private TalkSearchResult talkSearchResult;
        private CaptainVoice captainVoice;

        /// <summary>
        /// Number of loads still pending. For example, a target plus five consumed cards raise it
        /// to 6, and WaitCardLoading brings it back to 0 once all six builders stop loading.
        /// </summary>
        private int loadingCount;

        public void Init(OwnedCardInfo targetCard, List<OwnedCardInfo> consumeCards)
        {
            base.Init();

            // CreateTarget must run first, because the WaitCardLoading coroutine started at the
            // end of CreateConsumes reads targetBuilder.
            this.CreateTarget(targetCard);
            this.CreateConsumes(consumeCards);
        }

        public override bool IsLoading()
        {
            return loadingCount > 0;
        }


        private void CreateConsumes(List<OwnedCardInfo> cards)
        {
            if (consumeBuilders == null)
            {
                consumeBuilders = new List<ThickThumbnailBuilder>();
            }
            
            foreach (ThickThumbnailBuilder builder in consumeBuilders) 
            {
                Destroy(builder.gameObject);
            }
            consumeBuilders.Clear();

            // Each card needs a parent at the same index, so cards may hold at most
            // consumeParents.Count entries or the indexer throws.
            for (int i = 0; i < cards.Count; ++i)
            {
                consumeBuilders.Add(CardPartsInstantiater.ThickThumbnail(consumeParents[i]));
            }

            // Parents without a card are hidden; for example, two cards over five parents leave
            // only the first two active.
            for (int i = 0; i < consumeParents.Count; ++i) 
            {
                consumeParents[i].gameObject.SetActive(i < cards.Count);
            }

            foreach (ThickThumbnailBuilder thickThumbnailBuilder in consumeBuilders)
            {
                thickThumbnailBuilder.ReleaseResources();
            }
            
            // The count goes up once per card before its Build, and WaitCardLoading lowers it once
            // per builder.
            for (int i = 0; i < cards.Count; ++i)
            {
                ++loadingCount;
                consumeBuilders[i].Build(cards[i]);
            }

            StartCoroutine(WaitCardLoading());
        }

        private void CreateTarget(OwnedCardInfo info)
        {
            ++loadingCount;

            if (targetBuilder != null)
            {
                Destroy(targetBuilder.gameObject);
            }
            targetBuilder = CardPartsInstantiater.ThickWholeCard(targetParent);
            targetBuilder.Build(info);
        }

        private IEnumerator WaitCardLoading()
        {
            // Builders are checked one after another; any that have already finished are counted
            // down without waiting a frame.
            foreach (ThickThumbnailBuilder builder in consumeBuilders)
            {
                while (builder.IsLoading)
                {
                    yield return null;
                }
                --loadingCount;
            }

            while (targetBuilder.IsLoading)
            {
                yield return null;
            }
            --loadingCount;
        }

        private void LoadSounds(long cardId)
        {
            ++loadingCount;
            LoadTalkSearchResult(cardId);
            StartCoroutine(CaptainVoice.CreateCR(cardId, () => talkSearchResult, (CaptainVoice captainVoice) =>
            {
                this.captainVoice = captainVoice;
                --this.loadingCount;
            }));
        }

        private void LoadTalkSearchResult(long cardId)
        {
            talkSearchResult = TalkStorage.Search(cardId, Situation.CardLevelUp);
        }

        public void PlayVoice()
        {
            captainVoice.Play(Situation.CardRarityUp, () =>
            {
                animator.SetTrigger(CardCompositionAnimatorParameters.VoiceFinished);
            });
        }
    }
}
