/*
 * Owns the two captain units and their voices in the evolution effect, one for the base card and
 * one for the evolved card. InitUnit and InitVoice load each pair one after another and call a
 * separate callback per item, which the animator controller uses to count finished loads. The
 * Appear methods show a unit and start its pose, PlayVoice plays the base unit's voice, and the
 * Reset methods hide the units again.
 */
using System;
using System.Collections;
using Belretec.CharacterBody;
using Belretec.Common;
using Belretec.Common.Effect;
using Belretec.Common.Enum;
using Belretec.Network.API.Models;
using UnityEngine;

namespace Belretec.Card.Effect.Evolution
{
    class EvolutionUnitController : EffectCaptainController
    {
        [SerializeField]
        private GameObject baseUnitBase;
        [SerializeField]
        private GameObject evolutionedUnitBase;

        private CaptainUnitBody baseUnitBody;
        private CaptainUnitBody evolutionedUnitBody;

        private CaptainVoice baseUnitVoice;
        private CaptainVoice evolutionedUnitVoice;

        public IEnumerator InitUnit(OwnedCardInfo baseCard, OwnedCardInfo evolutionedCard, Action onBaseCardLoaded, Action onEvolutionedCardLoaded)
        {
            // The evolved body starts loading only after this coroutine for the base body has
            // finished.
            yield return StartCoroutine(InitUnitBody(baseCard.cardId, baseUnitBase.transform, (CaptainUnitBody unitBody) =>
            {
                // A body from an earlier run is destroyed before the new one replaces it, so
                // repeated loads leave one body per slot.
                if (baseUnitBody != null)
                {
                    Destroy(baseUnitBody.gameObject);
                }
                baseUnitBody = unitBody;
                onBaseCardLoaded.SafeCall();
            }));
            yield return StartCoroutine(InitUnitBody(evolutionedCard.cardId, evolutionedUnitBase.transform, (CaptainUnitBody unitBody) =>
            {
                if (evolutionedUnitBody != null)
                {
                    Destroy(evolutionedUnitBody.gameObject);
                }
                evolutionedUnitBody = unitBody;
                onEvolutionedCardLoaded.SafeCall();
            }));
        }

        public IEnumerator InitVoice(OwnedCardInfo baseCard, OwnedCardInfo evolutionedCard, Action onBaseCardLoaded, Action onEvolutionedCardLoaded)
        {
            // Both voices use the CardRarityUp situation and are created under this object's
            // transform.
            yield return StartCoroutine(InitVoice(baseCard.cardId, Situation.CardRarityUp, transform, (CaptainVoice captainVoice) =>
            {
                if (baseUnitVoice != null)
                {
                    Destroy(baseUnitVoice.gameObject);
                }
                baseUnitVoice = captainVoice;
                onBaseCardLoaded.SafeCall();
            }));
            yield return StartCoroutine(InitVoice(evolutionedCard.cardId, Situation.CardRarityUp, transform, (CaptainVoice captainVoice) =>
            {
                if (evolutionedUnitVoice != null)
                {
                    Destroy(evolutionedUnitVoice.gameObject);
                }
                evolutionedUnitVoice = captainVoice;
                onEvolutionedCardLoaded.SafeCall();
            }));
        }

        public void AppearBaseUnit()
        {
            ShowUnit(baseUnitBody);
            // The callback passed to StartPose moves the body into the Idle pose.
            StartPose(baseUnitBody, CaptainUnitBody.Pose.JumpOnIsland, () => baseUnitBody.EnterPoseAnim(CaptainUnitBody.Pose.Idle).Execute());
        }

        public void AppearEvolutionedUnit()
        {
            ShowUnit(evolutionedUnitBody);
            StartPose(evolutionedUnitBody, CaptainUnitBody.Pose.Evolution);
        }

        public void PlayVoice(Situation situation, Action callback)
        {
            // Only the base unit's voice is played here; the evolved unit's voice is loaded but
            // not used by this method.
            StartVoice(baseUnitVoice, situation, callback);
        }

        public void ResetBaseUnit()
        {
            HideUnit(baseUnitBody);
        }

        public void ResetEvolutionedUnit()
        {
            HideUnit(evolutionedUnitBody);
        }

        public void Reset()
        {
            ResetBaseUnit();
            ResetEvolutionedUnit();
        }
    }
}
