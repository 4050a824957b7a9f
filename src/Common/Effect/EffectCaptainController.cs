using System;
using System.Collections;
using Belretec.CharacterBody;
using Belretec.Common.Enum;
using Belretec.Common.Sounds.CriWare;
using Belretec.Common.Storage;
using Elrezo;
using UnityEngine;

namespace Belretec.Common.Effect
{
    /// <summary>
    /// Base of the effect scenes' captain controllers: loads unit bodies and voices, shows and hides
    /// the bodies and plays their poses and voices.
    /// </summary>
    public abstract class EffectCaptainController : MonoBehaviour
    {
        protected virtual void Awake()
        {
        }

        /// <summary>
        /// Loads the body of the card under parent, hidden until ShowUnit.
        /// </summary>
        protected IEnumerator InitUnitBody(long cardId, Transform parent, Action<CaptainUnitBody> onLoaded)
        {
            return CaptainUnitBody.InstantiateUnitBodyCR(cardId, unitBody =>
            {
                unitBody.transform.SetParent(parent, false);
                HideUnit(unitBody);
                onLoaded.SafeCall(unitBody);
            });
        }

        /// <summary>
        /// Loads the card's voice for the situation under parent.
        /// </summary>
        protected IEnumerator InitVoice(long cardId, Situation situation, Transform parent, Action<CaptainVoice> onLoaded)
        {
            return CaptainVoice.CreateCR(cardId, TalkStorage.Search(cardId, situation), captainVoice =>
            {
                captainVoice.transform.SetParent(parent, false);
                onLoaded.SafeCall(captainVoice);
            });
        }

        protected void ShowUnit(CaptainUnitBody unitBody)
        {
            if (unitBody != null)
            {
                unitBody.gameObject.SetActive(true);
            }
        }

        protected void HideUnit(CaptainUnitBody unitBody)
        {
            if (unitBody != null)
            {
                unitBody.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Enters the pose; onFinish is called once the pose has finished.
        /// </summary>
        protected void StartPose(CaptainUnitBody unitBody, CaptainUnitBody.Pose pose, Action onFinish = null)
        {
            if (unitBody == null)
            {
                onFinish.SafeCall();
                return;
            }
            if (onFinish != null)
            {
                unitBody.AddPoseFinishOneTimeListener(pose, onFinish);
            }
            unitBody.EnterPoseAnim(pose).Execute();
        }

        protected void StartVoice(CaptainVoice captainVoice, Situation situation, Action onFinish)
        {
            if (captainVoice == null)
            {
                onFinish.SafeCall();
                return;
            }
            captainVoice.Play(situation, onFinish);
        }

        /// <summary>
        /// Plays the words' sound; with no words the callback comes at once.
        /// </summary>
        protected void StartVoice(Option<ScenarioWordsData> wordsData, Action onFinish)
        {
            if (wordsData.IsEmpty || wordsData.Get().Sound == null)
            {
                onFinish.SafeCall();
                return;
            }
            wordsData.Get().Sound.Play(onFinish);
        }
    }
}
