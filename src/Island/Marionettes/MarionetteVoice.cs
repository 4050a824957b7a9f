/*
 * Loads and plays a captain voice for a marionette. LoadCaptainVoice runs a coroutine on the
 * owning marionette that creates the voice, parents it under the marionette and then sets
 * IsLoaded. Talk does nothing until a voice exists, or while island sound cannot play.
 */
using Belretec.Common;
using Belretec.Common.Enum;
using Belretec.Common.Storage;
using System.Collections;
using UnityEngine;

namespace Belretec.Island.Marionettes {
    [System.Serializable]
    public class MarionetteVoice : MarionetteParts {
        private CaptainVoice voice;

        public MarionetteVoice(Marionette marionette) : base(marionette) {
            IsLoaded = false;
        }

        public bool IsLoaded { get; private set; }

        public IEnumerator LoadCaptainVoice(long cardId) {
            yield return Marionette.StartCoroutine(
                CaptainVoice.CreateCR(cardId,
                    () => { return IslandSoundRoot.Instance.TalkSearchResult; },
                    (voice) => {
                        this.voice = voice;
                        this.voice.transform.position = Vector3.zero;
                        // With worldPositionStays false, the zero position becomes the local
                        // position, which places the voice at the marionette's origin.
                        this.voice.transform.SetParent(Marionette.transform, false);
                    })
            );
            IsLoaded = true;
        }

        public void Talk(Situation situation, System.Action onFinish = null) {
            if(voice == null) { return; }

            if(!IslandUtility.CanPlaySound()) { return; }

            voice.Play(situation, onFinish);
        }
    }
}
