/*
 * Prepares and plays the evolution effect's content for a base card and its evolved form. Init
 * starts loading two captain unit bodies, two captain voices and two thick whole-card views. Each
 * of these six loads adds one to loadingCount and lowers it when done, so IsLoading stays true
 * until all six finish. EvolutionUnitController reports each body and voice through a callback,
 * while WaitThickCardLoading polls the card views. PlayVoice plays the base unit's voice and fires
 * the VoiceFinished trigger when it ends.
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

namespace Belretec.Card.Effect.Evolution
{
    /// <summary>
    /// Carries the card before evolution and the card after it from the effect root to the animator
    /// controller.
    /// </summary>
    public class CardEvolutionParameter
    {
        private const int MaxConsumeCard = 3;

        public OwnedCardInfo baseOwnedCardInfo;
        public OwnedCardInfo evolutionedOwnedCardInfo;

        [SerializeField]
        private HallColorChanger hallColorChanger;

        public CardEvolutionParameter(OwnedCardInfo baseOwnedCardInfo,OwnedCardInfo evolutionedOwnedCardInfo)
        {
            this.baseOwnedCardInfo = baseOwnedCardInfo;
            this.evolutionedOwnedCardInfo = evolutionedOwnedCardInfo;
        }
    }

    public class CardEvolutionAnimatorController : AnimatorController
    {
        public class CardEvolutionAnimatorParameters : Parameters
        {
            public const string VoiceFinished = "VoiceFinished";
        }

        [SerializeField]
        private EvolutionUnitController unitController;
        [SerializeField]
        private Transform baseCardParent;
        [SerializeField]
        private Transform evolutionedCardParent;


        private ThickWholeCardBuilder baseCardBuilder;
        private ThickWholeCardBuilder evolutionedCardBuilder;
        private TalkSearchResult talkSearchResult;
        private CaptainVoice captainVoice;

        /// <summary>
        /// After Init this is 6: two bodies, two voices and two cards. Each finished load takes one
        /// off.
        /// </summary>
        private int loadingCount;


        public override bool IsLoading()
        {
            return loadingCount > 0;
        }




        public void Init(CardEvolutionParameter parameter)
        {
            base.Init();
            CreateUnits(parameter);
            CreateVoices(parameter);
            CreateCards(parameter);
        }


        private void CreateUnits(CardEvolutionParameter parameter)
        {
            // The count is raised by two up front because InitUnit loads the bodies one after
            // another and calls back once per body.
            loadingCount += 2;
            StartCoroutine(unitController.InitUnit(
                parameter.baseOwnedCardInfo,
                parameter.evolutionedOwnedCardInfo,
                () =>
                {
                    --loadingCount;
                },
                () =>
                {
                    --loadingCount;
                }));
        }

        private void CreateVoices(CardEvolutionParameter parameter)
        {
            // The voices get the same two-step count, since InitVoice also loads them in sequence
            // and calls back once per voice.
            loadingCount += 2;
            StartCoroutine(unitController.InitVoice(
                parameter.baseOwnedCardInfo,
                parameter.evolutionedOwnedCardInfo,
                () =>
                {
                    --loadingCount;
                },
                () =>
                {
                    --loadingCount;
                }));
        }

        private void CreateCards(CardEvolutionParameter parameter)
        {
            ++loadingCount;

            // A rerun destroys the previous view before building a new one under the same parent.
            if (baseCardBuilder != null)
            {
                Destroy(baseCardBuilder.gameObject);
            }
            baseCardBuilder = CardPartsInstantiater.ThickWholeCard(baseCardParent);
            baseCardBuilder.Build(parameter.baseOwnedCardInfo.cardId);

            ++loadingCount;
            if (evolutionedCardBuilder != null)
            {
                Destroy(evolutionedCardBuilder.gameObject);
            }
            evolutionedCardBuilder = CardPartsInstantiater.ThickWholeCard(evolutionedCardParent);
            evolutionedCardBuilder.Build(parameter.evolutionedOwnedCardInfo.cardId);

            StartCoroutine(WaitThickCardLoading());
        }

        private IEnumerator WaitThickCardLoading()
        {
            // The base card is awaited first, so the evolved card's count drops only after the
            // base one stops loading.
            if (baseCardBuilder != null)
            {
                while (baseCardBuilder.IsLoading)
                {
                    yield return null;
                }
                loadingCount -= 1;
            }

            if (evolutionedCardBuilder != null)
            {
                while (evolutionedCardBuilder.IsLoading)
                {
                    yield return null;
                }
                loadingCount -= 1;
            }
        }

        public void PlayVoice()
        {
            unitController.PlayVoice(Situation.CardRarityUp, () =>
            {
                animator.SetTrigger(CardEvolutionAnimatorParameters.VoiceFinished);
            });
        }
    }
}
